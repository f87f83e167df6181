/*
 * Caches named children of this object: the points text, the primary, secondary and both stat
 * editors, and two bars. It runs setUp on each bar found under its placeholder. Done is true when
 * the remaining point count is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenAvatarSkillEditRightContent : MonoBehaviour
{
	//members
	private GameObject mGOPointsLeft;
	private GameObject mGOPrimarySkillStatEditor;
	private GameObject mGOSecondarySkillStatEditor;
	private GameObject mGOBothSkillStatEditor;
	private GameObject mGOBar1;
	private GameObject mGOBar2;
	
	private int mPointsLeft;
	
	private bool mVarValuesSet;
	
	/// <summary>
	/// ////////////// accesor
	/// </summary>
	public bool Done
	{
		// Compares the remaining points to zero and nothing else.
		get{ return mPointsLeft == 0;}
	}
	
	//private methods
	private void __updateButtons()
	{
	}
	
	//serialization methods
	public void configure()
	{
		Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform lTransform in lTransforms) 
		{
			// Children named "Skill" are passed over before any other name is tested.
			if(lTransform.name == "Skill")
				continue;

			if (lTransform.name == "PointsLeftText")
			{
				mGOPointsLeft = lTransform.gameObject;
			} 
			else if (lTransform.name == "PrimarySkillStatEditor")
			{
				mGOPrimarySkillStatEditor = lTransform.gameObject;
			} 
			else if (lTransform.name == "SecondarySkillStatEditor")
			{
				mGOSecondarySkillStatEditor = lTransform.gameObject;
			}
			else if (lTransform.name == "BothSkillStatEditor")
			{
				mGOBothSkillStatEditor = lTransform.gameObject;
			} 
			else if (lTransform.name == "Stat01PH")
			{
				// Finds a direct child of the placeholder; if that child is absent, Find returns
				// null and reading gameObject throws.
				mGOBar1 = lTransform.Find("SingleBarWithIncrement").gameObject;
				mGOBar1.GetComponent<SingleBarWithIncrement>().setUp();
			} 
			else if (lTransform.name == "Stat02PH")
			{
				mGOBar2 = lTransform.Find("SingleBarWithIncrement").gameObject;
				mGOBar2.GetComponent<SingleBarWithIncrement>().setUp();
			}
		}
		
		// Called after the loop, so it sees whatever references the scan found.
		__updateButtons();
	}
}
