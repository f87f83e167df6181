/*
 * Shows a 16:9 background texture whose UVs scroll, and drifts extra textures across it
 * horizontally. Awake sets up the layout and a repeating UV scroll, then spawns one child per
 * entry in Textures. Update advances all effects. When a child has left the view, Update clears
 * its movement, moves it to the far side at a random height and starts the same movement again.
 * The VisualFXManager must exist before __addTexture runs, since each child registers its movement
 * there.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AnimatedBackground : MonoBehaviour {

	[SerializeField]
	private Texture2D Background;

	[SerializeField]
	[Range(0.0f, 1000.0f)]
	private float BackgroundTime = 200.0f;

	[SerializeField]
	private Vector2 Speed = new Vector2(-1.0f, 0);

    [SerializeField]
    private TTexture[] Textures;

	private VisualFXManager mFXs;
	/// <summary>
	/// Keeps the movement offset and duration of a spawned child so Update can restart that same
	/// movement after recycling it.
	/// </summary>
	public class MoveableObject
	{
		public Vector3 mOffset;
		public float mTime;
		public float mInitialY;
		public GameObject mGO;

		private MoveableObject(){}

		public MoveableObject(Vector3 _offset, float _time, GameObject _go)
		{
			mOffset = _offset;
			mTime = _time;
			mGO = _go;       
            mInitialY = _go.transform.localPosition.y;
        }
	}

	[System.Serializable]
	private class TTexture
    {
		[SerializeField]
		private Texture2D Texture;

		[SerializeField]
		[Range(-1000.0f, 1000.0f)]
		private float           XSpeed;

		[SerializeField]
		[Range(0.0f, 1000.0f)]
		private float Time = 33.0f;

		public Texture2D    TexTexture  { get {return Texture; } }
		public float TexTime    { get {return Time; } }
		public float TexSpeed   { get { return XSpeed; } }
	}


	List<MoveableObject> mObjects;

    // Use this for initialization
    void Awake () 
	{

		if(gameObject.GetComponent<RectTransform>() == null)
		{
			gameObject.AddComponent<RectTransform>();
		}
		// A bottom-left pivot and anchors spanning the parent make the rect fill it before the
		// aspect fitter below sizes it.
		gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-0.5f, -0.5f);
		gameObject.GetComponent<RectTransform>().pivot = new Vector2(0.0f, 0.0f);
		gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0.0f, 0.0f);
		gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(1.0f, 1.0f);

		
		if(gameObject.GetComponent<AspectRatioFitter>() == null)
		{
			gameObject.AddComponent<AspectRatioFitter>();
		}
		gameObject.GetComponent<AspectRatioFitter>().aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
		// Height drives width at a 16:9 ratio.
		gameObject.GetComponent<AspectRatioFitter>().aspectRatio = 1.77777778f;
		
		if(gameObject.GetComponent<RawImage>() == null)
		{
			gameObject.AddComponent<RawImage>();
		}

		gameObject.GetComponent<RawImage>().texture = Background;

		mFXs = new VisualFXManager();
		// Scrolls the background texture's UVs by Speed over BackgroundTime with a linear ease.
		mFXs.addUVs(gameObject, BackgroundTime, 0.0f, IEaseFunction.eType.E_LINEAL, true, true, Speed, ICrono.eType.E_FIXED);


        foreach (TTexture t in Textures)
        {
            __addTexture(t.TexTexture, t.TexTime, t.TexSpeed);
        }
    }
	
	// Update is called once per frame
	void Update () 
	{
		if(mFXs != null )
		{
			mFXs.update();
		}

		// Retirar clouds fuera 
		if(mObjects != null)
		{
			foreach(MoveableObject o in mObjects)
			{
				// Right to left
				if(o.mOffset.x < 0)
				{
					// A child moving left is recycled once its right edge passes x 0. Example: a
					// child 200 wide at x -101 gives -101 + 100 = -1, so it is moved past the
					// right side (canvas pixel width plus the reference width) at a random height.
					if(o.mGO.GetComponent<RectTransform>().localPosition.x + o.mGO.GetComponent<RectTransform>().sizeDelta.x * 0.5f < 0.0f )
					{
						mFXs.clear(o.mGO);
						float fWidth = (float)gameObject.GetComponent<RawImage>().canvas.pixelRect.width;
						float fHeight = (float)gameObject.GetComponent<RawImage>().canvas.pixelRect.height;
						o.mGO.GetComponent<RectTransform>().localPosition = new Vector3(fWidth + UIManager.REFERENCE_RESOLUTION.x,Random.Range(0.0f,fHeight),0.0f);
						mFXs.addMovementOffset(o.mGO, o.mTime, 0.0f, IEaseFunction.eType .E_LINEAL, true, true, o.mOffset, ICrono.eType.E_FIXED);
					}
				}else if(o.mOffset.x > 0)
				{
					// A child moving right is recycled once its left edge passes the reference
					// width, then placed just off the left edge.
					if(o.mGO.GetComponent<RectTransform>().anchoredPosition.x - o.mGO.GetComponent<RectTransform>().sizeDelta.x * 0.5f > UIManager.REFERENCE_RESOLUTION.x)
					{
						mFXs.clear(o.mGO);
						float fHeight = (float)gameObject.GetComponent<RawImage>().canvas.pixelRect.height;
						o.mGO.GetComponent<RectTransform>().localPosition = new Vector3(-o.mGO.GetComponent<RectTransform>().sizeDelta.x * 0.5f,Random.Range(0.0f,fHeight),0.0f);
						mFXs.addMovementOffset(o.mGO, o.mTime, 0.0f, IEaseFunction.eType .E_LINEAL, true, true, o.mOffset, ICrono.eType.E_FIXED);
					}
				}
			}
		}
    }

    void __addTexture(Texture2D _texture, float _time, float _xSpeed)
    {
        if(_texture != null)
        {
            GameObject texturePrefab = new GameObject();
            
            texturePrefab.AddComponent<RawImage>();
            
            texturePrefab.GetComponent<RawImage>().texture = _texture;
            texturePrefab.GetComponent<RawImage>().SetNativeSize();
            
            texturePrefab.transform.SetParent(gameObject.transform, false);
            // As first sibling it draws beneath the other children of this background.
            texturePrefab.transform.SetAsFirstSibling();
            
            float xLimit = gameObject.GetComponent<RectTransform>().rect.width;
            float xPos = Random.Range(0f, xLimit);
            
            float yLimit = gameObject.GetComponent<RectTransform>().rect.height;
            float yPos = Random.Range(0f, yLimit);
            
            texturePrefab.transform.localScale = Vector3.one;
            // x is random in [0, xPos], where xPos is itself random in [0, width], so start
            // positions lean toward the left. y leans toward the bottom in the same way.
            texturePrefab.transform.localPosition = new Vector3(Random.Range(0f,xPos), Random.Range(0f,yPos), 0.0f);

			if( mObjects == null)
			{
				mObjects = new List<MoveableObject>();
			}
			Vector3 pos = new Vector3(_xSpeed,0.0f,0.0f);
			mObjects.Add(new MoveableObject(pos, _time, texturePrefab));

			texturePrefab.AddComponent<BoxCollider2D>();
			mFXs.addMovementOffset(texturePrefab, _time, 0.0f, IEaseFunction.eType .E_LINEAL, true, true, pos, ICrono.eType.E_FIXED);
		}
    }

}
