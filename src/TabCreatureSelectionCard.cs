//----------------------------------------------------------------------------
// TabCreatureSelectionCard.cs
//----------------------------------------------------------------------------

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;



//----------------------------------------------------------------------------

//----------------------------------------------------------------------------
/// <summary>
/// Tab creature selection card
/// </summary>
public class TabCreatureSelectionCard : MonoBehaviour
{
	public void configure(bool _asAdd, TabCreatureSelection _parent, string _sku, string _element, string _class, string _level, string _name, bool _levelUnlocked)
	{
		Transform[] transforms = this.gameObject.GetComponentsInChildren<Transform>();

		// Children are matched by name. Text labels get a fixed prefix plus the value, for example
		// a sku of "dragon_01" shows "Sku: dragon_01".
		foreach (Transform transf in transforms)
		{
			if (transf.name == "Sku")
			{
				transf.GetComponent<Text>().text = "Sku: " + _sku;
			}
			else if (transf.name == "Element")
			{
				transf.GetComponent<Text>().text = "Element: " + _element;
			}
			else if (transf.name == "Class")
			{
				transf.GetComponent<Text>().text = "Class: " + _class;
			}
			else if (transf.name == "Name")
			{
				transf.GetComponent<Text>().text = "Name: " + _name;
			}
			else if (transf.name == "Add")
			{
				Transform[] transforms1 = transf.GetComponentsInChildren<Transform>();

				foreach (Transform transf1 in transforms1)
				{
					if (transf1.name == "Text")
					{
						// The same button serves both modes: its caption and its add callback
						// follow _asAdd, which add reads from mAsAdd.
						if (_asAdd == true)
						{
							transf1.GetComponent<Text>().text = "Add";
						}
						else
						{
							transf1.GetComponent<Text>().text = "Delete";
						}
					}
				}

				UIUtils.setButtonCallback(transf.gameObject, add);
			}
			else if (transf.name == "Level")
			{
                // The level field is editable only when _levelUnlocked is set. Its text starts at
                // _level, and edits flow to mLevel through level.
                transf.GetComponent<InputField>().interactable = _levelUnlocked;
                transf.GetComponent<InputField>().text = _level;
				
                UIUtils.setInputFieldCallback(transf.gameObject, level);
			}
		}

		// These fields are set after the loop. That is safe because the callbacks wired above only
		// read them when the user later clicks or edits.
		mSku = _sku;
		mLevel = _level;
		mParent = _parent;
		mAsAdd = _asAdd;
	}

	private void add()
	{
		if (mParent != null)
		{
			// Nothing happens without a parent or with an empty sku. Otherwise the mode chosen in
			// configure decides whether the parent adds or removes this sku.
			if (mSku != string.Empty)
			{
				if (mAsAdd == true)
				{
					mParent.addSku(mSku);
				}
				else
				{
					mParent.removeSku(mSku);
				}
			}
		}
	}

	private void level(string _level)
	{
		// The raw text is stored without validation, so Level may return any string the user
		// typed.
		mLevel = _level;
	}

	public string Sku
	{
		get
		{
			return mSku;
		}
	}

	/// <summary>
	/// This returns the level as last edited, or the configured value if the field was never
	/// changed.
	/// </summary>
	public string Level
	{
		get
		{
			return mLevel;
		}
	}

	//------------------------------------------------------------------------
	//  MEMBERS
	//------------------------------------------------------------------------
	//  PRIVATE
	//------------------------------------------------------------------------
	private TabCreatureSelection mParent = null;

	private string mSku = string.Empty;
	private string mLevel = string.Empty;

	private bool mAsAdd = true;
}

//----------------------------------------------------------------------------
