/*
 * CameraShake adds a disabled tremble effect with fixed speed, offset and timing to the UI camera
 * at Awake. ExecuteEffect only sets a flag when the saved performance setting is 1 or higher, and
 * the next Update enables and fires the effect once, then clears the flag.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
	private RuneguardFXTremble mTrembleFX = null;
	
	private bool mNeedToTreble = false;
	
	private void Awake()
	{
		GameObject _gameObject = GameObject.Find("Scene Cameras/Scene Camera/Scene Camera All/Scene Camera UI");
		if(_gameObject != null)
		{
			mTrembleFX = _gameObject.AddComponent<RuneguardFXTremble>();
			if(mTrembleFX != null)
			{
				mTrembleFX.enabled = false;
				
				mTrembleFX.Speed = 30.0f;
				mTrembleFX.Offset = 0.015f;
				mTrembleFX.TimeIn = 0.0f;
				mTrembleFX.TimeOut = 500.0f;
			}
		}
	}
	
	private void OnDestroy()
	{
		if(mTrembleFX != null)
		{
			// The effect lives on another object, so it is removed explicitly when this component
			// is destroyed.
			DestroyImmediate(mTrembleFX);
		}
	}
	
	private void Update()
	{
		if(mNeedToTreble)
		{
			if(mTrembleFX != null)
			{
				mTrembleFX.enabled = true;
				
				mTrembleFX.ExecuteFX();
			}
			
			mNeedToTreble = false;
		}
	}
	
	public void ExecuteEffect()
	{
		if(QualitySettingsManager.SharedInstance.GetSavedPerformanceConfiguration() >= 1)
		{
			mNeedToTreble = true;
		}
	}
}
