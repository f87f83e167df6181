/*
 * Wraps the PointCloudRegognizer component on the same GameObject. It loads or builds gesture
 * templates and records the last match passed to OnCustomGesture. It can also replay every
 * template by moving a particle object from point to point. drawGestures starts at template 0, and
 * __drawCurrentGesture spawns the particles and enters E_CONFIG_POINT_TO_DRAW. Update then
 * alternates between starting one segment's movement and waiting for mFXs to finish it. After the
 * last segment it destroys the particles and moves to the next template until Count is reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameGestureRecognizer : MonoBehaviour 
{
	private string mLastRecognizedGesture;
	public string LastRecognizedGesture { get{return mLastRecognizedGesture;} }

	private float mMatchScore;
	public float MatchScore { get{return mMatchScore;} }

	private float mMatchDistance;
	public float MatchDistance { get{return mMatchDistance;} }

	private bool mDetected;
	public bool Detected { get{return mDetected;} }

	/// <summary>
	/// Read from the recognizer each time, so it tracks templates added or cleared through this
	/// class.
	/// </summary>
	public int Count
	{
		get
		{
			return GetComponent<PointCloudRegognizer>().Count;
		}
	}
	
	/// <summary>
	/// True in both playback states, from __drawCurrentGesture until the last template finishes in
	/// Update.
	/// </summary>
	public bool Drawing { get{return mState != eState.E_IDLE;} }
	private enum eState
	{
		E_IDLE,
		E_CONFIG_POINT_TO_DRAW,
		E_DRAWING_POINT,
	}
	
	private eState mState;
	private GameObject mGOParticles;
	
	private int mCurrentDrawingPoint;
	private int mCurrentTemplate;
	
	private VisualFXManager mFXs;
	
	public void clean()
	{
		mLastRecognizedGesture = string.Empty;
		mDetected = false;
	}
	
	/// <summary>
	/// The resource at "Gestures/&lt;name&gt;" must be a PointCloudGestureTemplate, or the cast
	/// throws.
	/// </summary>
	public void addTemplate(string _name)
	{
		mDetected = false;
		GetComponent<PointCloudRegognizer>().AddTemplate((PointCloudGestureTemplate) Resources.Load("Gestures/" + _name));
	}
	
	public List<PointCloudRegognizer.Point> getPoints(int _templateIdx)
	{
		// Out-of-range indices return null instead of reaching the recognizer; Update treats null
		// as "template finished".
		if(_templateIdx >= 0 && _templateIdx < Count)
		{
			return GetComponent<PointCloudRegognizer>().getPoints(_templateIdx);
		}
		
		return null;
	}
	
	public void cleanTemplates()
	{
		mDetected = false;
		GetComponent<PointCloudRegognizer>().CleanTemplates();
	}
	
	/// <summary>
	/// Restarts at point 0, but only spawns particles when none exist. Update clears mGOParticles
	/// before calling this for the next template. If the template has no points, mState is left
	/// unchanged.
	/// </summary>
	private void __drawCurrentGesture()
	{
		mCurrentDrawingPoint = 0;
		if(mGOParticles == null)
		{
			if(mFXs == null)
			{
				mFXs = new VisualFXManager();
			}
			
			mGOParticles = (GameObject) GameObject.Instantiate(Resources.Load("Gestures/FireParticles"));
			UIManager.Instance.add2DElementToLayer(mGOParticles, null, 0f, UIManager.eUICanvas.E_ORTHO_OVER_TEXTURE_CANVAS);
			
			List<PointCloudRegognizer.Point> points = getPoints(mCurrentTemplate);
			
			if(points != null && points.Count > 0)
			{
				mState = eState.E_CONFIG_POINT_TO_DRAW;	
			}
		}	
	}
	
	public void drawGestures()
	{
		mCurrentTemplate = 0;
		__drawCurrentGesture();
	}

	public void addTemplateTriangle(string _name) 
	{
		// Single stroke 0; the first point is repeated at the end to close the outline. Unlike
		// addTemplate, mDetected is not reset.
		PointCloudGestureTemplate gesture = ScriptableObject.CreateInstance<PointCloudGestureTemplate>();
		gesture.name = _name;
		gesture.BeginPoints();
		gesture.AddPoint(0, 1f, 1f);
		gesture.AddPoint(0, 2f, 2f);
		gesture.AddPoint(0, 3f, 1f);
		gesture.AddPoint(0, 1f, 1f);
		gesture.EndPoints();
		GetComponent<PointCloudRegognizer>().AddTemplate(gesture);
	}

	public void addTemplateSquare(string _name) 
	{
		PointCloudGestureTemplate gesture = ScriptableObject.CreateInstance<PointCloudGestureTemplate>();
		gesture.name = _name;
		gesture.BeginPoints();
		gesture.AddPoint(0, 2f, 1f);
		gesture.AddPoint(0, 2f, 3f);
		gesture.AddPoint(0, 4f, 3f);
		gesture.AddPoint(0, 4f, 1f);
		gesture.AddPoint(0, 2f, 1f);
		gesture.EndPoints();
		GetComponent<PointCloudRegognizer>().AddTemplate(gesture);
	}
	
	//------------------------------------------------------------------
	private void OnCustomGesture(PointCloudGesture _gesture)
	{
		// Stores the match for polling through LastRecognizedGesture, MatchScore and MatchDistance
		// until clean or a template change clears mDetected.
		mLastRecognizedGesture = _gesture.RecognizedTemplate.name;
		mMatchScore = _gesture.MatchScore;
		mMatchDistance = _gesture.MatchDistance;
		mDetected = true;
	}
	
	//------------------------------------------------------------------
	private Vector3 tmpVector = new Vector3();
	private Vector3 tmpVector2 = new Vector3();
	
	//------------------------------------------------------------------
	private void Update()
	{
		switch(mState)
		{
			case eState.E_CONFIG_POINT_TO_DRAW:
			{
				List<PointCloudRegognizer.Point> points = getPoints(mCurrentTemplate);
				// Segments start only from indices below Count - 2. With 5 points, moves start
				// from points 0, 1 and 2, and at index 3 the template ends.
				if(points != null && mCurrentDrawingPoint < (points.Count - 2))
				{
					if(mGOParticles != null)
					{
						// Template coordinates are scaled by 10 and placed at a fixed z of 10 on
						// the overlay canvas.
						tmpVector.x = points[mCurrentDrawingPoint].Position.x * 10f;
						tmpVector.y = points[mCurrentDrawingPoint].Position.y * 10f;
						tmpVector.z = 10f;
						
						tmpVector2.x = points[mCurrentDrawingPoint+1].Position.x * 10f;
						tmpVector2.y = points[mCurrentDrawingPoint+1].Position.y * 10f;
						tmpVector2.z = 10f;
						
						mGOParticles.transform.localPosition = tmpVector;
						mFXs.addMovement(mGOParticles, 0.05f, 0f, IEaseFunction.eType.E_LINEAL, false, false, tmpVector, tmpVector2, true, ICrono.eType.E_FIXED);
						mState = eState.E_DRAWING_POINT;
					}
				}
				else
				{
					// Particles are removed and nulled before advancing, so __drawCurrentGesture
					// creates a fresh object for the next template.
					UIManager.Instance.remove2DElementFromLayer(mGOParticles, UIManager.eUICanvas.E_ORTHO_OVER_TEXTURE_CANVAS);
					GameObject.DestroyImmediate(mGOParticles);
					mGOParticles = null;
					mCurrentTemplate++;
					
					if(mCurrentTemplate == Count)
					{
						mState = eState.E_IDLE;
					}
					else
					{
						__drawCurrentGesture();
					}
				}
				break;
			}
			
			case eState.E_DRAWING_POINT:
			{
				// The move is finished once mFXs stops updating; then the next segment starts from
				// the following point.
				if(mFXs != null && !mFXs.Updating)
				{
					mCurrentDrawingPoint++;
					mState = eState.E_CONFIG_POINT_TO_DRAW;
				}
				break;
			}
		}
		
		if(mGOParticles != null)
		{
			UIManager.Instance.update2DElement(mGOParticles, 1f);
		}
		
		if(mFXs != null)
		{
			// Advances the movement queued by addMovement; without this call E_DRAWING_POINT never
			// ends.
			mFXs.update();
		}
	}
}
