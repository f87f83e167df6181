/*
 * Spawns copies of the item prefabs evenly along a spline once, in Awake. It cycles through the
 * items frequency times and can turn each copy to face along the spline.
 */
using UnityEngine;

public class SplineDecorator : MonoBehaviour {

	public BezierSpline spline;

	public int frequency;

	public bool lookForward;

	public Transform[] items;

	void Awake () {
		if ( frequency <= 0 || items == null || items.Length == 0 ) {
			return;
		}
		float stepSize = frequency * items.Length;
		// Loops divide by the count so the last copy does not overlap the first. Open splines
		// divide by count minus one so the last copy lands at t = 1; frequency 2 with 3 items
		// gives a step of 1/5.
		if ( spline.Loop || stepSize == 1f ) {
			stepSize = 1f / stepSize;
		} else {
			stepSize = 1f / (stepSize - 1f);
		}
		int itemCounter = 0;
		for ( int i = 0; i < frequency; ++i ) {
			for ( int j = 0; j < items.Length; ++j ) {
				Transform tItem = (Transform)Instantiate( items[ j ]);
				Vector3 position = spline.GetPoint( itemCounter * stepSize );
				tItem.transform.localPosition = position;
				if (lookForward) {
					tItem.transform.LookAt( position + spline.GetDirection( itemCounter * stepSize ));
				}
				tItem.transform.parent = transform;
				++itemCounter;
			}
		}
	}
}
