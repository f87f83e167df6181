/*
 * Shows the details of one spell upgrade, identified by the position key given to configure.
 * configure places a direction-specific upgrade icon under "UpgradeAnchor", caches the title and
 * text objects, and creates a vertical ScrollBox once. It then calls translate, which clears the
 * box and adds one row per node in the chain: previous nodes as done, then the current node, then
 * the next ones. Each row is configured by a helper chosen by the node's type flags. Back and
 * forceClose switch the game flow to avatar progression, then close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PopupSpellUpgradeDetail : IPopup
{
	private ScrollBox mGOLevelsBox;

	private GameObject mGOText;

	private GameObject mGOTitle;

	/// <summary>
	/// The key used for the main-node lookup, the spell icon setup and the node chain.
	/// </summary>
	private string mPosition = string.Empty;

	public override string NavBar
	{
		get
		{
			return string.Empty;
		}
	}

	public override INavBar.eItem[] NavBarComponents
	{
		get
		{
			return null;
		}
	}

	public override Action BackCallback
	{
		get
		{
			return new Action(this.__no);
		}
	}

	public override bool IsFullyLoaded
	{
		get
		{
			return true;
		}
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get
		{
			return ManagerBack.eBackSecondaryAction.E_NONE;
		}
	}

	private void __no()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR_PROGRESSION, null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
		this.close();
	}

	public override void configure(string _params = "")
	{
		// A null parameter leaves the popup unconfigured; an empty string still proceeds.
		if (_params != null)
		{
			this.mPosition = _params;
			Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();
			for (int i = 0; i < children.Length; i++)
			{
				Transform child = children[i];
				if (child.name == "UpgradeAnchor")
				{
					string suffix = string.Empty;
					AvatarManager.TSpellMainNode mainNode = AvatarManager.Instance.getMainNode(this.mPosition);
					if (mainNode != null)
					{
						// Position is "column,row". Column 6 always gives "Up". On row 1, even
						// columns give "Down" and odd give "Up"; other rows are the reverse. For
						// example, "3,1" is Up, "3,2" is Down and "6,2" is Up.
						string[] columnAndRow = mainNode.Position.Split(new char[]
						{
							','
						});
						int column = int.Parse(columnAndRow[0]);
						int row = int.Parse(columnAndRow[1]);
						if (column == 6)
						{
							suffix = "Up";
						}
						else if (row == 1)
						{
							if (column % 2 == 0)
							{
								suffix = "Down";
							}
							else
							{
								suffix = "Up";
							}
						}
						else if (column % 2 != 0)
						{
							suffix = "Down";
						}
						else
						{
							suffix = "Up";
						}
					}
					// With no main node the suffix stays empty, and the prefab path is loaded
					// without a direction.
					GameObject upgradePrefab = Resources.Load<GameObject>("UI/Popups/PopupSpellUpgradeDetail Items/PopupSpellUpgradeDetailUpgrade" + suffix);
					if (upgradePrefab != null)
					{
						GameObject upgradeGO = UnityEngine.Object.Instantiate<GameObject>(upgradePrefab);
						if (upgradeGO != null)
						{
							// Passing false keeps the prefab's local layout relative to the
							// anchor.
							upgradeGO.transform.SetParent(child, false);
							AvatarManager.setupSpell(upgradeGO, this.mPosition, true, false);
						}
					}
				}
				else if (child.name == "Text")
				{
					this.mGOText = child.gameObject;
				}
				else if (child.name == "Title")
				{
					this.mGOTitle = child.gameObject;
				}
			}
			// The box is created only once, so calling configure again reuses it.
			if (this.mGOLevelsBox == null)
			{
				GameObject boxGO = ScrollBox.create(false, false, false, base.gameObject, base.gameObject, "Box", ScrollBox.eScrollType.E_VERTICAL, false, 0);
				if (boxGO != null)
				{
					this.mGOLevelsBox = boxGO.GetComponent<ScrollBox>();
				}
			}
			// Runs after the box exists so the rows have somewhere to go.
			this.translate();
		}
	}

	public override void update()
	{
	}

	public override void forceClose()
	{
		this.__no();
	}

	private void __translateSkillUp(ScreenGodAltarLevelDescriptionText.eStatus _status, AvatarManager.ISpellNode _sn, GameObject _itemGO)
	{
		AvatarManager.TSpellNodeSkillUp skillUpNode = (AvatarManager.TSpellNodeSkillUp)_sn;
		if (skillUpNode != null && skillUpNode.SkillUp != null)
		{
			_itemGO.GetComponent<ScreenGodAltarLevelDescriptionText>().configure(_status, skillUpNode.SkillUp.TID, skillUpNode.SkillUp.Suffix, skillUpNode.SkillUp.Amount, true, true);
			this.mGOLevelsBox.add(_itemGO, true);
		}
	}

	private void __translateSpeed(ScreenGodAltarLevelDescriptionText.eStatus _status, AvatarManager.ISpellNode _sn, GameObject _itemGO)
	{
		AvatarManager.TSpellNodeSpeed speedNode = (AvatarManager.TSpellNodeSpeed)_sn;
		if (speedNode != null)
		{
			// Value is scaled by 1000 and shown with "%", so 0.05 is displayed as 50.
			_itemGO.GetComponent<ScreenGodAltarLevelDescriptionText>().configure(_status, speedNode.TID, "%", speedNode.Value * 1000f, true, false);
			this.mGOLevelsBox.add(_itemGO, true);
		}
	}

	private void __translateIngredient(ScreenGodAltarLevelDescriptionText.eStatus _status, AvatarManager.ISpellNode _sn, GameObject _itemGO)
	{
		AvatarManager.TSpellNodeIngredient ingredientNode = (AvatarManager.TSpellNodeIngredient)_sn;
		if (ingredientNode != null && ingredientNode.Ingredient != null)
		{
			// Ingredient rows pass no amount or suffix.
			_itemGO.GetComponent<ScreenGodAltarLevelDescriptionText>().configure(_status, ingredientNode.TID, string.Empty, 0f, false, true);
			this.mGOLevelsBox.add(_itemGO, true);
		}
	}

	/// <summary>
	/// IsIngredient is checked first, then IsSpeed, and anything else is treated as a skill-up. The
	/// casts in the helpers rely on this choice.
	/// </summary>
	private void __translateSpellNode(ScreenGodAltarLevelDescriptionText.eStatus _status, GameObject _itemGO, string _sku)
	{
		AvatarManager.ISpellNode node = AvatarManager.Instance.getNode(_sku);
		if (node != null)
		{
			if (!node.IsIngredient)
			{
				if (!node.IsSpeed)
				{
					this.__translateSkillUp(_status, node, _itemGO);
				}
				else
				{
					this.__translateSpeed(_status, node, _itemGO);
				}
			}
			else
			{
				this.__translateIngredient(_status, node, _itemGO);
			}
		}
	}

	public override void translate()
	{
		string currentSku = string.Empty;
		List<string> prevSkus = new List<string>();
		List<string> nextSkus = new List<string>();
		// Fills the current sku and the previous and next lists through the ref arguments.
		AvatarManager.Instance.getNodeSkusWithSku(this.mPosition, ref currentSku, ref prevSkus, ref nextSkus);
		if (this.mGOLevelsBox != null)
		{
			// Clearing first keeps repeated translate calls from duplicating rows.
			this.mGOLevelsBox.clear();
		}
		GameObject rowPrefab = (GameObject)Resources.Load("UI/Screens/ScreenGodAltar Items/ScreenGodAltarLevelDescriptionText");
		using (List<string>.Enumerator prevEnumerator = prevSkus.GetEnumerator())
		{
			while (prevEnumerator.MoveNext())
			{
				string prevSku = prevEnumerator.Current;
				// A row is instantiated for every sku, but it is only added to the box when a
				// matching node is found.
				GameObject rowGO = UnityEngine.Object.Instantiate<GameObject>(rowPrefab);
				this.__translateSpellNode(ScreenGodAltarLevelDescriptionText.eStatus.E_DONE, rowGO, prevSku);
			}
		}
		if (currentSku != string.Empty)
		{
			GameObject rowGO = UnityEngine.Object.Instantiate<GameObject>(rowPrefab);
			this.__translateSpellNode(ScreenGodAltarLevelDescriptionText.eStatus.E_CURRENT, rowGO, currentSku);
		}
		using (List<string>.Enumerator nextEnumerator = nextSkus.GetEnumerator())
		{
			while (nextEnumerator.MoveNext())
			{
				string nextSku = nextEnumerator.Current;
				GameObject rowGO = UnityEngine.Object.Instantiate<GameObject>(rowPrefab);
				this.__translateSpellNode(ScreenGodAltarLevelDescriptionText.eStatus.E_NEXT, rowGO, nextSku);
			}
		}
		AvatarManager.TSpellMainNode mainNode = AvatarManager.Instance.getMainNode(this.mPosition);
		if (mainNode != null)
		{
			if (this.mGOTitle != null)
			{
				this.mGOTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mainNode.TID, string.Empty, string.Empty, string.Empty);
				// The TextModifier, if any, is refreshed after the title text changes.
				if (this.mGOTitle.GetComponent<TextModifier>() != null)
				{
					this.mGOTitle.GetComponent<TextModifier>().update();
				}
			}
			if (this.mGOText != null)
			{
				this.mGOText.GetComponent<Text>().text = TranslationsManager.Instance.get(mainNode.TIDDesc, string.Empty, string.Empty, string.Empty);
			}
		}
	}
}
