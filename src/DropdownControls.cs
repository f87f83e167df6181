using UnityEngine;
using UnityEngine.UI;

public class DropdownControls : MonoBehaviour {

	public Dropdown mDropdown;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Steps one option back and stops at the first option. Setting value raises the dropdown's
	/// onValueChanged.
	/// </summary>
	public void OnPreviousPressed()
	{
		if(mDropdown != null)
		{
			if(mDropdown.value > 0)
			{
				mDropdown.value--;
			}
		}
	}

	public void OnNextPressed()
	{
		if(mDropdown != null)
		{
			// With no options, Count - 1 is -1, so nothing changes. At the last option it does not
			// wrap.
			if(mDropdown.value < mDropdown.options.Count - 1)
			{
				mDropdown.value++;
			}
		}
	}
}
