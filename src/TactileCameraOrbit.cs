/*
 * Orbits a camera around an anchor at a fixed distance, driven by drags that start on this
 * object's UI element. configure must run before the first Update, which repositions the camera
 * every frame.
 */
using UnityEngine;

public class TactileCameraOrbit : MonoBehaviour {
	private Camera mCamera;
	private Transform mAnchorPoint;
	private bool mMoving;
	private Vector3 mLastMousePosition;

	protected float mCurrentYaw;
	protected float mCurrentPitch;
	protected float mDistanceToAnchor;

	public void configure(Camera camera, Transform anchor, float distanceToAnchor = 10f) {
		mCamera = camera;
		mAnchorPoint = anchor;
		mDistanceToAnchor = distanceToAnchor;
		mCurrentYaw = 10f;
		mMoving = false;
		UpdateCamera();
	}

	void Update () {
		if (!mMoving) {
			if (UIUtils.hasPressed()) {
				GameObject touchedUI = UIUtils.getTouchedUIGO();
				if ((touchedUI != null) && (touchedUI == gameObject)) {
					mLastMousePosition = Input.mousePosition;
					mMoving = true;
				}
			}
		}
		else {
			if (UIUtils.hasReleased()) {
				mMoving = false;
			} else {
				Vector3 deltaMouse = Input.mousePosition - mLastMousePosition;
				// Horizontal drag turns the orbit around the vertical axis, while vertical drag
				// changes the elevation, which is clamped to 10–80 degrees below.
				mCurrentPitch -= deltaMouse.x;
				mCurrentYaw -= deltaMouse.y;
				mCurrentYaw = Mathf.Min(80f, mCurrentYaw);
				mCurrentYaw = Mathf.Max(10f, mCurrentYaw);
				mLastMousePosition += deltaMouse;
			}
		}
		UpdateCamera();
	}

	private void UpdateCamera() {
		float yawRad = 0.017453292f * mCurrentYaw;
		float pitchRad = 0.017453292f * mCurrentPitch;
		// Converts the angles to a point on a unit sphere: yaw 10 and pitch 0 give about (0.985,
		// 0.174, 0), which is then scaled by the distance.
		float x = Mathf.Cos(yawRad) * Mathf.Cos(pitchRad);
		float y = Mathf.Sin(yawRad);
		float z = Mathf.Cos(yawRad) * Mathf.Sin(pitchRad);
		var target = new Vector3(x, y, z) * mDistanceToAnchor;
		mCamera.transform.position = mAnchorPoint.position + target;
		mCamera.transform.LookAt(mAnchorPoint);
	}

	/// <summary>
	/// These values are not clamped here, and the camera moves to match them on the next Update.
	/// </summary>
	public void SetAngles(float pitch, float yaw) {
		mCurrentYaw = yaw;
		mCurrentPitch = pitch;
	}
}
