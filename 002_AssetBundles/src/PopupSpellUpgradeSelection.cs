using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup to pick one of two or three spell upgrades, spend spell points on it, and reload the skill
/// edit screen.
/// </summary>
public class PopupSpellUpgradeSelection : IPopup
{
	private int mAmount;

	private List<GameObject> mElements;

	private GameObject mSelected;

	private List<string> mSkus;

	private string mSelectedSku;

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
		// The spend state is given "currencyname:amount" with the per-node spell point cost;
		// __yesDone runs only once the spend completes.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, new Action(this.__yesDone), string.Empty + Currency.nameEnumToStr(Currency.eType.E_SPELL_POINTS) + ":" + AvatarManager.Instance.SpellPointPerNode, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
	}

	private void __yesDone()
	{
		// mSelectedItem starts at 0, so the first option is bought when the preselected sku
		// matched none of them.
		if (this.mSelectedItem >= 0 && this.mSelectedItem < this.mSkus.Count)
		{
			AvatarManager.TSpellMainNode mainNode = AvatarManager.Instance.getMainNode(this.mSkus[this.mSelectedItem]);
			if (mainNode != null)
			{
				// The first node at the chosen main node's position is the one bought.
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
		// __no also moves the flow to avatar progression before the skill screen is reloaded.
		this.__no();
		if (ScreenManager.Instance.exists("AvatarSkillEdit"))
		{
			// enqueue is called only when the screen exists, so it picks up the open skill screen
			// to reload it.
			GameObject gameObject = ScreenManager.Instance.enqueue("AvatarSkillEdit", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			if (gameObject != null)
			{
				ScreenAvatarSkillEdit component = gameObject.GetComponent<ScreenAvatarSkillEdit>();
				if (component != null)
				{
					component.reload();
				}
			}
		}
	}

	private void __select(GameObject _go, bool _selected)
	{
		if (_go != null)
		{
			// Swaps the row background between the active and inactive list sprite and toggles its
			// "Check" mark.
			_go.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Lists/listitem-verticalscroll-" + ((!_selected) ? "inactive" : "active"));
			Transform[] componentsInChildren = _go.GetComponentsInChildren<Transform>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				Transform transform = componentsInChildren[i];
				if (transform.name == "Check")
				{
					transform.GetComponent<CanvasGroup>().alpha = ((!_selected) ? 0f : 1f);
				}
			}
		}
	}

	private void __select(int _option)
	{
		// Out-of-range options are ignored, so a button with no configured element selects
		// nothing.
		if (_option >= 0 && _option < this.mElements.Count)
		{
			foreach (GameObject current in this.mElements)
			{
				this.__select(current, false);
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
						string text = string.Empty;
						string[] array = mainNode.Position.Split(new char[]
						{
							','
						});
						int num = int.Parse(array[0]);
						int num2 = int.Parse(array[1]);
						// Same prefab rule as the detail popup: column 6 is Up; in row 1 even
						// columns are Down; in other rows odd columns are Down.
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
						GameObject gameObject = Resources.Load<GameObject>("UI/Popups/PopupSpellUpgradeDetail Items/PopupSpellUpgradeDetailUpgrade" + text);
						if (gameObject != null)
						{
							GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject);
							if (gameObject2 != null)
							{
								gameObject2.transform.SetParent(transform, false);
								AvatarManager.setupSpell(gameObject2, _sku, false, false);
							}
						}
					}
				}
			}
		}
	}

	private void __configureSelection(bool _createElements = false)
	{
		if (this.mSelected != null)
		{
			if (_createElements)
			{
				this.mElements = new List<GameObject>();
			}
			int num = 0;
			Transform[] componentsInChildren = this.mSelected.GetComponentsInChildren<Transform>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				Transform transform = componentsInChildren[i];
				// Option follows the child's name, A=0, B=1, C=2, while skus are taken in
				// hierarchy order, so the children must appear as A, B, C for a click to match its
				// sku.
				if (transform.name == "UpgradeA" || transform.name == "UpgradeB" || transform.name == "UpgradeC")
				{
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
					// Listeners are cleared first because translate calls this again and would
					// otherwise stack duplicate handlers.
					transform.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
					transform.gameObject.GetComponent<Button>().onClick.AddListener(delegate
					{
						this.__select(option);
					});
					// A third slot with only two skus keeps its listener but gets no element, so
					// clicking it is ignored by __select.
					if (num < this.mSkus.Count)
					{
						this.__configureElement(transform.gameObject, this.mSkus[num++]);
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
		// Parameter form is "skuA;skuB[;skuC],selectedSku"; anything but exactly two comma parts,
		// or under two skus, leaves the popup unconfigured.
		if (_params != string.Empty)
		{
			string[] array = _params.Split(new char[]
			{
				','
			});
			if (array.Length == 2)
			{
				this.mSelectedSku = array[1];
				string[] array2 = array[0].Split(new char[]
				{
					';'
				});
				if (array2.Length > 1)
				{
					this.mAmount = array2.Length;
					this.mSkus = new List<string>();
					string[] array3 = array2;
					for (int i = 0; i < array3.Length; i++)
					{
						string item = array3[i];
						this.mSkus.Add(item);
					}
					this.mSelected = null;
					Transform[] componentsInChildren = base.gameObject.GetComponentsInChildren<Transform>();
					for (int j = 0; j < componentsInChildren.Length; j++)
					{
						Transform transform = componentsInChildren[j];
						if (transform.name == "ButtonCancel")
						{
							// Removing before adding keeps a repeated configure from registering
							// the button handler twice.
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
							CanvasGroup component = transform.GetComponent<CanvasGroup>();
							// Only the group matching the sku count is shown and accepts input;
							// with four or more skus neither group is selected.
							component.alpha = ((this.mAmount != 2) ? 0f : 1f);
							component.interactable = (this.mAmount == 2);
							component.blocksRaycasts = (this.mAmount == 2);
							if (this.mAmount == 2)
							{
								this.mSelected = transform.gameObject;
							}
						}
						else if (transform.name == "Selection3")
						{
							CanvasGroup component2 = transform.GetComponent<CanvasGroup>();
							component2.alpha = ((this.mAmount != 3) ? 0f : 1f);
							component2.interactable = (this.mAmount == 3);
							component2.blocksRaycasts = (this.mAmount == 3);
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
					// Preselects the entry equal to the given sku; with no match nothing is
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
		this.__configureSelection(false);
	}
}
