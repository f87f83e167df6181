/*
 * Lets the player pick one of two or three spell upgrades. configure parses
 * "skuA;skuB[;skuC],selectedSku", shows the "Selection2" or "Selection3" group that matches the
 * count, fills each option and preselects the given sku. OK starts a spend flow for
 * SpellPointPerNode spell points. When that completes, the first node of the chosen upgrade is
 * bought, the flow returns to avatar progression, and the skill edit screen is reloaded if it
 * exists. Cancel, back and forceClose return to avatar progression without buying.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupSpellUpgradeSelection : IPopup
{
	/// <summary>
	/// The number of skus; only 2 and 3 have a matching layout group.
	/// </summary>
	private int mAmount;

	/// <summary>
	/// Option objects added in hierarchy order, in step with the order in which skus are assigned.
	/// </summary>
	private List<GameObject> mElements;

	private GameObject mSelected;

	private List<string> mSkus;

	private string mSelectedSku;

	/// <summary>
	/// Index into mSkus used after spending. It defaults to 0 when no sku matches the selected one.
	/// </summary>
	private int mSelectedItem;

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

	public override void forceClose()
	{
		this.__no();
	}

	private void __no()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR_PROGRESSION, null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
		this.close();
	}

	private void __yes()
	{
		// The spend parameter is "<currency name>:<amount>"; __yesDone runs when the spend flow
		// completes.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, new Action(this.__yesDone), string.Empty + Currency.nameEnumToStr(Currency.eType.E_SPELL_POINTS) + ":" + AvatarManager.Instance.SpellPointPerNode, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
	}

	private void __yesDone()
	{
		// An out-of-range index skips the purchase, and the popup stays open.
		if (this.mSelectedItem >= 0 && this.mSelectedItem < this.mSkus.Count)
		{
			AvatarManager.TSpellMainNode mainNode = AvatarManager.Instance.getMainNode(this.mSkus[this.mSelectedItem]);
			if (mainNode != null)
			{
				// The purchase targets the first node at the chosen upgrade's position.
				AvatarManager.ISpellNode first = AvatarManager.Instance.getFirst(mainNode.Position);
				if (first != null)
				{
					ManagerGameFlow.getThis().addActionAvatarBuySpell(first.Sku, new Action(this.__yesDoneDone));
				}
			}
		}
	}

	private void __yesDoneDone()
	{
		// Closes and changes state before reloading the skill edit screen.
		this.__no();
		if (ScreenManager.Instance.exists("AvatarSkillEdit"))
		{
			GameObject skillEditObject = ScreenManager.Instance.enqueue("AvatarSkillEdit", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			if (skillEditObject != null)
			{
				ScreenAvatarSkillEdit skillEdit = skillEditObject.GetComponent<ScreenAvatarSkillEdit>();
				if (skillEdit != null)
				{
					skillEdit.reload();
				}
			}
		}
	}

	private void __select(GameObject _go, bool _selected)
	{
		if (_go != null)
		{
			// Swaps between the active and inactive list-item sprites.
			_go.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Lists/listitem-verticalscroll-" + ((!_selected) ? "inactive" : "active"));
			Transform[] componentsInChildren = _go.GetComponentsInChildren<Transform>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				Transform transform = componentsInChildren[i];
				if (transform.name == "Check")
				{
					// The "Check" child needs a CanvasGroup; it is visible only when selected.
					transform.GetComponent<CanvasGroup>().alpha = ((!_selected) ? 0f : 1f);
				}
			}
		}
	}

	/// <summary>
	/// Out-of-range options are ignored, leaving the previous selection. Otherwise every element is
	/// cleared before one is marked.
	/// </summary>
	private void __select(int _option)
	{
		if (_option >= 0 && _option < this.mElements.Count)
		{
			foreach (GameObject element in this.mElements)
			{
				this.__select(element, false);
			}
			this.__select(this.mElements[_option], true);
			this.mSelectedItem = _option;
		}
	}

	private void __configureElement(GameObject _element, string _sku)
	{
		if (_element != null)
		{
			MagicHouseManager.TMagicHouse magicHouse = MagicHouseManager.Instance.getMagicHouse(AvatarManager.Instance.HouseSku);
			AvatarManager.TSpellMainNode mainNode = AvatarManager.Instance.getMainNode(_sku);
			if (magicHouse != null && mainNode != null)
			{
				Transform[] componentsInChildren = _element.GetComponentsInChildren<Transform>();
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					Transform transform = componentsInChildren[i];
					if (transform.name == "UpgradeName")
					{
						transform.GetComponent<Text>().text = TranslationsManager.Instance.get(mainNode.TID, string.Empty, string.Empty, string.Empty);
					}
					else if (transform.name == "UpgradeDescription")
					{
						transform.GetComponent<Text>().text = TranslationsManager.Instance.get(mainNode.TIDDesc, string.Empty, string.Empty, string.Empty);
					}
					else if (transform.name == "UpgradeAnchor")
					{
						// Same direction rule as the detail popup: column 6 gives Up, and on row 1
						// even columns give Down; other rows invert, so "5,3" gives Down.
						string direction = string.Empty;
						string[] position = mainNode.Position.Split(new char[]
						{
							','
						});
						int column = int.Parse(position[0]);
						int row = int.Parse(position[1]);
						if (column == 6)
						{
							direction = "Up";
						}
						else if (row == 1)
						{
							if (column % 2 == 0)
							{
								direction = "Down";
							}
							else
							{
								direction = "Up";
							}
						}
						else if (column % 2 != 0)
						{
							direction = "Down";
						}
						else
						{
							direction = "Up";
						}
						GameObject upgradePrefab = Resources.Load<GameObject>("UI/Popups/PopupSpellUpgradeDetail Items/PopupSpellUpgradeDetailUpgrade" + direction);
						if (upgradePrefab != null)
						{
							GameObject upgrade = UnityEngine.Object.Instantiate<GameObject>(upgradePrefab);
							if (upgrade != null)
							{
								upgrade.transform.SetParent(transform, false);
								AvatarManager.setupSpell(upgrade, _sku, false, false);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// configure passes true to build mElements; translate passes false to refresh texts and
	/// listeners without rebuilding the list.
	/// </summary>
	private void __configureSelection(bool _createElements = false)
	{
		if (this.mSelected != null)
		{
			if (_createElements)
			{
				this.mElements = new List<GameObject>();
			}
			int skuIndex = 0;
			Transform[] componentsInChildren = this.mSelected.GetComponentsInChildren<Transform>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				Transform transform = componentsInChildren[i];
				if (transform.name == "UpgradeA" || transform.name == "UpgradeB" || transform.name == "UpgradeC")
				{
					// The click index comes from the name, while skus are handed out in hierarchy
					// order. The two agree only if the children are ordered A, B, C.
					int option = 0;
					if (transform.name == "UpgradeA")
					{
						option = 0;
					}
					else if (transform.name == "UpgradeB")
					{
						option = 1;
					}
					else
					{
						option = 2;
					}
					// Clearing first stops repeated calls from stacking click handlers.
					transform.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
					// Each loop pass has its own option local, so each closure keeps its own
					// index.
					transform.gameObject.GetComponent<Button>().onClick.AddListener(delegate
					{
						this.__select(option);
					});
					// Options beyond the sku count keep a click handler but get no content and are
					// not added to mElements, so clicking them is ignored by __select.
					if (skuIndex < this.mSkus.Count)
					{
						this.__configureElement(transform.gameObject, this.mSkus[skuIndex++]);
						if (_createElements)
						{
							this.mElements.Add(transform.gameObject);
						}
					}
				}
			}
		}
	}

	public override void configure(string _params = "")
	{
		// An empty parameter leaves the popup untouched.
		if (_params != string.Empty)
		{
			string[] parts = _params.Split(new char[]
			{
				','
			});
			// Exactly one comma is expected; anything else is ignored.
			if (parts.Length == 2)
			{
				this.mSelectedSku = parts[1];
				string[] skus = parts[0].Split(new char[]
				{
					';'
				});
				// At least two skus are needed to offer a choice.
				if (skus.Length > 1)
				{
					this.mAmount = skus.Length;
					this.mSkus = new List<string>();
					for (int i = 0; i < skus.Length; i++)
					{
						this.mSkus.Add(skus[i]);
					}
					this.mSelected = null;
					Transform[] componentsInChildren = base.gameObject.GetComponentsInChildren<Transform>();
					for (int j = 0; j < componentsInChildren.Length; j++)
					{
						Transform transform = componentsInChildren[j];
						if (transform.name == "ButtonCancel")
						{
							// Removing before adding keeps a single handler when configure runs
							// again.
							transform.GetComponent<Button>().onClick.RemoveListener(new UnityEngine.Events.UnityAction(this.__no));
							transform.GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(this.__no));
						}
						else if (transform.name == "ButtonOk")
						{
							transform.GetComponent<Button>().onClick.RemoveListener(new UnityEngine.Events.UnityAction(this.__yes));
							transform.GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(this.__yes));
						}
						else if (transform.name == "Selection2")
						{
							CanvasGroup canvasGroup = transform.GetComponent<CanvasGroup>();
							// Only the group matching the count is visible and accepts input; with
							// any other count mSelected stays null.
							canvasGroup.alpha = ((this.mAmount != 2) ? 0f : 1f);
							canvasGroup.interactable = (this.mAmount == 2);
							canvasGroup.blocksRaycasts = (this.mAmount == 2);
							if (this.mAmount == 2)
							{
								this.mSelected = transform.gameObject;
							}
						}
						else if (transform.name == "Selection3")
						{
							CanvasGroup canvasGroup = transform.GetComponent<CanvasGroup>();
							canvasGroup.alpha = ((this.mAmount != 3) ? 0f : 1f);
							canvasGroup.interactable = (this.mAmount == 3);
							canvasGroup.blocksRaycasts = (this.mAmount == 3);
							if (this.mAmount == 3)
							{
								this.mSelected = transform.gameObject;
							}
						}
					}
					if (this.mSelected != null)
					{
						this.__configureSelection(true);
					}
					// Preselects the first sku equal to the selected sku; with no match nothing is
					// highlighted.
					for (int k = 0; k < this.mSkus.Count; k++)
					{
						if (this.mSkus[k] == this.mSelectedSku)
						{
							this.__select(k);
							break;
						}
					}
				}
			}
		}
	}

	public override void update()
	{
	}

	public override void translate()
	{
		// Reapplies the translated names and descriptions on the existing option objects.
		this.__configureSelection(false);
	}
}
