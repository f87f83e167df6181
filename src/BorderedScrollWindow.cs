using UnityEngine;
using System.Collections.Generic;

public class BorderedScrollWindow : MonoBehaviour

{
	// General variables
	public List<GameObject> optionsToSee;  	           // all the options to see

	public Vector3 leavingPosition;						// Position of the screen when we leave
	public Vector3 enteringPosition;					// Position of the screen when we enter
	public bool destroyAfterLeave = false;
	
	/// <summary>
	/// Starts true so Leaving is ignored until the entry slide has finished.
	/// </summary>
	private bool isInAnimation = true;					// If we are in the middle of an animation
	private bool leaving = false;                       // If we are leaving
	Vector3 initialPosition;                            // Initialposition
	Vector3 initialScale;                               // Initial scale
	public float animationTime;                          // How much time takes to enter and exit the screen

	// Use this for initialization
	void Start () {

		// We need to do the animation decided
		initialPosition = this.gameObject.transform.localPosition;
		initialScale = this.gameObject.transform.localScale;

		// Vector3 is a struct, so neither side of this check is ever null and the block always
		// runs.
		if (enteringPosition != null && initialPosition != null)
		{
            // Right-to-left layouts start at enteringPosition and slide to the mirrored start x;
            // otherwise the window starts at its placed position and slides to enteringPosition's
            // x.
            if(SmartLocalizer.isRightToLeft)
            {
                this.gameObject.transform.localPosition = enteringPosition;
                // Only x is mirrored, so a window placed at x = 200 ends at x = -200 with y and z
                // unchanged.
                StartCoroutine(MoveTransform(new Vector3(initialPosition.x *-1, initialPosition.y, initialPosition.z), animationTime));
            }
            else
            {
                // With what we are interpolating
                this.gameObject.transform.localPosition = initialPosition;
                StartCoroutine(MoveTransform(new Vector3(enteringPosition.x, initialPosition.y, initialPosition.z), animationTime));
            }
		}
	}

	// Leaving
	public void Leaving()
	{
		// If we are in the middle of an animation, skip the button
		if (isInAnimation)
        {
            return;
        }

		// Read when the slide ends, to decide between destroying the window and making it ready
		// for another slide.
		leaving = true;
		
		// Start the animation
		StartCoroutine(MoveTransform(leavingPosition, animationTime));
	}

	// Animation transforming
	private System.Collections.IEnumerator MoveTransform(Vector3 targetPos, float time)
	{
		// Calculate the initial position
		Vector3 initialPos = this.transform.localPosition;
		// Holds start minus target, so subtracting a growing fraction of it walks linearly from
		// start to target.
		Vector3 vector = new Vector3(0, 0, 0);

		// Calculate the difference
		vector.x = initialPos.x - targetPos.x;
		vector.y = initialPos.y - targetPos.y;
		vector.z = initialPos.z - targetPos.z;

		// Save the current time
		float previousTime = TimersEngine.SharedInstance.GetTimer("BorderedScrollWindow");
		while (TimersEngine.SharedInstance.GetTimer("BorderedScrollWindow") - previousTime < time)
		{
			// Do the transformation
			this.transform.localPosition = initialPos - vector * ((TimersEngine.SharedInstance.GetTimer("BorderedScrollWindow") - previousTime) / time);

			// Wait until the next frame
			yield return null;
		}

		// Finish the transformation
		this.transform.localPosition = targetPos;
		// A window only gets destroyed after a slide started by Leaving; the entry slide never
		// destroys it.
		if (leaving && destroyAfterLeave)
        {
            // Destroy the menu
            Destroy(this.gameObject);
        }
        else
        {
            // The animation finished
            isInAnimation = false;
            // Clearing this lets a later Leaving that ends without destruction leave the window
            // usable again.
            leaving = false;
        }
	}
}
