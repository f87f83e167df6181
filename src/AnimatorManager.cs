using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The model of a creature or avatar: an instance of its prefab (with a "Model" child) and the
/// visual effects driven on it each frame by its owner's update: colour tints, fading in and out,
/// shaking, and the avatar's customisable colours.
/// </summary>
public class AnimatorManager
{
	public enum eTint
	{
		E_HIT,
		E_HEAL,
		E_FREEZE,
		E_NEUTRAL
	}

	public enum ePartToShow
	{
		E_ALL,
		E_TOP_PRIORITY
	}

	private static readonly Color[] sTintColors = { new Color(1f, 0.35f, 0.35f), new Color(0.45f, 1f, 0.45f), new Color(0.55f, 0.8f, 1f), Color.white };
	private const float WOBBLY_TIME = 0.3f;

	private GameObject mPrefab;

	// Hit and heal flash and go back to the lasting tint (neutral or freeze).
	private eTint mTint = eTint.E_NEUTRAL;
	private eTint mLastingTint = eTint.E_NEUTRAL;
	private Color mColor = Color.white;
	private Color mTintFrom = Color.white;
	private float mTintTime = 0f;
	private float mTintDelay = 0f;
	private float mTintElapsed = -1f;

	private float mAlpha = 1f;
	private float mAlphaFrom = 1f;
	private float mAlphaTo = 1f;
	private float mAlphaTime = 0f;
	private float mAlphaDelay = 0f;
	private float mAlphaElapsed = -1f;

	private float mWobblyElapsed = -1f;
	private Vector3 mModelPosition;

	public AnimatorManager(GameObject _prefab)
	{
		mPrefab = (GameObject)Object.Instantiate(_prefab);
	}

	public GameObject Prefab
	{
		get { return mPrefab; }
	}

	/// <summary>
	/// Lights the selection on the model's materials that have a selection property.
	/// </summary>
	public bool Selected
	{
		set { __setFloat("_Selected", value ? 1f : 0f); }
	}

	public void setPositionAndScale(float _scale)
	{
		mPrefab.transform.localPosition = Vector3.zero;
		mPrefab.transform.localScale = new Vector3(_scale, _scale, _scale);
	}

	public void destroy()
	{
		if(mPrefab != null)
		{
			Object.Destroy(mPrefab);
			mPrefab = null;
		}
	}

	#region tint
	/// <summary>
	/// Blends the model's colour to _tint over _time after _delay seconds. Hit and heal then blend
	/// back to the lasting tint. Without _restart, asking again for the tint already shown or
	/// running changes nothing, so owners may ask every frame.
	/// </summary>
	public void tint(eTint _tint, float _time, float _delay = 0f, bool _restart = true)
	{
		if(!_restart && _tint == mTint)
		{
			return;
		}
		if(_tint == eTint.E_FREEZE || _tint == eTint.E_NEUTRAL)
		{
			mLastingTint = _tint;
		}
		mTint = _tint;
		mTintFrom = mColor;
		mTintTime = _time;
		mTintDelay = _delay;
		mTintElapsed = 0f;
	}

	private void __updateTint(float _dt)
	{
		if(mTintElapsed < 0f)
		{
			return;
		}
		mTintElapsed += _dt;
		float t = mTintElapsed - mTintDelay;
		if(t < 0f)
		{
			return;
		}
		Color target = sTintColors[(int)mTint];
		bool flash = mTint == eTint.E_HIT || mTint == eTint.E_HEAL;
		if(flash)
		{
			// Half of the time to the flash colour, half back to the lasting one.
			float half = mTintTime * 0.5f;
			Color lasting = sTintColors[(int)mLastingTint];
			mColor = (t < half) ? Color.Lerp(mTintFrom, target, half > 0f ? t / half : 1f) : Color.Lerp(target, lasting, half > 0f ? (t - half) / half : 1f);
		}
		else
		{
			mColor = Color.Lerp(mTintFrom, target, mTintTime > 0f ? t / mTintTime : 1f);
		}
		if(t >= mTintTime)
		{
			mColor = flash ? sTintColors[(int)mLastingTint] : target;
			mTint = mLastingTint;
			mTintElapsed = -1f;
		}
		__setColor("_Color", new Color(mColor.r, mColor.g, mColor.b, mAlpha));
	}
	#endregion

	#region show and hide
	/// <summary>
	/// Fades the model from alpha _from (the current alpha when negative) to _to over _time,
	/// starting after _delay seconds. At alpha 0 its renderers are off.
	/// </summary>
	public void showModel(float _time, int _from, float _to, float _delay)
	{
		mAlphaFrom = _from < 0 ? mAlpha : _from;
		mAlphaTo = _to;
		mAlphaTime = _time;
		mAlphaDelay = _delay;
		mAlphaElapsed = 0f;
		__setAlpha(mAlphaFrom);
	}

	private void __updateAlpha(float _dt)
	{
		if(mAlphaElapsed < 0f)
		{
			return;
		}
		mAlphaElapsed += _dt;
		float t = mAlphaElapsed - mAlphaDelay;
		if(t >= 0f)
		{
			__setAlpha(mAlphaTime > 0f ? Mathf.Lerp(mAlphaFrom, mAlphaTo, t / mAlphaTime) : mAlphaTo);
			if(t >= mAlphaTime)
			{
				mAlphaElapsed = -1f;
			}
		}
	}

	private void __setAlpha(float _alpha)
	{
		mAlpha = Mathf.Clamp01(_alpha);
		foreach(Renderer renderer in mPrefab.GetComponentsInChildren<Renderer>(true))
		{
			renderer.enabled = mAlpha > 0f;
		}
		__setColor("_Color", new Color(mColor.r, mColor.g, mColor.b, mAlpha));
	}

	/// <summary>
	/// The whole model, or only its top part (head and hair, for close-ups): body parts hide.
	/// </summary>
	public void showPart(ePartToShow _part, float _time)
	{
		Transform model = mPrefab.transform.Find("Model");
		foreach(Renderer renderer in mPrefab.GetComponentsInChildren<Renderer>(true))
		{
			bool body = false;
			for(Transform t = renderer.transform; t != null && t != model; t = t.parent)
			{
				body |= t.name.StartsWith("body_");
			}
			renderer.enabled = _part == ePartToShow.E_ALL || !body;
		}
	}

	public void changeToGhost()
	{
		ModelsUtils.changeToGhost(mPrefab, false);
	}

	/// <summary>
	/// A short shake of the model, for hits on a statue.
	/// </summary>
	public void wobbly()
	{
		Transform model = mPrefab.transform.Find("Model");
		if(model != null && mWobblyElapsed < 0f)
		{
			mModelPosition = model.localPosition;
			mWobblyElapsed = 0f;
		}
	}

	private void __updateWobbly(float _dt)
	{
		Transform model = mPrefab.transform.Find("Model");
		if(mWobblyElapsed < 0f || model == null)
		{
			return;
		}
		mWobblyElapsed += _dt;
		float strength = 0.05f * (1f - mWobblyElapsed / WOBBLY_TIME);
		model.localPosition = mModelPosition + new Vector3(Mathf.Sin(mWobblyElapsed * 60f) * strength, 0f, 0f);
		if(mWobblyElapsed >= WOBBLY_TIME)
		{
			model.localPosition = mModelPosition;
			mWobblyElapsed = -1f;
		}
	}
	#endregion

	public void update()
	{
		if(mPrefab == null)
		{
			return;
		}
		__updateTint(Time.deltaTime);
		__updateAlpha(Time.deltaTime);
		__updateWobbly(Time.deltaTime);
	}

	#region colours
	public void setEyesColor(Color _color) { __setColor("_EyesColor", _color); }
	public void setHairColor(Color _color) { __setColor("_HairColor", _color); }
	public void setSkinColor(Color _color) { __setColor("_SkinColor", _color); }
	public void setSecondaryColor(Color _color) { __setColor("_SecondaryColor", _color); }

	/// <summary>
	/// Sets the colour on every material of the model that has the property.
	/// </summary>
	private void __setColor(string _property, Color _color)
	{
		foreach(Material material in __getMaterials())
		{
			if(material.HasProperty(_property))
			{
				material.SetColor(_property, _color);
			}
		}
	}

	private void __setFloat(string _property, float _value)
	{
		foreach(Material material in __getMaterials())
		{
			if(material.HasProperty(_property))
			{
				material.SetFloat(_property, _value);
			}
		}
	}

	private List<Material> __getMaterials()
	{
		List<Material> materials = new List<Material>();
		if(mPrefab != null)
		{
			foreach(Renderer renderer in mPrefab.GetComponentsInChildren<Renderer>(true))
			{
				materials.AddRange(renderer.materials);
			}
		}
		return materials;
	}
	#endregion
}
