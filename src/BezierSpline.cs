using UnityEngine;

/// <summary>
/// Chain of cubic curves: points 0-3 are the first curve, 3-6 the second, and so on, local to this
/// transform. t runs from 0 to 1 over the whole chain. With Loop, the last point is the first.
/// </summary>
public class BezierSpline : MonoBehaviour {

	[SerializeField]
	private Vector3[] points;

	[SerializeField]
	private bool loop;

	public bool Loop {
		get { return loop; }
	}

	public int CurveCount {
		get { return (points.Length - 1) / 3; }
	}

	/// <summary>
	/// Picks the curve t falls in and the local t within it; t = 1 gives the end of the last curve.
	/// </summary>
	private int __getCurve (ref float t) {
		int i;
		if (t >= 1f) {
			t = 1f;
			i = points.Length - 4;
		}
		else {
			t = Mathf.Clamp01(t) * CurveCount;
			i = (int)t;
			t -= i;
			i *= 3;
		}
		return i;
	}

	public Vector3 GetPoint (float t) {
		int i = __getCurve(ref t);
		return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
	}

	public Vector3 GetVelocity (float t) {
		int i = __getCurve(ref t);
		return transform.TransformPoint(
			Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) -
			transform.position;
	}

	public Vector3 GetDirection (float t) {
		return GetVelocity(t).normalized;
	}

	/// <summary>
	/// Default spline: one straight curve along x from 1 to 4.
	/// </summary>
	public void Reset () {
		points = new Vector3[] {
			new Vector3(1f, 0f, 0f),
			new Vector3(2f, 0f, 0f),
			new Vector3(3f, 0f, 0f),
			new Vector3(4f, 0f, 0f)
		};
		loop = false;
	}
}
