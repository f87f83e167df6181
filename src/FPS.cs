/*
 * Works out a frame rate and a milliseconds value in one of two ways: by counting the frames in
 * each one-second Crono window, or by smoothing Time.deltaTime. The mode starts as E_BY_SECOND and
 * this class never changes it.
 */
using UnityEngine;

public class FPS : MonoBehaviour 
{
	private Crono 								mCrono;
	private int 								mFrames;
	private int 								mNumFrames;
	private int 								mCalculatedFrames;
	private float 								mMS;

	private float m_fDeltaTime = 0f;

	private eFPSType 							mFPSType = eFPSType.E_BY_SECOND;

	private enum eFPSType
	{
		E_CONTINUOUS,
		E_BY_SECOND
	}
	public int Frames{ get{ return mCalculatedFrames; } }
	public float MS{ get{ return mMS; } }

	void Awake()
	{
		this.mCrono = new Crono(1.0f);
		this.mFrames = 0;
		this.mNumFrames = 0;
	}
	
	void Update()
	{
		if(this.mFPSType == eFPSType.E_BY_SECOND)
		{
			if(this.mCrono != null)
			{
				if(!this.mCrono.Finished)
				{
					this.mFrames += 1;
				}
				else
				{
					// The frame on which the timer finishes is not counted. The total is
					// published, and a new one-second window starts.
					this.mNumFrames = this.mFrames;
					this.mFrames = 0;
					this.mCrono = new Crono(1.0f);
					this.mCalculatedFrames = mNumFrames;
					this.mMS = 1000.0f;
				}
			}
		}
		else
		{
		      // Moves the average 10% toward the latest delta. For example, a start of 0 with 0.02
		      // s frames gives 0.002 at first and approaches 0.02 over time, which is 20 ms and 50
		      // fps.
		      m_fDeltaTime += (Time.deltaTime - m_fDeltaTime) * 0.1f;
		      float msec = m_fDeltaTime * 1000.0f;
		      int fps = (int)(1.0f / m_fDeltaTime);
			  this.mCalculatedFrames = fps;
			  this.mMS = msec;
		}


	}



}
