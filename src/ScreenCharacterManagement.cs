/*
 * Runs the team-management screen: a horizontal scrolling list of the player's creatures, with the
 * selected creature shown in a CreatureHolder and in left and right panels. configure finds named
 * children, creates the holder, wires the buttons, builds the list through __all and can preselect
 * a sku passed in _params. Taps on list cards go through onTappedElement and __onTappedElement
 * into __addCreature, which resets the previous card and loads the new creature everywhere. Each
 * frame, update advances the favourite animation and marks a queued card active once the list
 * holds it. Until something has been selected, update also picks the first card.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
public class ScreenCharacterManagement : IScreen{
    private GameObject mGOCreatureHolder;
    private GameObject mGOSwitch = null;
    private GameObject mGOLeftPanel = null;
    private GameObject mGORightPanel = null;
    private GameObject mGOFavIcon = null;
    private GameObject mGOButtonRunes = null;
    private UIScrollList mScrollList = null;
    private VisualFXManager mVisualFavsFXs = null;
    /// <summary>
    /// Sku whose list card still has to be marked active. update applies it only once the list
    /// contains that element, then empties it. It is set after rebuilds and refills so the holder's
    /// creature stays highlighted.
    /// </summary>
    private string mItemToDisable = string.Empty;
    /// <summary>
    /// Once true, update stops auto-selecting the first list card. configure with a sku,
    /// OnSimulatedTapElement and update itself set it.
    /// </summary>
    private bool mFirstAdded = false;

    /// <summary>
    /// Checked in __addToFavs: when true and no favourites remain, the whole list is rebuilt
    /// through __all, which also resets this to false.
    /// </summary>
    private bool mFavsEnabled = false;
    /// <summary>
    /// Card whose glow is on. onTappedElement turns that glow off before it highlights a new card.
    /// </summary>
    private GameObject mGOLastPicked = null;

#region INavBarInterface
    public override string NavBar{ get{ return("ScreenNavigationBar");} }
    public override INavBar.eItem[] RightNavBarComponents{
        get{
            return(new INavBar.eItem[]{
                INavBar.eItem.E_CURRENCY_HARD,
                INavBar.eItem.E_CURRENCY_SOFT,
            });
        }
    }
    public override INavBar.eItem[] LeftNavBarComponents{
        get{
            return(new INavBar.eItem[]{
                        INavBar.eItem.E_BACK_BUTTON,
            });
        }
    }
    public override System.Action BackCallback{
        get{
            return(__closeCharacterManagement);
        }
    }
    /// <summary>
    /// A missing scroll list counts as loaded. The holder, however, must exist, carry a
    /// CreatureHolder and report itself loaded, so the screen reports false until configure has
    /// created it.
    /// </summary>
    public override bool IsFullyLoaded
    {
        get
        {
            return ((mScrollList != null ? mScrollList.Loaded : true) && (mGOCreatureHolder != null 
                                                                          && mGOCreatureHolder.GetComponent<CreatureHolder>() != null 
                                                                          && mGOCreatureHolder.GetComponent<CreatureHolder>().IsFullyLoaded));
        }
    }
    public override ManagerBack.eBackSecondaryAction BackSecondaryAction{
        get{
            return(ManagerBack.eBackSecondaryAction.E_NONE);
        }
    }
    #endregion

    #region USER_INPUT
    /// <summary>
    /// close runs only in the completion callback, after the game has switched to the city-building
    /// state.
    /// </summary>
    private void __closeCharacterManagement() {
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, __closeCharacterManagementDone);
    }

	private void __closeCharacterManagementDone() {
		this.close ();
	}

    /// <summary>
    /// Registered as the holder's rune-click callback. It acts only while the holder shows a
    /// creature, and it hands that creature's sku to the runes state.
    /// </summary>
    private void __openRunes() {
        if (mGOCreatureHolder != null 
            && mGOCreatureHolder.GetComponent<CreatureHolder>() != null 
            && mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature) {
            ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT_RUNES, __closeCharacterManagementDone, mGOCreatureHolder.GetComponent<CreatureHolder>().Sku);    
        }
    }

    /// <summary>
    /// Passed to the left panel as its favourites callback. When _favs is true it replays the
    /// favourite-icon animation. It then either rebuilds the list or refills it and queues the
    /// holder's sku again, so update reactivates that card.
    /// </summary>
    private void __addToFavs(bool _favs) {
        if (mScrollList != null) {
            if (_favs) {
                if (mGOFavIcon != null) {
                    if (mVisualFavsFXs == null) {
                        mVisualFavsFXs = new VisualFXManager();
                    }
                    // Clearing effects that are still running lets repeated taps restart the
                    // animation instead of stacking tweens on the same icon.
                    if (mVisualFavsFXs.Updating) {
                        mVisualFavsFXs.clear();
                    }
                    // Start values are set by hand before the tweens are added: fully visible and
                    // 14 times normal size.
                    mGOFavIcon.GetComponent<CanvasGroup>().alpha = 0;
                    mGOFavIcon.transform.localScale = Vector3.one * 14;
                    // Scales the icon from 14 times down to normal and fades alpha from 1 to 0.
                    // Both tweens use linear easing and the same 0.5 and 0 timing arguments.
                    mVisualFavsFXs.addScale(mGOFavIcon, 0.5f, 0f, IEaseFunction.eType.E_LINEAL, false, false, Vector3.one * 14, Vector3.one, ICrono.eType.E_FIXED);
                    mVisualFavsFXs.addAlpha(mGOFavIcon, 0.5f, 0f, IEaseFunction.eType.E_LINEAL, false, false, 1, 0, ICrono.eType.E_FIXED);
                }
                
            }
            if (mFavsEnabled && CreatureManager.Instance.CountFavs == 0) {
                __all();
            }else{
                mScrollList.refillCurrent();
                if (mGOCreatureHolder != null 
                    && mGOCreatureHolder.GetComponent<CreatureHolder>() != null 
                    && mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature) {
                    mItemToDisable = mGOCreatureHolder.GetComponent<CreatureHolder>().Sku;
                }    
            }
            
        }
        
    }
    /// <summary>
    /// No completion callback is passed here, unlike the other transitions, so close is not called
    /// from this path.
    /// </summary>
    private void __collection(){
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_COLLECTION, null);
    }
    /// <summary>
    /// Same pattern as __openRunes: it does nothing without a displayed creature and otherwise
    /// passes that creature's sku to the compare state.
    /// </summary>
    private void __compare(){
        if (mGOCreatureHolder != null 
            && mGOCreatureHolder.GetComponent<CreatureHolder>() != null 
            && mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature) {
            ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT_COMPARE, __closeCharacterManagementDone, mGOCreatureHolder.GetComponent<CreatureHolder>().Sku);    
        }
    }

    /// <summary>
    /// Wired to ButtonGodAltar in configure. Its completion callback also closes this screen.
    /// </summary>
    private void __godAltar() {
        if (mGOCreatureHolder != null 
            && mGOCreatureHolder.GetComponent<CreatureHolder>() != null 
            && mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature) {
            ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_GOD_ALTAR, __godAltarDone, mGOCreatureHolder.GetComponent<CreatureHolder>().Sku);    
        }
    }

    private void __godAltarDone() {
        this.close ();
    }

    private void __upRuneTapped(string _runeSku) {
        
    }
    /// <summary>
    /// Callbacks belong to a single UIScrollList instance, so this must run after every list is
    /// created.
    /// </summary>
    private void __configCallbacks(){
        mScrollList.setCallbackPickElements(onPickedElement);
        mScrollList.setCallbackTapElement(onTappedElement);
    }
    
    /// <summary>
    /// Cleans the old list before replacing it. It then builds a horizontal list inside the child
    /// named "Box", filtered to obtained creatures, wires its callbacks and queues the holder's
    /// current sku for reactivation.
    /// </summary>
    private void __all() {
        mFavsEnabled = false;
        if (mScrollList != null) {
           mScrollList.clean(); 
        }
        mScrollList = new UIScrollList(
            ScrollBox.eScrollType.E_HORIZONTAL, 
            this.gameObject,
            false, // PICK
            true, // SOUND
            false, // ORDER BU TYPE
            string.Empty, 
            "Box", // BOX CONTAINER NAME 
            new UIScrollListFilterClass[]{
                UIScrollListFilterClass.idObtainedAll(true, false, CreatureStats.eMode.E_CLASS_LEVEL, true, false, false, true, true)
            });
        (mScrollList.Box).gameObject.AddComponent<UIInteractableElement>();
        __configCallbacks();
        if (mGOCreatureHolder != null 
            && mGOCreatureHolder.GetComponent<CreatureHolder>() != null 
            && mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature) {
            mItemToDisable = mGOCreatureHolder.GetComponent<CreatureHolder>().Sku;    
        }
        
    }
    #endregion

#region USER_INPUT_FROM_SCROLL_LIST
    /// <summary>
    /// Pick callback from the list. It enables the holder's drop area, marks the picked card active
    /// and makes the source card glow but ignore input.
    /// </summary>
    private void onPickedElement(GameObject _picked, GameObject _src){
        __setHoldersEnabled(true);
        mGOLastPicked = _picked;
        _picked.GetComponent<ListCreatureCircularCard>().State = EScrollListElementState.E_ACTIVE;
        _src.GetComponent<ListCreatureCircularCard>().GlowEnabled = true;
        _src.GetComponent<ListCreatureCircularCard>().Interactable = false;
    }
    /// <summary>
    /// Needs a holder. If a creature is already shown, its card returns to normal and the holder is
    /// cleared before the tapped sku is loaded.
    /// </summary>
    private void __onTappedElement(string _sku){
        if (mGOCreatureHolder != null 
            && mGOCreatureHolder.GetComponent<CreatureHolder>() != null) {
            if (mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature) {
                __cancelCreature(mGOCreatureHolder.GetComponent<CreatureHolder>().Sku, false);
                mGOCreatureHolder.GetComponent<CreatureHolder>().unSetUp(false);
            }
            __addCreature(_sku);
        }
    }
    /// <summary>
    /// Order matters: __onTappedElement first resets the previous sku's card to normal, and only
    /// then is the tapped card set active and glowing, so the new card keeps its state.
    /// </summary>
    private void onTappedElement(GameObject _picked){
        if (mGOCreatureHolder != null 
            && mGOCreatureHolder.GetComponent<CreatureHolder>() != null) {
            if (mGOLastPicked != null) {
                mGOLastPicked.GetComponent<ListCreatureCircularCard>().GlowEnabled = false;
            }
            __onTappedElement(_picked.GetComponent<ListCreatureCircularCard>().Sku);
            _picked.GetComponent<ListCreatureCircularCard>().State = EScrollListElementState.E_ACTIVE;
            _picked.GetComponent<ListCreatureCircularCard>().GlowEnabled = true;
            mGOLastPicked = _picked;
        }
    }
    /// <summary>
    /// Selects a sku without a real tap. Setting mFirstAdded keeps update from replacing it with
    /// the first card. Card glow and mGOLastPicked are left as they are.
    /// </summary>
    public void OnSimulatedTapElement(string sku)
    {
        __onTappedElement(sku);
        mFirstAdded = true;
    }

    /// <summary>
    /// Scans the list in order and returns the first card whose CreatureManager data has this sku.
    /// Cards without data are skipped. It returns null when there is no list or no match.
    /// </summary>
    public GameObject getFirstCreatureOnListBySku(string _sku){
        if (mScrollList != null) {
            for (int a = 0; a < mScrollList.Count; a++) {
                GameObject _box = mScrollList.getAt(a);
                if (_box.GetComponent<ListCreatureCircularCard>() != null) {
                    CreatureData _data = CreatureManager.Instance.get(_box.GetComponent<ListCreatureCircularCard>().Sku);
                    if (_data != null) {
                        if (_data.Sku == _sku) {
                            return _box;
                        }        
                    }
                    
                }
            }    
        }
        return null;
    }

    private void __setHoldersEnabled(bool _enabled){
        if (mGOCreatureHolder != null 
            && mGOCreatureHolder.GetComponent<CreatureHolder>() != null) {
            mGOCreatureHolder.GetComponent<CreatureHolder>().setAreaEnabled(_enabled);
        }
    }
    /// <summary>
    /// Expects configure to have created mGOCreatureHolder. It swaps out any shown creature, sets
    /// up the holder with _sku and passes the same sku to both panels. The runes button becomes
    /// interactable only if the holder then reports a creature.
    /// </summary>
    public void __addCreature(string _sku){
        if (mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature) {
            __cancelCreature(mGOCreatureHolder.GetComponent<CreatureHolder>().Sku, false);
            mGOCreatureHolder.GetComponent<CreatureHolder>().unSetUp(false);
        }
        mGOCreatureHolder.GetComponent<CreatureHolder>().setUp(CreatureHolder.eMode.E_CHARACTER_MANAGEMENT_SCREEN, false, _sku, null, __upRuneTapped, true, CreatureStats.eMode.E_CLASS_ELEMENT_LEVEL, "CharacterManagement");
        mGOCreatureHolder.GetComponent<CreatureHolder>().PlusButtonsVisible = true;
        if (mGOLeftPanel != null 
            && mGOLeftPanel.GetComponent<ScreenCharacterManagementLeftPanel>() != null) {
            mGOLeftPanel.GetComponent<ScreenCharacterManagementLeftPanel>().setCreatureSku(_sku);
        }
        if (mGORightPanel != null 
            && mGORightPanel.GetComponent<ScreenCharacterManagementRightPanel>() != null) {
            mGORightPanel.GetComponent<ScreenCharacterManagementRightPanel>().setCreatureSku(_sku);
        }
        if (mGOButtonRunes != null) {
            if (mGOCreatureHolder != null 
                && mGOCreatureHolder.GetComponent<CreatureHolder>() != null 
                && mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature) {
                mGOButtonRunes.GetComponent<Button>().interactable = true;
            }else{
                mGOButtonRunes.GetComponent<Button>().interactable = false;
            }
        }
        // Dropping the queued sku keeps update from reactivating a card chosen earlier. configure
        // queues _params again right after calling this.
        mItemToDisable = string.Empty;
    }
    /// <summary>
    /// Returns the creature's card to the normal state.
    /// </summary>
    private void __cancelCreature(string _sku, bool _holdingMouse){
        if (mScrollList != null) {
            mScrollList.setElementState(_sku,EScrollListElementState.E_NORMAL);
        }
    }
#endregion

#region ISCREEN_INTERFACE
    /// <summary>
    /// An empty _params leaves selection to update, which picks the first card. Any other value is
    /// treated as a sku to show at once.
    /// </summary>
    public override void configure(string _params = ""){
        PersistenceManager.Instance.NewCreatures = false;
        __setTitleTID ("TID_TEAM_MANAGEMENT");
        // The array includes this object itself and its active children.
        Transform[] vTransforms = this.gameObject.GetComponentsInChildren<Transform>();
        for(int i=0;i<vTransforms.Length;i++){
            // Any child whose name starts with "CreatureHolder" gets its own holder instance. The
            // field keeps the last one created.
            if(vTransforms[i].name.IndexOf("CreatureHolder")==0){
                mGOCreatureHolder = (GameObject)GameObject.Instantiate(__getPrefab ("UI/Prefabs/Screens & Popups/CreatureHolder", true));
                mGOCreatureHolder.transform.SetParent(vTransforms[i].transform,false);
                mGOCreatureHolder.GetComponent<CreatureHolder>().CanTouchRunes = false;
                mGOCreatureHolder.GetComponent<CreatureHolder>().setCallbackClickOnRunes(__openRunes);
            }else if(vTransforms[i].name == "LeftPanel"){
                mGOLeftPanel = vTransforms[i].gameObject;
                mGOLeftPanel.GetComponent<ScreenCharacterManagementLeftPanel>().configure(__addToFavs);
            }else if(vTransforms[i].name == "RightPanel"){
                mGORightPanel = vTransforms[i].gameObject;
                mGORightPanel.GetComponent<ScreenCharacterManagementRightPanel>().configure();
            }else if(vTransforms[i].name == "FavIcon"){
                mGOFavIcon = vTransforms[i].gameObject;
            }
            else if(vTransforms[i].name == "ButtonGodAltar"){
                mGOButtonRunes = vTransforms[i].gameObject;
                // Removing before adding keeps the listener registered once if configure runs
                // again on the same buttons.
                vTransforms[i].GetComponent<Button>().onClick.RemoveListener(__godAltar);
                vTransforms[i].GetComponent<Button>().onClick.AddListener(__godAltar);
            }
            else if(vTransforms[i].name == "ButtonCompare"){
                vTransforms[i].GetComponent<Button>().onClick.RemoveListener(__compare);
                vTransforms[i].GetComponent<Button>().onClick.AddListener(__compare);
            }
            else if(vTransforms[i].name == "ButtonCollection"){
                vTransforms[i].gameObject.GetComponent<Button>().onClick.RemoveListener(__collection);
                vTransforms[i].gameObject.GetComponent<Button>().onClick.AddListener(__collection);
            }
        }
        // Reflects the holder's state before any creature is added. __addCreature sets this button
        // again afterwards.
        if (mGOButtonRunes != null) {
            if (mGOCreatureHolder != null 
                && mGOCreatureHolder.GetComponent<CreatureHolder>() != null 
                && mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature) {
                mGOButtonRunes.GetComponent<Button>().interactable = true;
            }else{
                mGOButtonRunes.GetComponent<Button>().interactable = false;
            }
        }
        __all();
        if (_params != string.Empty) {
            mFirstAdded = true;
            __addCreature(_params);
            // Queued after __addCreature has cleared it, so update marks this sku's card active
            // once the new list contains it.
            mItemToDisable = _params; // Disable in the list
        }
    }

    public override void update(){
        if (mVisualFavsFXs != null) {
            mVisualFavsFXs.update();
        }
        // Waits until the list actually holds the element. A sku queued before the list has filled
        // stays pending across frames.
        if (mScrollList != null 
            && mItemToDisable != string.Empty
            && mItemToDisable != null 
            && mScrollList.existsElement(mItemToDisable)) {
            mScrollList.setElementState(mItemToDisable,EScrollListElementState.E_ACTIVE);
            mItemToDisable = string.Empty;
        }
        // Auto-selection: loads the first card's creature, marks it active and glowing and records
        // it as last picked, all on one frame.
        if (!mFirstAdded) {
            if (mScrollList != null 
                && mScrollList.First != null) {
                string _sku = mScrollList.First.GetComponent<ListCreatureCircularCard>().Sku;
                __addCreature(_sku);
                mScrollList.setElementState(_sku, EScrollListElementState.E_ACTIVE);
                mScrollList.First.GetComponent<ListCreatureCircularCard>().GlowEnabled = true;
                mGOLastPicked = mScrollList.First;
                mFirstAdded = true;
            }
        }
    }

    /// <summary>
    /// Does nothing while mGOSwitch is null or has no CreaturesSwitch.
    /// </summary>
    public override void translate(){
        if(mGOSwitch!=null && mGOSwitch.GetComponent<CreaturesSwitch>()!=null){
            mGOSwitch.GetComponent<CreaturesSwitch>().translate();
        }
    }

#endregion
}
