/*
 * Keeps a fixed pool of 8 icon objects, created in the constructor. setUp lays them out in rows of
 * 4 under a parent. configure turns the active spell ingredients into one icon per group and
 * disables the unused icons. In boss mode it also re-centres the shown icons in a horizontal line.
 * destroy releases the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGameIcons 
{
	// Member vars.
	private GameObject[] mGOIcons;
	
	private bool mIsBoss;
	
	private readonly int MAX_ICONS = 8;
	private readonly int ICONS_PER_ROW = 4;
	
	// Constructor & destructor.
	public InGameIcons()
	{
		mGOIcons = new GameObject[MAX_ICONS];
		
		for(int i = 0; i < MAX_ICONS; ++i)
		{
			mGOIcons[i] = (GameObject) GameObject.Instantiate(Resources.Load("UI/Prefabs/InGame/Icons"));
		}
	}
	
	public void destroy()
	{
		if(mGOIcons != null)
		{
			for(int i = 0; i < mGOIcons.Length; ++i)
			{
				if(mGOIcons[i] != null)
				{
					GameObject.Destroy(mGOIcons[i]);
				}
			}
		}
	}
	
	public void setUp(Transform _transformParent, bool _isBoss)
	{
		mIsBoss = _isBoss;
		if(mGOIcons != null && mGOIcons.Length == MAX_ICONS)
		{
			for(int i = 0; i < MAX_ICONS; ++i)
			{
				// The column steps x by 60 from -75, and the row adds 50 to 30 plus the current y.
				// For example, i = 5 gives column 1 and row 1, so x = -15 and y = y0 + 80.
				mGOIcons[i].transform.localPosition = new Vector3(-75f + ((float)(i%ICONS_PER_ROW))*60f, 30f + mGOIcons[i].transform.localPosition.y + ((float) (i/ICONS_PER_ROW))*50f, 0);
				mGOIcons[i].transform.SetParent(_transformParent, false);
			}
		}
	}
	
	// Methods.
	public void configure(List<ISpellIngredient> _activeIngredients, CreatureLifeBar _lifeBar)
	{
		int i = 0;
		
		if(_activeIngredients != null)
		{
			// Works on a copy so that removing grouped entries leaves the caller's list untouched.
			List<ISpellIngredient> removables = new List<ISpellIngredient>();
			foreach(ISpellIngredient item in _activeIngredients)
			{
				removables.Add(item);
			}
			
			while(removables.Count > 0)
			{
				ISpellIngredient.eType type = removables[0].Type;
				float amount = 0f;
				int turns = 0;
				string name = removables[0].Name;
				ISpellIngredient.eUpdateType update = removables[0].UpdateType;
				
				// Groupable turn-based entries merge every entry of the same Type, including entry
				// 0: amounts add and the longest Turns wins. For example, two entries of one type
				// with turns 2 and 3 and amount 1 each give amount 2 and turns 3.
				if(removables[0].Groupable)
				{
					if(removables[0].UpdateType == ISpellIngredient.eUpdateType.E_TURNS || removables[0].UpdateType == ISpellIngredient.eUpdateType.E_TURNS_AND_AMOUNT)
					{
						for(int j = 0; j < removables.Count; j++)
						{
							if(removables[j].Type == type)
							{
								amount += removables[j].Amount;
								turns = Mathf.Max(turns, removables[j].Turns);
								removables.RemoveAt(j);
								j--;
							}
						}
					}
				}
				else
				{
					amount = removables[0].Amount;
					turns = removables[0].Turns;
					removables.RemoveAt(0);
				}
				
				// The icon is found by the first entry's name. E_TURNS_AND_AMOUNT needs both
				// amount and turns non-zero, and E_TURNS needs only turns. Other update types get
				// no icon, and a ninth group is dropped.
				switch(update)
				{
					case ISpellIngredient.eUpdateType.E_TURNS_AND_AMOUNT:
					{
						if(amount != 0f && turns != 0)
						{
							InGameIconsManager.TIconInfo icon_type = InGameIconsManager.Instance.getBySpell(name);
							if(icon_type != null && i < mGOIcons.Length)
							{
								mGOIcons[i].GetComponent<Icons>().Enabled = true;
								mGOIcons[i].GetComponent<Icons>().configure("UI/Prefabs/InGame/Icons Items/" + icon_type.Icon, turns);
								i++;
							}
						}
						break;
					}

					case ISpellIngredient.eUpdateType.E_TURNS:
					{
						if(turns != 0)
						{
							InGameIconsManager.TIconInfo icon_type = InGameIconsManager.Instance.getBySpell(name);
							if(icon_type != null && i < mGOIcons.Length)
							{
								mGOIcons[i].GetComponent<Icons>().Enabled = true;
								mGOIcons[i].GetComponent<Icons>().configure("UI/Prefabs/InGame/Icons Items/" + icon_type.Icon, turns);
								i++;
							}
						}
						break;
					}
				}
			}
		}
		
		if(mIsBoss)
		{
			int totalIcons = i;
			
			RectTransform anchorRT = _lifeBar.IconsAnchor.GetComponent<RectTransform>();
			
			// Centres n icons 60 apart, then shifts by 15. For n = 3, initPos = -60, so the
			// positions are -45, 15 and 75.
			float initPos = -60f*(((float) (totalIcons-1))/2f);
			
			for(int j = 0; j < totalIcons; ++j)
			{
				if(mGOIcons[j].GetComponent<RectTransform>() == null)
				{
					mGOIcons[j].AddComponent<RectTransform>();
				}
				
				mGOIcons[j].GetComponent<RectTransform>().anchoredPosition = new Vector2(initPos + j*60f + 15, 0);	
			}
			
			// Hides the shared parent's CanvasGroup when no icon is shown.
			mGOIcons[0].transform.parent.GetComponent<CanvasGroup>().alpha = totalIcons > 0 ? 1f : 0f;
		}
		
		// Icons from index i onward are disabled, so icons left over from an earlier configure
		// call disappear.
		for(int j = i; j < mGOIcons.Length; ++j)
		{
			mGOIcons[j].GetComponent<Icons>().Enabled = false;
		}
	}
}
