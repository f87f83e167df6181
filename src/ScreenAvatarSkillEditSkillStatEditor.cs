/*
 * Pushes one stat's values into its UI through write-only setters: button interactivity, the
 * assigned-points text and the improvement percentage. Each setter does nothing when a cached
 * object it needs is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenAvatarSkillEditSkillStatEditor : MonoBehaviour
{
	//members
	private GameObject mGOPointsAssigned;
	private GameObject mGOPercentageImproved;
	private GameObject mGOButtonAdd;
	private GameObject mGOButtonRemove;

	//accessors
	public bool CanGoUp
	{
		set{ if (mGOButtonAdd != null){mGOButtonAdd.GetComponent<Button>().interactable = value;}}
	}
	
	public bool CanGoDown
	{
		// Turning this off also hides the points count by setting alpha to 0. Both objects must
		// exist, or neither change happens.
		set{ if (mGOButtonRemove != null && mGOPointsAssigned != null){mGOButtonRemove.GetComponent<Button>().interactable = value;mGOPointsAssigned.GetComponent<CanvasGroup>().alpha = value? 1:0;}}
	}
	
	public int PointsAssigned
	{
		set{ if (mGOPointsAssigned != null) { mGOPointsAssigned.GetComponent<Text>().text = value.ToString(); } }
	}
	
	public float PercentageAssigned
	{
		// The value goes to NumericUpdater.setValue rather than straight into a text field.
		set{ if (mGOPercentageImproved != null) {mGOPercentageImproved.GetComponent<NumericUpdater>().setValue(value);} }
	}

	//serialization methods
	public void configure()
	{
	}
}
