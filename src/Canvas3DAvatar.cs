/*
 * Shows the player's avatar in a tactile 3D canvas that rotates only on X. configureScene builds
 * the model from the avatar's genre, head, hair, level and house, then applies its colors. near
 * and initPos move the camera between a head close-up and its original spot through the shared
 * VisualFXManager, which the base __update advances every frame. While near, the base class
 * neither cycles actions on tap nor plays hello.
 */
using UnityEngine;
using System.Collections.Generic;

public class Canvas3DAvatar : Canvas3DAnimator {

	protected bool mNear = false;
	/// <summary>
	/// Camera local offset for the head close-up.
	/// </summary>
	private readonly Vector3 CAMERA_HEAD_POS = new Vector3 (0.0f, 1.44f, -2.42f);
	protected override ICanvas3D.eToLoad Type {
		get {
			return ICanvas3D.eToLoad.E_AVATAR;
		}
	}
	protected override bool HasTactile {
		get {
			return true;
		}
	}
	protected override bool AllowXRotation {
		get {
			return true;
		}
	}
	protected override bool AllowYRotation {
		get {
			return false;
		}
	}
	protected override float AutoRotateX {
		get {
			return 30.0f;
		}
	}
	protected override float InitialYAngle {
		get {
			return 180.0f;
		}
	}
	protected override bool HasHelloAnimation {
		get {
			return true;
		}
	}
	protected override bool HasDizzyAnimation {
		get {
			return true;
		}
	}
	protected override bool IsNear {
		get {
			return mNear;
		}
	}



	public void setEyesColor(Color _eyesColor) {
		if (mAnimator != null) {
			mAnimator.setEyesColor (_eyesColor);
		}
	}
	public void setSkinColor(Color _skinColor) {
		if (mAnimator != null) {
			mAnimator.setSkinColor (_skinColor);
		}
	}
	public void setHairColor(Color _hairColor) {
		if (mAnimator != null) {
			mAnimator.setHairColor (_hairColor);
		}
	}
	public void setSecondaryColor(Color _skinColor) {
		if (mAnimator != null) {
			mAnimator.setSecondaryColor(_skinColor);
		}
	}
	public void front() {
		if (mGORenderTexture != null && mGORenderTexture.GetComponent<TactileController> () != null) {
			mGORenderTexture.GetComponent<TactileController> ().front ();
		}
	}
	public void back45() {
		if (mGORenderTexture != null && mGORenderTexture.GetComponent<TactileController> () != null) {
			mGORenderTexture.GetComponent<TactileController> ().back45 ();
		}
	}
	public void near(float _time) {
		// Keeps the camera's original x plus the head x offset, but takes y and z directly from
		// the head position. With an original x of 0.5, the target is (0.5, 1.44, -2.42).
		Vector3 pos = new Vector3 ( mCameraOriginalPos.x + CAMERA_HEAD_POS.x, CAMERA_HEAD_POS.y, CAMERA_HEAD_POS.z);
		center(pos, _time);
		// IsNear reports this flag, which blocks tap cycling and hello animations in the base
		// class.
		mNear = true;
	}
	public void initPos(float _time) {
		center(mCameraOriginalPos, _time);
		mNear = false;
	}
	public void center(Vector3 _localPosition, float _time) {
		// Created on first use and kept, so later moves reuse the same manager.
		if (mFXs == null) {
			mFXs = new VisualFXManager ();
		}
		// Linear move of the camera from its current local position to the target over _time.
		mFXs.addMovement (mGOCam.gameObject, _time, 0.0f, IEaseFunction.eType.E_LINEAL, 
			false, false, mGOCam.transform.localPosition, _localPosition,
			true, ICrono.eType.E_FIXED);
	}
	public void showPart(AnimatorManager.ePartToShow _part, float _time) {
		if (mAnimator != null) {
			mAnimator.showPart (_part, _time);
		}
	}
	public void configureScene(AvatarManager.eGenre _genre, string _headType, string _hairType, Color _skin, Color _hairColor, Color _eyesColor, Color __secondaryColor, int _offset) {
		// Only two actions can be cycled. Because mCurrentAction is not reset here, it plays only
		// when it is still 0 or 1.
		mActions = new List<string> ();
		mActions.Add ("ACTION_IDLE");
		mActions.Add ("ACTION_FUNNY_IDLE");
		string houseName = string.Empty;
		// Without a house record, the avatar's complements load under AvatarManager.NO_HOUSE_NAME.
		MagicHouseManager.TMagicHouse house = MagicHouseManager.Instance.getMagicHouse(AvatarManager.Instance.HouseSku);
		if (house != null) {
			houseName = house.Name;
		} else {
			houseName = AvatarManager.NO_HOUSE_NAME;
		}
		// Any previous model is destroyed before a new one is created.
		if (mAnimator != null) {
			mAnimator.destroy ();
			mAnimator = null;
		}
		mAnimator = CharacterHelper.CreateAnimatorManager("Scene/Avatar/Avatar", false, true, string.Empty);
		// Only the female and male values load complements. Any other genre leaves the base avatar
		// model bare.
		switch (_genre) {
		case AvatarManager.eGenre.E_FEMALE:
			CharacterHelper.LoadAvatarComplements(mAnimator.Prefab, houseName, "girl", AvatarManager.Instance.Level, _headType, _hairType, true);
			break;
		case AvatarManager.eGenre.E_MALE:
			CharacterHelper.LoadAvatarComplements(mAnimator.Prefab, houseName, "boy", AvatarManager.Instance.Level, _headType, _hairType, true);
			break;
		}
		mAnimator.setPositionAndScale (1.0f);
		// Removes every CharacterHeightModifier from the model.
		CharacterHeightModifier[] cmhs = mAnimator.Prefab.GetComponentsInChildren<CharacterHeightModifier>();
		foreach (CharacterHeightModifier cmh in cmhs) {
			GameObject.Destroy (cmh);
		}
		//change all layers
		UIUtils.setLayer(mAnimator.Prefab, mLayer, null, -1, false);
		// Plays before the ground and scene setup. It needs mAnimator, which is already assigned.
		__playCurrentAnimation ();
		__configCreatureCanvas3DExtractFX ();
		__createGround ();
		__configureScene(_offset);
		// When the camera prefab is loaded, its child named Light is passed to PostCreateAnimator.
		if (mGOPrefab != null) {
			CharacterHelper.PostCreateAnimator(mAnimator.Prefab, true, mGOPrefab.transform.Find ("Light"));
		} else {
			CharacterHelper.PostCreateAnimator(mAnimator.Prefab, true, null);
		}
		// Skin
		setSkinColor(_skin);
		// Hair
		setHairColor(_hairColor);
		// Eyes
		setEyesColor(_eyesColor);
		// Secondary
		setSecondaryColor(__secondaryColor);
	}

	protected override GameObject __loadResources() {
		return Resources.Load ("Scene/Canvas Objects/Avatar/Avatar") as GameObject;
	}
}
