using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// Popup that explains one spell upgrade; its parameter is the main node's position sku, and it
/// lists done, current and next levels.
/// </summary>
public class PopupSpellUpgradeDetail : IPopup
{
	private ScrollBox mGOLevelsBox;

	private GameObject mGOText;

	private GameObject mGOTitle;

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
		// Closing always returns the game flow to avatar progression before the popup itself
		// closes.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR_PROGRESSION, null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
		this.close();
	}

	public override void configure(string _params = "")
	{
		if (_params != null)
		{
			this.mPosition = _params;
			Transform[] componentsInChildren = base.gameObject.GetComponentsInChildren<Transform>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				Transform transform = componentsInChildren[i];
				if (transform.name == "UpgradeAnchor")
				{
					string text = string.Empty;
					AvatarManager.TSpellMainNode mainNode = AvatarManager.Instance.getMainNode(this.mPosition);
					if (mainNode != null)
					{
						// Position is "column,row". Column 6 always takes the Up prefab; in row 1
						// even columns take Down, elsewhere odd columns do. For example "3,1"
						// gives Up and "3,2" gives Down.
						string[] array = mainNode.Position.Split(new char[]
						{
							','
						});
						// int.Parse throws if either part is not an integer or the position holds
						// no comma.
						int num = int.Parse(array[0]);
						int num2 = int.Parse(array[1]);
						if (num == 6)
						{
							text = "Up";
						}
						else if (num2 == 1)
						{
							if (num % 2 == 0)
							{
								text = "Down";
							}
							else
							{
								text = "Up";
							}
						}
						else if (num % 2 != 0)
						{
							text = "Down";
						}
						else
						{
							text = "Up";
						}
					}
					// When no main node is found the suffix stays empty and the prefab name
					// without a suffix is loaded; a null load is skipped.
					GameObject gameObject = Resources.Load<GameObject>("UI/Popups/PopupSpellUpgradeDetail Items/PopupSpellUpgradeDetailUpgrade" + text);
					if (gameObject != null)
					{
						GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject);
						if (gameObject2 != null)
						{
							gameObject2.transform.SetParent(transform, false);
							AvatarManager.setupSpell(gameObject2, this.mPosition, true, false);
						}
					}
				}
				else if (transform.name == "Text")
				{
					this.mGOText = transform.gameObject;
				}
				else if (transform.name == "Title")
				{
					this.mGOTitle = transform.gameObject;
				}
			}
			// The scroll box is created only once, so calling configure again reuses it and
			// translate clears it.
			if (this.mGOLevelsBox == null)
			{
				GameObject gameObject3 = ScrollBox.create(false, false, false, base.gameObject, base.gameObject, "Box", ScrollBox.eScrollType.E_VERTICAL, false, 0);
				if (gameObject3 != null)
				{
					this.mGOLevelsBox = gameObject3.GetComponent<ScrollBox>();
				}
			}
			// The title, text and levels are filled here because this runs after the children have
			// been found.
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
		// A direct cast throws on a node of another type, so callers must route by IsIngredient
		// and IsSpeed first.
		AvatarManager.TSpellNodeSkillUp tspellNodeSkillUp = (AvatarManager.TSpellNodeSkillUp)_sn;
		if (tspellNodeSkillUp != null && tspellNodeSkillUp.SkillUp != null)
		{
			_itemGO.GetComponent<ScreenGodAltarLevelDescriptionText>().configure(_status, tspellNodeSkillUp.SkillUp.TID, tspellNodeSkillUp.SkillUp.Suffix, tspellNodeSkillUp.SkillUp.Amount, true, true);
			// If the node has no skill-up data the instantiated row is never added to the box and
			// stays in the scene root.
			this.mGOLevelsBox.add(_itemGO, true);
		}
	}

	private void __translateSpeed(ScreenGodAltarLevelDescriptionText.eStatus _status, AvatarManager.ISpellNode _sn, GameObject _itemGO)
	{
		AvatarManager.TSpellNodeSpeed tspellNodeSpeed = (AvatarManager.TSpellNodeSpeed)_sn;
		if (tspellNodeSpeed != null)
		{
			// Speed is stored as a fraction shown per mille times a percent sign: a value of 0.05
			// appears as 50.
			_itemGO.GetComponent<ScreenGodAltarLevelDescriptionText>().configure(_status, tspellNodeSpeed.TID, "%", tspellNodeSpeed.Value * 1000f, true, false);
			this.mGOLevelsBox.add(_itemGO, true);
		}
	}

	private void __translateIngredient(ScreenGodAltarLevelDescriptionText.eStatus _status, AvatarManager.ISpellNode _sn, GameObject _itemGO)
	{
		AvatarManager.TSpellNodeIngredient tspellNodeIngredient = (AvatarManager.TSpellNodeIngredient)_sn;
		if (tspellNodeIngredient != null && tspellNodeIngredient.Ingredient != null)
		{
			_itemGO.GetComponent<ScreenGodAltarLevelDescriptionText>().configure(_status, tspellNodeIngredient.TID, string.Empty, 0f, false, true);
			this.mGOLevelsBox.add(_itemGO, true);
		}
	}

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
		string text = string.Empty;
		List<string> list = new List<string>();
		List<string> list2 = new List<string>();
		AvatarManager.Instance.getNodeSkusWithSku(this.mPosition, ref text, ref list, ref list2);
		if (this.mGOLevelsBox != null)
		{
			this.mGOLevelsBox.clear();
		}
		// Rows are added in order: every done level, then the current one if any, then every next
		// level.
		GameObject original = (GameObject)Resources.Load("UI/Screens/ScreenGodAltar Items/ScreenGodAltarLevelDescriptionText");
		using (List<string>.Enumerator enumerator = list.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				string current = enumerator.Current;
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(original);
				this.__translateSpellNode(ScreenGodAltarLevelDescriptionText.eStatus.E_DONE, gameObject, current);
			}
		}
		if (text != string.Empty)
		{
			GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(original);
			this.__translateSpellNode(ScreenGodAltarLevelDescriptionText.eStatus.E_CURRENT, gameObject2, text);
		}
		using (List<string>.Enumerator enumerator2 = list2.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				string current2 = enumerator2.Current;
				GameObject gameObject3 = UnityEngine.Object.Instantiate<GameObject>(original);
				this.__translateSpellNode(ScreenGodAltarLevelDescriptionText.eStatus.E_NEXT, gameObject3, current2);
			}
		}
		AvatarManager.TSpellMainNode mainNode = AvatarManager.Instance.getMainNode(this.mPosition);
		if (mainNode != null)
		{
			if (this.mGOTitle != null)
			{
				this.mGOTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mainNode.TID, string.Empty, string.Empty, string.Empty);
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
