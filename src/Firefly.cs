/*
 * Keeps its GameObject drifting between random points and pulsing in scale once fly has been
 * called. fly builds both VisualFXManager instances and queues the first moves. Update ticks them
 * each frame, and when the movement manager stops updating it flips one axis of the destination
 * and restarts the move. Until fly runs, both managers are null and Update does nothing.
 */
using UnityEngine;

public class Firefly : MonoBehaviour {

  VisualFXManager mFXs;
  VisualFXManager mLightFXs;
  
  Vector3 mDestination;
  
	// Use this for initialization
	void Start () {
    
	}
  
  public void fly()
  {
    mFXs = new VisualFXManager();
    mLightFXs = new VisualFXManager();
    
    // The destination lies within ±10 on x and z and within ±2 on y.
    float x = Random.Range(-10.0f, 10.0f);
    float z = Random.Range(-10.0f, 10.0f);
    float y = Random.Range(-2.0f, 2.0f);
    
    mDestination = new Vector3(x, y, z);
    
    float lEndDelay = Random.Range(0.0f, 2.0f);
    
    mFXs.addMovementOffset(gameObject, lEndDelay, 0.0f, IEaseFunction.eType.E_SIN_PI, false, false, mDestination, ICrono.eType.E_FIXED);
    
    mLightFXs.addScale(gameObject, Random.Range(0.0f, 0.5f), 0.0f, IEaseFunction.eType.E_LINEAL, true, true, Vector3.zero, Vector3.one * 0.5f, ICrono.eType.E_FIXED);
  }
	
	// Update is called once per frame
	void Update () {
    if(mFXs != null)
    {
      if(mFXs.Updating == false)
      {
        // The int overload of Random.Range excludes its maximum, so tmpWay is 0, 1 or 2 and the
        // innermost check always passes when reached.
        int tmpWay = Random.Range(0, 3);
        
        if(tmpWay == 0)
        {
          mDestination.x = -mDestination.x;
        }
        else
        {
          if(tmpWay == 1)
          {
            mDestination.y = -mDestination.y;
          }
          else
          {
            if(tmpWay == 2)
            {
              mDestination.z = -mDestination.z;
            }
          }
        }
        
        float lEndDelay = Random.Range(0.0f, 2.0f);
        
        mFXs.changeMovementOffset(0, gameObject, lEndDelay, 0.0f, IEaseFunction.eType.E_SIN_PI, false, false, mDestination, ICrono.eType.E_FIXED);
      }
      
      mFXs.update();
    }
    
    if(mLightFXs != null)
    {
      mLightFXs.update();
    }
	}
}
