/*
 * Every frame, turns this object to face the same way as the scene camera, using that camera's
 * forward and up directions.
 */
using UnityEngine;

public class UICameraFacing : MonoBehaviour {

	public float	m_fDamping = 6f;
	
	void Update()
	{
		_updateOrientation();
	}
	
	public void _updateOrientation()
	{
  		if(CameraManager.SharedInstance.SceneCam!=null)
  		   transform.LookAt(transform.position + CameraManager.SharedInstance.SceneCam.transform.rotation * Vector3.forward, CameraManager.SharedInstance.SceneCam.transform.rotation * Vector3.up);
	}
}
