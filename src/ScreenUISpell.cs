/*
 * Drives one spell slot in the in-game UI. It shows the spell's icon, a pie of cooldown progress,
 * a turn counter, on/off overlays, a house logo and a passive marker, and reports taps on its
 * button. Awake caches the named child objects, and every later method hides or shows them through
 * their CanvasGroup alpha, skipping any child that was not found. A caller picks a kind with
 * setType, registers a tap handler with setTappedCallback, then calls one of the configSpell
 * variants, which set the pie angle, the artwork, the on state, the counter and the house feedback
 * in a fixed order. Update advances the sparks rotation effect and polls for presses on the button
 * child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenUISpell : IScrollBoxItem
{
	//! Variables
	private GameObject mGOSpell;
	private GameObject mGOPie;
	private GameObject mGOBackground;
	private GameObject mGOOffAvatar;
	private GameObject mGOOffCreature;
	private GameObject mGOOn;
	private GameObject mGOActive;
	private GameObject mGOSparks;
	private GameObject mGOTurns;
	private GameObject mGOButton;
	private GameObject mGOActiveFeedback;
	private GameObject mGOActiveFeedbackNoHouse;
	private GameObject mGOAnimatorFX;
	private GameObject mGOHouse;
	private GameObject mGOPassive;
	private GameObject mGOMuted;

	private Creature mCreature;
	private VisualFXManager mFXs;
	/// <summary>
	/// Invoked with this slot's GameObject and mCreature when the button child is pressed.
	/// </summary>
	private Action<GameObject, Creature> mCallback;

	public enum eType
	{
		E_CREATURE = 0,
		E_AVATAR,
		E_BOSS
	}
	private eType mType;

	private UIImageModifier mUIImageModifier;

	// ============================================================================
	public bool mIsEnabled = true;
	/// <summary>
	/// Written by __setSpellOn on every configure or mute, and by disableGO.
	/// </summary>
	public bool IsEnabled
	{
		get { return mIsEnabled; }
		set { mIsEnabled = value; }
	}

	/// <summary>
	/// Slot index passed to configSpell. Stays -1 until a configSpell variant runs.
	/// </summary>
	public int mIndex = -1;
	public int Index
	{
		get { return mIndex; }
	}
	
	
	//! Internal execute function
	private void __click()
	{
		// A slot that has no callback registered ignores presses.
		if(mCallback != null)
		{
			mCallback(gameObject, mCreature);
		}
	}

	private void Awake()
	{
		mFXs = new VisualFXManager();
		
		// GetComponentsInChildren includes this object itself. When several descendants share a
		// name, the last one visited is kept.
		Transform[] _children = gameObject.transform.GetComponentsInChildren<Transform>();
		foreach(Transform _t in _children)
		{
			if(_t.name == "Spell")
			{
				mGOSpell = _t.gameObject;
			}else if(_t.name == "Pie"){
				mGOPie = _t.gameObject;
			}else if(_t.name == "OffAvatar"){
				mGOOffAvatar = _t.gameObject;
			}else if(_t.name == "OffCreature"){
				mGOOffCreature = _t.gameObject;
			}else if(_t.name == "On"){
				mGOOn = _t.gameObject;
			}else if(_t.name == "Active"){
				mGOActive = _t.gameObject;
			}else if(_t.name == "Sparks"){
				mGOSparks = _t.gameObject;
			}else if(_t.name == "Turns"){
				mGOTurns = _t.gameObject;
			}else if(_t.name == "Background"){
				mGOBackground = _t.gameObject;
			}else if(_t.name == "Button"){
				mGOButton = _t.gameObject;
			}else if(_t.name == "ActiveFeedback"){
				mGOActiveFeedback = _t.gameObject;
			}else if(_t.name == "ActiveFeedbackNoHouse"){
				mGOActiveFeedbackNoHouse = _t.gameObject;
			}else if(_t.name == "HouseArt") {
				mGOHouse = _t.gameObject;
			}else if(_t.name == "AnimatorFX") {
				mGOAnimatorFX = _t.gameObject;
			}else if(_t.name == "PassiveFX") {
				mGOPassive = _t.gameObject;
			}else if(_t.name == "Muted") {
				mGOMuted = _t.gameObject;
			}
		}
	}

	
	public void setTappedCallback(Action<GameObject, Creature> _callback, Creature _creature)
	{
		mCallback = _callback;
		mCreature = _creature;
	}

	/// <summary>
	/// Only boss and creature slots hide the avatar "off" overlay and stop it taking input. Avatar
	/// slots leave it as it is.
	/// </summary>
	public void setType(eType _type)
	{
		mType = _type;
		CanvasGroup _cgAvatar = null;
		switch(mType)
		{
			case eType.E_BOSS:
			case eType.E_CREATURE:
				_cgAvatar = mGOOffAvatar.GetComponent<CanvasGroup>();
				break;
		}
		
		if(_cgAvatar != null)
		{
			_cgAvatar.alpha = 0f;
			_cgAvatar.blocksRaycasts = false;
			_cgAvatar.interactable = false;
		}		
	}

	
	private void __updateSpellAngle(float _angle)
	{
		if(mGOPie != null)
		{
			// PieChart.Angle is in degrees. Callers pass 0 for an empty pie and 360 for a full
			// one.
			mGOPie.GetComponent<PieChart>().Angle = _angle;
		}
	}

	private void __setSpellEnabled(bool _enabled)
	{
		// All three children must exist, or nothing changes.
		if(mGOSpell != null && mGOOn != null && mGOTurns != null)
		{
			mGOSpell.GetComponent<CanvasGroup>().alpha = _enabled ? 1f : 0f;
			mGOTurns.GetComponent<CanvasGroup>().alpha = _enabled ? 1f : 0f;
			mGOOn.GetComponent<CanvasGroup>().alpha = _enabled ? 1f : 0f;
			mGOOn.GetComponent<CanvasGroup>().interactable = _enabled;
			mGOOn.GetComponent<CanvasGroup>().blocksRaycasts = _enabled;
		}
	}

	/// <summary>
	/// Without _override, the icon and a background load from the shared Resources folders, and an
	/// empty background path falls back to "spell-bg-disabled". With _override, the icon is hidden
	/// and the background comes from the creature's own art: _picPath names the creature, and its
	/// lowercased form is the asset bundle name.
	/// </summary>
	private void __setSpell(string _picPath, string _backgroundPicPath, bool _override = false)
	{
		if(!_override)
		{
			mGOSpell.GetComponent<CanvasGroup>().alpha = 1;
			if(mGOSpell != null)
			{
				mGOSpell.GetComponent<RawImage>().texture = Resources.Load<Texture>("UI/Assets/InGame/In Game Spell/Icons/" + _picPath) as Texture;
			}		
			
			if(mGOBackground != null)
			{
				if (_backgroundPicPath != string.Empty)
					mGOBackground.GetComponent<RawImage>().texture = Resources.Load<Texture>("UI/Assets/InGame/In Game Spell/Backgrounds/" + _backgroundPicPath) as Texture;
				else
					mGOBackground.GetComponent<RawImage>().texture = Resources.Load<Texture>("UI/Assets/InGame/In Game Spell/Backgrounds/" + "spell-bg-disabled") as Texture;
			}
		}
		else
		{
			mGOSpell.GetComponent<CanvasGroup>().alpha = 0;
			string _path = "creatures/" + _picPath.ToLower();
			bool hasBundle = AssetBundles.AssetBundleManagerImpl.Instance.IsAssetBundle(_path);
			// If the bundle is known, the texture is read from the bundle. Otherwise it is read
			// from the Resources copy under Scene/Creatures.
			if (hasBundle)
			{
				mGOBackground.GetComponent<RawImage>().texture = AssetBundles.AssetBundleManagerImpl.Instance.LoadAsset(_path, "Assets/Downloadable/Models/" + _picPath + "/UI/Spells/" + _backgroundPicPath + ".png") as Texture;
			}
			else 
			{
				mGOBackground.GetComponent<RawImage>().texture = (Texture)Resources.Load("Scene/Creatures/" + _picPath + "/UI/Spells/" + _backgroundPicPath);
			}
		}		
	}
	
	/// <summary>
	/// Icon variant used for avatar-style area spells. AvatarManager fills the Spell image itself.
	/// </summary>
	private void __setSpell()
	{
		mGOSpell.GetComponent<CanvasGroup>().alpha = 1;
		if(mGOSpell != null)
		{
			AvatarManager.Instance.loadIcon(mGOSpell);
		}
	}

	private void __setSpellOn(bool _on)
	{
		// Stores _on as IsEnabled, so later mute calls see the last on state.
		this.IsEnabled = _on;
		GameObject _goToDisappear = null;
		// Boss slots get no "off" overlay here, so for them only the AnimatorFX animation is
		// switched.
		switch(mType)
		{
			case eType.E_AVATAR:
				_goToDisappear = mGOOffAvatar;
				break;
			case eType.E_CREATURE:
				_goToDisappear = mGOOffCreature;
				break;
		}
		
		if(_goToDisappear != null && mGOOn != null)
		{
			_goToDisappear.GetComponent<CanvasGroup>().alpha = _on ? 0 : 1;
			mGOOn.GetComponent<CanvasGroup>().alpha = _on ? 1 : 0;
			mGOOn.GetComponent<CanvasGroup>().interactable = _on;
			mGOOn.GetComponent<CanvasGroup>().blocksRaycasts = _on;
		}
		if(mGOAnimatorFX != null) 
		{
			Animation _anim = mGOAnimatorFX.GetComponent<Animation>();
			_anim.enabled = _on;
		}
	}
	
	public void mute(bool muted)
	{
		// After mute(true), IsEnabled is false, so a following mute(false) keeps the spell off
		// until a configSpell call switches it on again.
		__setSpellOn(!muted && IsEnabled);

		if (muted)
		{
			// A muted slot shows an empty pie and hides the creature "off" overlay, whatever its
			// cooldown.
			__updateSpellAngle(0);
			if(mGOOffCreature != null)
			{
				mGOOffCreature.GetComponent<CanvasGroup>().alpha = 0f;
			}
		}

		if (mGOMuted != null)
			mGOMuted.GetComponent<CanvasGroup>().alpha = muted ? 1 : 0;
	}

	/// <summary>
	/// Static, so it can reset any slot's GameObject by name without its cached fields. The object
	/// must carry a ScreenUISpell. _hideImage only controls whether the icon is hidden. The "off"
	/// overlays become visible and the "On" layer stops taking input.
	/// </summary>
	public static void disableGO(GameObject _go, bool _hideImage)
	{
		if(_go != null)
		{
			_go.GetComponent<ScreenUISpell>().IsEnabled = false;
			Transform[] _children = _go.transform.GetComponentsInChildren<Transform>();
			foreach(Transform _t in _children)
			{
				if(_t.name == "Spell")
				{
					if(_hideImage)
					{
						_t.gameObject.GetComponent<CanvasGroup>().alpha = 0;
					}
				}else if(_t.name == "On"){
					_t.gameObject.GetComponent<CanvasGroup>().alpha = 0;
					_t.gameObject.GetComponent<CanvasGroup>().interactable = false;
					_t.gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
				}else if(_t.name == "Turns"){
					_t.gameObject.GetComponent<CanvasGroup>().alpha = 0;
				}else if(_t.name == "OffAvatar"){
					_t.gameObject.GetComponent<CanvasGroup>().alpha = 1;
				}else if(_t.name == "OffCreature") {
					_t.gameObject.GetComponent<CanvasGroup>().alpha = 1;
				}else if(_t.name == "Active"){
					_t.gameObject.GetComponent<CanvasGroup>().alpha = 0;
				}
			}
		}
	}
	
	private void __setTurns(int _turns)
	{
		if(mGOTurns != null)
		{
			// Zero or negative turns hide the counter instead of printing them.
			if(_turns > 0)
			{
				mGOTurns.GetComponent<CanvasGroup>().alpha = 1;
				mGOTurns.GetComponent<Text>().text = _turns.ToString();
			}else
			{
				mGOTurns.GetComponent<CanvasGroup>().alpha = 0;
			}
		}
	}
	
	private void __showTurns(bool _show)
	{
		if(mGOTurns != null)
		{
			mGOTurns.GetComponent<CanvasGroup>().alpha = _show ? 1f : 0f;
		}
	}

	public void select(bool _selected)
	{
		if(mGOActive != null)
		{
			mGOActive.GetComponent<CanvasGroup>().alpha = _selected ? 1 : 0;
		}
		if(mGOSparks != null)
		{
			mGOSparks.GetComponent<CanvasGroup>().alpha = _selected ? 1 : 0;
		}
		// Selection also restarts or stops the sparks rotation.
		__setUpSpellGlow(_selected);
	}
	
	//! creature spell
	public void configSpell(int _remainingTurns, int _maxTurns, string _imagePath, string _backgroundImagePath, bool _override, int _idx, bool _passive = false)
	{
		if(_maxTurns != 0)
		{
			// The pie fills as turns run out. With 2 of 8 turns left, 360 - 2*360/8 = 270. At 0
			// turns it reaches 360, and the spell counts as on. If _maxTurns is 0, the pie is
			// full, which avoids a division by zero.
			__updateSpellAngle(360f - (_remainingTurns * 360f / _maxTurns));
		}else
		{
			__updateSpellAngle(360f);
		}

		__setSpellEnabled(true);
		__setSpell(_imagePath, _backgroundImagePath, _override);
		// The spell turns on and shows its house feedback only when no turns remain.
		__setSpellOn((_remainingTurns == 0));
		__setTurns(_remainingTurns);
		__setHouse((_remainingTurns == 0));
		__setSpellPassive(_passive);
		mIndex = _idx;
	}

	//! avatar spell
	public void configSpell(bool _enabled, string _imagePath, int _idx)
	{
		if(_enabled)
		{
			// Avatar spells have no progress: the pie is full when enabled and empty otherwise,
			// and __setTurns(0) hides the counter.
			__updateSpellAngle(360f);
		}else
		{
			__updateSpellAngle(0f);
		}

		__setSpellEnabled(true);
		__setSpell(_imagePath, string.Empty, false);
		__setSpellOn(_enabled);
		__setTurns(0);

		__setHouse(_enabled);
		mIndex = _idx;
	}

	public void configSpell(float _remainingArea, string _imagePath, int _idx, bool _asAvatar)
	{
		// _remainingArea is a fraction of the pie. For example, 0.25 gives 90 degrees. The spell
		// switches on only when it equals exactly 1.
		__updateSpellAngle(360f * _remainingArea);
       
		__setSpellEnabled(true);
		__setSpellOn((_remainingArea == 1f));
		__showTurns(false);
		if(_asAvatar)
		{
			__setSpell();
		}else
		{
			__setSpell(_imagePath, string.Empty, false);
		}
		__setHouse((_remainingArea == 1f));
		mIndex = _idx;
	}

    //! boss spell
    public void configSpellBoss(int _remainingTurns, int _maxTurns, string _imagePath, string _backgroundImagePath, bool _override, int _idx, bool _passive, bool _isDead)
    {
        if (_maxTurns != 0)
        {
            __updateSpellAngle(360f - (_remainingTurns * 360f / _maxTurns));
        }
        else
        {
            __updateSpellAngle(360f);
        }

        // Boss art loads first. The fixed alpha lists then decide visibility, so the Spell icon
        // ends up hidden even when it was just loaded.
        __setSpell(_imagePath, _backgroundImagePath, _override);

		List<GameObject> _listGoAlphaZero = new List<GameObject>();
		List<GameObject> _listGoAlphaOne = new List<GameObject>();
		_listGoAlphaZero.Add(mGOSpell);
		_listGoAlphaOne.Add(mGOPie);
		_listGoAlphaOne.Add(mGOBackground);
		_listGoAlphaZero.Add(mGOOffAvatar);
		_listGoAlphaZero.Add(mGOOffCreature);
		_listGoAlphaOne.Add(mGOOn);
		_listGoAlphaZero.Add(mGOActive);
		_listGoAlphaZero.Add(mGOSparks);
		_listGoAlphaZero.Add(mGOTurns);
		_listGoAlphaZero.Add(mGOActiveFeedback);
		_listGoAlphaZero.Add(mGOActiveFeedbackNoHouse);
		_listGoAlphaZero.Add(mGOAnimatorFX);
		_listGoAlphaZero.Add(mGOHouse);
		
		foreach(GameObject _go in _listGoAlphaZero)
		{
			if(_go != null)
			{
				_go.GetComponent<CanvasGroup>().alpha = 0;
			}
		}

		foreach(GameObject _go in _listGoAlphaOne)
		{
			if(_go != null)
			{
				_go.GetComponent<CanvasGroup>().alpha = 1;
			}
		}
		
		__setSpellPassive(_passive);

        mIndex = _idx;

		// The image modifier is looked up, and the visible objects are registered with it, only on
		// the first boss configure. Later calls reuse that registration.
		if(mUIImageModifier == null)
		{
			mUIImageModifier = gameObject.GetComponent<UIImageModifier>();
			foreach(GameObject _go in _listGoAlphaOne)
			{
				if(_go != null)
				{
					mUIImageModifier.AddToImageResources(_go);
				}
			}

		}

		// A dead boss puts the registered images into the disabled state.
		mUIImageModifier.SetState(_isDead ? UIImageModifier.EImageState.E_IMAGE_DISABLED : UIImageModifier.EImageState.E_IMAGE_NORMAL, false, true);
	}

	private void __setUpSpellGlow(bool _enabled)
	{
		// Any running effect is dropped first, so repeated select calls don't stack rotations.
		mFXs.clear();
		if(_enabled)
		{
			if(mGOSparks != null)
			{
				// Spins the sparks linearly around Z, from 0 to -360 degrees.
				mFXs.addRotation(mGOSparks, 1f, 0f, IEaseFunction.eType.E_LINEAL, true, true, Vector3.zero, new Vector3(0f, 0f, -360f), false, ICrono.eType.E_FIXED);
			}
		}
	}

	private void __setHouse(bool _on)
	{
		// With no house sku set, the logo sprite is left as it is and, below, its group is hidden.
		String _sku = AvatarManager.Instance.HouseSku;
		if(mGOHouse != null && !string.IsNullOrEmpty(_sku))
		{
			MagicHouseManager.TMagicHouse _house = MagicHouseManager.Instance.getMagicHouse(_sku);
			mGOHouse.gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Avatar and Magic Houses/Magic Houses Art/" + "house-logo-" + _house.Name);
		}
		
		if(mGOActiveFeedback != null)
		{
			// Active feedback shows only on avatar slots that are on. Creature and boss slots keep
			// it hidden.
			mGOActiveFeedback.GetComponent<CanvasGroup>().alpha = ((mType == eType.E_AVATAR) && _on) ? 1f : 0f;
			if(mGOHouse.GetComponent<CanvasGroup>() != null)
			{
				mGOHouse.GetComponent<CanvasGroup>().alpha = (!string.IsNullOrEmpty(_sku)) ? 1f : 0f;
			}
		}
		if(mGOActiveFeedbackNoHouse != null)
		{
			mGOActiveFeedbackNoHouse.GetComponent<CanvasGroup>().alpha = ((mType == eType.E_AVATAR) && _on) ? 1f : 0f;
		}
	}

	private void __setSpellPassive(bool _passive)
	{
		if(mGOPassive != null && mGOPassive.GetComponent<CanvasGroup>() != null)
		{
			mGOPassive.GetComponent<CanvasGroup>().alpha = _passive ? 1f : 0f;
			// Passive slots also run the marker's rotate effect. It is triggered whether the
			// marker is shown or hidden.
			mGOPassive.GetComponent<UIFXRotateTo>().execute("");
		}
	}

	void Update ()
	{
		if(mFXs != null)
		{
			mFXs.update();
		}

		// A press counts as a tap only when the touched UI object is this slot's Button child.
		if(UIUtils.hasPressed())
		{
			GameObject _touchedGo = UIUtils.getTouchedUIGO();
			if(_touchedGo == mGOButton)
			{
				__click();
			}
		}
	}
	
	//! Override methods
	public override void clone(GameObject _go){}
	public override void translate(){}
}
