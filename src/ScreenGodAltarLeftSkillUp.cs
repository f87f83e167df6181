/*
 * Shows what a creature needs in order to skill up. configure caches the named child objects.
 * setCreatureSku then fills the book slot and the element slot with "owned versus required" counts
 * and tooltips, or hides the data group when the creature cannot skill up. configure must run
 * first, because mGOData is used without a null check.
 */
using UnityEngine;

public class ScreenGodAltarLeftSkillUp : MonoBehaviour
{
	private GameObject mGOSkillUpObjectBook				= null;
	private GameObject mGOSkillUObjectElement			= null;
	private GameObject mGOData							= null;
	private GameObject mGOTooltipAnchor					= null;
	
	public void						configure()
	{		
		// GetComponentsInChildren without true skips inactive children, so a named child that
		// starts inactive stays null. If two children share a name, the last one in hierarchy
		// order wins.
		Transform[] childs 					= this.gameObject.GetComponentsInChildren<Transform>();
		for(int c = 0; c < childs.Length; c++)
		{
			if(childs[c].name == "SkillUpObjectBook")
			{
				mGOSkillUpObjectBook = childs[c].gameObject;
			}
			else if(childs[c].name == "SkillUpObjectElement")
			{
				mGOSkillUObjectElement = childs[c].gameObject;
			}
            else if (childs[c].name == "Data")
            {
                mGOData = childs[c].gameObject;
            }
			else if(childs[c].name == "TooltipAnchor")
			{
				mGOTooltipAnchor = childs[c].gameObject;
			}
 	    }
	}
	
	public void						translate()
	{

	}
	
	public void						setCreatureSku(string _creatureSku)
	{
		// An unknown sku returns no data, and the panel is left exactly as it was.
		CreatureData _data			= CreatureManager.Instance.getCloned(_creatureSku);
		if(_data!=null)
        {
            if (_data.CanSkillUp)
            {
                mGOData.GetComponent<CanvasGroup>().alpha = 1f;
                if (mGOSkillUpObjectBook != null) //BOOK
                {
                    // The arguments are the owned amount, the required amount and an icon. The
                    // book slot passes a null icon.
                    ScreenGodAltar.configSlot(mGOSkillUpObjectBook, EvolveItemsManager.Instance.ObtainedBook, PlayerProfile.Instance.BooksForSkillUp, null);
                    TooltipManager.Instance.add(mGOSkillUpObjectBook, mGOTooltipAnchor, TooltipManager.eAnchorType.E_CENTER, TooltipManager.eTooltipType.E_SHORT_DESC, new Vector3(0, 0, 0), new string[]{TranslationsManager.Instance.get("TID_BOOK_SINGULAR",string.Empty,string.Empty,string.Empty)});
                }
                if (mGOSkillUObjectElement != null) //ELEMENTS
                {
                    // The owned count is one less than numCreaturesByElement reports, so 4
                    // creatures of the element show as 3. The icon path is built from the element,
                    // giving "UI/Assets/Icons/icon-" plus its name.
                    ScreenGodAltar.configSlot(mGOSkillUObjectElement, CreatureManager.Instance.numCreaturesByElement(_data.Element) - 1, PlayerProfile.Instance.CreaturesForSkillUp, Resources.Load<Texture2D>("UI/Assets/Icons/icon-" + _data.Element));
                    TooltipManager.Instance.add(mGOSkillUObjectElement, mGOTooltipAnchor, TooltipManager.eAnchorType.E_CENTER, TooltipManager.eTooltipType.E_SHORT_DESC, new Vector3(0, 0, 0), new string[] { CreatureData.getElementNameCreature(_data.Element) });
                }
                
            }
            else
            {
                // This hides the group by alpha only, so the slots and tooltips set by an earlier
                // call stay configured underneath.
                mGOData.GetComponent<CanvasGroup>().alpha = 0f;
            }
		}
	}
}
