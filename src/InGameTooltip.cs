using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Spell tooltip of the battle HUD (prefab UI/Prefabs/Tooltips/IngameTooltip): the spell name in
/// "Title", its descriptions one per line in "Text" with the reuse note of TitleTextTooltip, and
/// the buff icons of the spell under "EffectsHolder". It stays where the caller puts it (E_NONE). Turns: n for an active spell, 0 for a
/// passive one, -1 for the avatar's.
/// </summary>
public class InGameTooltip : MonoBehaviour
{
	public enum eAnchorType
	{
		E_NONE
	}

	private GameObject		mGOTitle = null;
	private GameObject		mGOText = null;
	private string			mNameTID = string.Empty;
	private List<string>	mDescTIDs = new List<string>();
	private int				mTurns = 0;

	public void configure(string _nameTID, string _descTID, eAnchorType _anchorType, int _turns, Spell _spell)
	{
		configure(_nameTID, new List<string>() { _descTID }, _anchorType, _turns, _spell);
	}

	public void configure(string _nameTID, List<string> _descTIDs, eAnchorType _anchorType, int _turns, Spell _spell)
	{
		mNameTID = _nameTID;
		mDescTIDs = _descTIDs != null ? _descTIDs : new List<string>();
		mTurns = _turns;

		GameObject lGOEffects = null;
		Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in childs)
		{
			if (t.name == "Title")
				mGOTitle = t.gameObject;
			else if (t.name == "Text")
				mGOText = t.gameObject;
			else if (t.name == "EffectsHolder")
				lGOEffects = t.gameObject;
		}

		if (lGOEffects != null && _spell != null)
		{
			List<string> lIcons = _spell.getBuffIcons();
			GameObject lPrefab = Resources.Load<GameObject>("UI/Prefabs/Tooltips/TitleTextTooltip Items/TooltipIcon");
			if (lIcons != null && lPrefab != null)
			{
				foreach (string lIcon in lIcons)
				{
					GameObject lGO = Object.Instantiate(lPrefab);
					lGO.GetComponent<Image>().sprite = Resources.Load<Sprite>(lIcon);
					lGO.transform.SetParent(lGOEffects.transform, false);
				}
			}
		}
	}

	public void translate()
	{
		if (mGOTitle != null)
		{
			mGOTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mNameTID);
		}
		if (mGOText != null)
		{
			string lText = string.Empty;
			foreach (string lTID in mDescTIDs)
			{
				lText += (lText == string.Empty ? string.Empty : "\n") + TranslationsManager.Instance.get(lTID);
			}
			if (mTurns > 1)
			{
				lText += ". <color=#008000>" + TranslationsManager.Instance.get("TID_REUSABLE_IN_TURNS", mTurns.ToString()) + "</color>";
			}
			mGOText.GetComponent<Text>().text = lText;
		}
	}

	public void destroy()
	{
		Destroy(gameObject);
	}
}
