/*
 * Moves its object along a spline each frame by advancing progress by deltaTime/duration. At the
 * end of the spline it stops, wraps around or reverses, depending on mode.
 */
using UnityEngine;

public class SplineWalker : MonoBehaviour {

	public BezierSpline spline;

	public float duration;

	public bool lookForward;

	public SplineWalkerMode mode;

	private float progress;
	private bool goingForward = true;

	void Update () {
		if (goingForward) {
			progress += Time.deltaTime / duration;
			if (progress > 1f) {
				if (mode == SplineWalkerMode.Once) {
					progress = 1f;
				}
				else if (mode == SplineWalkerMode.Loop)
				{
					progress -= 1f;
				}
				else {
					// Reflects the overshoot: progress 1.1 becomes 0.9 and the walker turns back.
					progress = 2f - progress;
					goingForward = false;
				}
			}
		}
		else {
			progress -= Time.deltaTime / duration;
			if (progress < 0f) {
				// The same reflection happens at the start: -0.05 becomes 0.05, and the walker
				// moves forward again.
				progress = -progress;
				goingForward = true;
			}
		}

		Vector3 position = spline.GetPoint( progress );
		transform.localPosition = position;
		if (lookForward) {
			transform.LookAt( position + spline.GetDirection(progress) );
		}
	}
}
