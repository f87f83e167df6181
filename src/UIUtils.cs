using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// UI helpers: pointer, widgets, UI FX triggers, layers, number and colour formats, resolution.
/// </summary>
public static class UIUtils
{
	//------------------------------------------------------------------------//
	// TYPES																  //
	//------------------------------------------------------------------------//
	/// <summary>
	/// E_NONE: the plain number. E_NORMAL_LETTER_MULTIPLIER: K/M/B from 10K up (1234 stays
	/// "1234", 12345 gives "12.3K"). E_NORMAL_LETTER_MULTIPLIER_NO_DECIMALS_UNDER_1K: the same,
	/// with no decimals under 1000. E_1K_LETTER_MULTIPLIER: K/M/B from 1K up ("1.2K").
	/// </summary>
	public enum eNumberFormatType
	{
		E_NONE,
		E_NORMAL_LETTER_MULTIPLIER,
		E_NORMAL_LETTER_MULTIPLIER_NO_DECIMALS_UNDER_1K,
		E_1K_LETTER_MULTIPLIER
	}

	//------------------------------------------------------------------------//
	// MEMBERS																  //
	//------------------------------------------------------------------------//
	public static readonly Color BUTTON_BACKGROUND_DISABLED	= new Color(0.5f, 0.5f, 0.5f, 1.0f);
	public static readonly Color BUTTON_ICON_DISABLED		= new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public static readonly Color BUTTON_TEXT_DISABLED		= new Color(0.6f, 0.6f, 0.6f, 1.0f);

	/// <summary>
	/// Screen size before ChangeResolutionToInchExpected, kept by RetrieveNativeResolution.
	/// </summary>
	public static int s_iRealScreenWidth	= 0;
	public static int s_iRealScreenHeight	= 0;

	private static bool sTouchesEnabledForCanvas3D = true;

	//------------------------------------------------------------------------//
	// POINTER																  //
	//------------------------------------------------------------------------//
	public static bool hasPressed()
	{
		return Input.GetMouseButtonDown(0);
	}

	public static bool hasReleased()
	{
		return Input.GetMouseButtonUp(0);
	}

	/// <summary>
	/// Topmost UI object hit at _position, or null.
	/// </summary>
	private static GameObject __getUIGOAt(Vector3 _position)
	{
		if (EventSystem.current == null)
			return null;

		PointerEventData lData = new PointerEventData(EventSystem.current);
		lData.position = _position;
		List<RaycastResult> lResults = new List<RaycastResult>();
		EventSystem.current.RaycastAll(lData, lResults);
		return lResults.Count > 0 ? lResults[0].gameObject : null;
	}

	/// <summary>
	/// The UI object under the first touch, or under the mouse when nothing touches the screen.
	/// </summary>
	public static GameObject getTouchedUIGO()
	{
		if (Input.touchCount > 0)
			return __getUIGOAt(Input.GetTouch(0).position);
		return __getUIGOAt(Input.mousePosition);
	}

	/// <summary>
	/// The UI object where the pointer was released.
	/// </summary>
	public static GameObject getUntouchedUIGO()
	{
		for (int i = 0; i < Input.touchCount; ++i)
		{
			if (Input.GetTouch(i).phase == TouchPhase.Ended)
				return __getUIGOAt(Input.GetTouch(i).position);
		}
		return __getUIGOAt(Input.mousePosition);
	}

	public static GameObject getUnderMouseUIGO()
	{
		return __getUIGOAt(Input.mousePosition);
	}

	/// <summary>
	/// True when _child is _parent or lies anywhere below it.
	/// </summary>
	public static bool is1stChildOf2nd(GameObject _child, GameObject _parent)
	{
		return _child != null && _parent != null && _child.transform.IsChildOf(_parent.transform);
	}

	/// <summary>
	/// Whether taps may reach the 3D canvases (city buildings); the tutorial turns it off and on.
	/// </summary>
	public static bool getTouchesEnabledForCanvas3D()
	{
		return sTouchesEnabledForCanvas3D;
	}

	public static void setTouchesEnabledForCanvas3D(bool _enabled)
	{
		sTouchesEnabledForCanvas3D = _enabled;
	}

	//------------------------------------------------------------------------//
	// WIDGETS																  //
	//------------------------------------------------------------------------//
	/// <summary>
	/// Shows a tab button as selected (_enabled) or not: its Image takes the sprite _path +
	/// "-active-up" or _path + "-inactive-up". An empty _path leaves the sprite alone. The button
	/// stays clickable either way.
	/// </summary>
	public static void enableButton(GameObject _button, bool _enabled, string _path = "UI/Assets/Buttons/tab")
	{
		if (_button != null && _button.GetComponent<Image>() != null && _path != string.Empty)
		{
			_button.GetComponent<Image>().sprite = Resources.Load<Sprite>(_path + (_enabled ? "-active-up" : "-inactive-up"));
		}
	}

	/// <summary>
	/// Replaces the click listeners of the Button on _go.
	/// </summary>
	public static void setButtonCallback(GameObject _go, UnityAction _callback)
	{
		if (_go != null && _go.GetComponent<Button>() != null)
		{
			_go.GetComponent<Button>().onClick.RemoveAllListeners();
			_go.GetComponent<Button>().onClick.AddListener(_callback);
		}
	}

	public static void setToggleCallback(GameObject _go, UnityAction<bool> _callback)
	{
		if (_go != null && _go.GetComponent<Toggle>() != null)
		{
			_go.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
			_go.GetComponent<Toggle>().onValueChanged.AddListener(_callback);
		}
	}

	public static void setToggleValue(GameObject _go, bool _value)
	{
		if (_go != null && _go.GetComponent<Toggle>() != null)
		{
			_go.GetComponent<Toggle>().isOn = _value;
		}
	}

	/// <summary>
	/// _callback gets the text on every change.
	/// </summary>
	public static void setInputFieldCallback(GameObject _go, UnityAction<string> _callback)
	{
		if (_go != null && _go.GetComponent<InputField>() != null)
		{
			_go.GetComponent<InputField>().onValueChanged.RemoveAllListeners();
			_go.GetComponent<InputField>().onValueChanged.AddListener(_callback);
		}
	}

	/// <summary>
	/// Puts the texture at _resourcePath in the RawImage of _go, keeping its aspect ratio.
	/// </summary>
	public static void loadRawImageKeepingHeightAR(GameObject _go, string _resourcePath)
	{
		loadRawImageKeepingHeightAR(_go, Resources.Load<Texture>(_resourcePath));
	}

	/// <summary>
	/// Puts _texture in the RawImage of _go and sets its width so the texture keeps its aspect
	/// ratio at the current height.
	/// </summary>
	public static void loadRawImageKeepingHeightAR(GameObject _go, Texture _texture)
	{
		if (_go == null || _go.GetComponent<RawImage>() == null)
			return;

		_go.GetComponent<RawImage>().texture = _texture;

		RectTransform lRT = _go.GetComponent<RectTransform>();
		if (_texture != null && lRT != null && _texture.height > 0)
		{
			Vector2 lSize = lRT.sizeDelta;
			lSize.x = lSize.y * _texture.width / _texture.height;
			lRT.sizeDelta = lSize;
		}
	}

	/// <summary>
	/// Alpha of the CanvasGroup of _go; 1 without one.
	/// </summary>
	public static float getAlpha(GameObject _go)
	{
		if (_go != null && _go.GetComponent<CanvasGroup>() != null)
			return _go.GetComponent<CanvasGroup>().alpha;
		return 1.0f;
	}

	/// <summary>
	/// Sets the alpha of the CanvasGroup of _go, adding one when missing.
	/// </summary>
	public static void setAlpha(ref GameObject _go, float _alpha)
	{
		if (_go != null)
		{
			CanvasGroup lCG = _go.GetComponent<CanvasGroup>();
			if (lCG == null)
				lCG = _go.AddComponent<CanvasGroup>();
			lCG.alpha = _alpha;
		}
	}

	//------------------------------------------------------------------------//
	// UI FX																  //
	//------------------------------------------------------------------------//
	/// <summary>
	/// Fires _trigger on the UI FX triggers below _root, or on every one in the scene when _root is
	/// null (UIBase.trigger does it for one view).
	/// </summary>
	public static void uiTrigger(string _trigger, GameObject _root = null)
	{
		IUIFXTrigger[] triggers = _root != null ? _root.GetComponentsInChildren<IUIFXTrigger>() : Object.FindObjectsOfType<IUIFXTrigger>();
		foreach (IUIFXTrigger t in triggers)
		{
			t.execute(_trigger);
		}
	}

	public static void stopUITrigger(string _trigger)
	{
		IUIFXTrigger[] triggers = Object.FindObjectsOfType<IUIFXTrigger>();
		foreach (IUIFXTrigger t in triggers)
		{
			t.stop(_trigger);
		}
	}

	//------------------------------------------------------------------------//
	// LAYERS																  //
	//------------------------------------------------------------------------//
	/// <summary>
	/// Moves _go and its children to the layer named _layer (or to _layerId when it is not -1).
	/// With _cache, only _go and the cached transforms are moved, which spares a search each
	/// frame. _includeInactive also moves inactive children.
	/// </summary>
	public static void setLayer(GameObject _go, string _layer, Transform[] _cache = null, int _layerId = -1, bool _includeInactive = true)
	{
		int lLayer = _layerId >= 0 ? _layerId : LayerMask.NameToLayer(_layer);
		if (_go == null || lLayer < 0)
			return;

		_go.layer = lLayer;
		Transform[] lTransforms = _cache != null ? _cache : _go.GetComponentsInChildren<Transform>(_includeInactive);
		foreach (Transform t in lTransforms)
		{
			if (t != null)
				t.gameObject.layer = lLayer;
		}
	}

	/// <summary>
	/// Models and particles drawn by a Canvas3D camera use the "&lt;shader&gt; Canvas3D" variant
	/// of their shaders where one exists.
	/// </summary>
	public static void SetShadersForCanvas3D(GameObject _go)
	{
		if (_go == null)
			return;

		Renderer[] lRenderers = _go.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer r in lRenderers)
		{
			foreach (Material m in r.materials)
			{
				if (m != null && m.shader != null && !m.shader.name.EndsWith(" Canvas3D"))
				{
					Shader lShader = Shader.Find(m.shader.name + " Canvas3D");
					if (lShader != null)
						m.shader = lShader;
				}
			}
		}
	}

	//------------------------------------------------------------------------//
	// TEXT AND NUMBERS														  //
	//------------------------------------------------------------------------//
	public static string formatNumber(float _value)
	{
		return formatNumber(_value, eNumberFormatType.E_NONE, true);
	}

	/// <summary>
	/// With _useDecimals, two decimals ("12.50"; removeUnnecessaryCommas trims them), else none.
	/// Letters take one decimal when it is not zero ("12.3K", "12K").
	/// </summary>
	public static string formatNumber(float _value, eNumberFormatType _format, bool _useDecimals)
	{
		float lFrom = 0f;
		switch (_format)
		{
			case eNumberFormatType.E_NORMAL_LETTER_MULTIPLIER:
			case eNumberFormatType.E_NORMAL_LETTER_MULTIPLIER_NO_DECIMALS_UNDER_1K:
				lFrom = 10000f;
				break;
			case eNumberFormatType.E_1K_LETTER_MULTIPLIER:
				lFrom = 1000f;
				break;
		}

		float lAbs = Mathf.Abs(_value);
		if (lFrom > 0f && lAbs >= lFrom)
		{
			string lLetter = "K";
			float lDivided = _value / 1000f;
			if (lAbs >= lFrom * 1000000f)
			{
				lLetter = "B";
				lDivided = _value / 1000000000f;
			}
			else if (lAbs >= lFrom * 1000f)
			{
				lLetter = "M";
				lDivided = _value / 1000000f;
			}
			// Truncated, so 9999 never shows as 10K.
			lDivided = (float)System.Math.Truncate(lDivided * 10f) / 10f;
			return (_useDecimals ? lDivided.ToString("0.#", CultureInfo.InvariantCulture) : ((int)lDivided).ToString(CultureInfo.InvariantCulture)) + lLetter;
		}

		if (_useDecimals && !(_format == eNumberFormatType.E_NORMAL_LETTER_MULTIPLIER_NO_DECIMALS_UNDER_1K && lAbs < 1000f))
		{
			return _value.ToString("0.00", CultureInfo.InvariantCulture);
		}
		return Mathf.RoundToInt(_value).ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Drops the zeros closing the decimals of every number in _text, and the separator when
	/// nothing is left: "+12.50%" gives "+12.5%", "3.00" gives "3".
	/// </summary>
	public static string removeUnnecessaryCommas(string _text)
	{
		if (_text == null)
			return _text;
		return Regex.Replace(_text, @"(\d+)([.,])(\d*?)0+(?!\d)", m => m.Groups[3].Value == string.Empty ? m.Groups[1].Value : m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value);
	}

	/// <summary>
	/// Translates every Translator below _go.
	/// </summary>
	public static void autoTranslate(GameObject _go)
	{
		if (_go == null)
			return;

		Translator[] lTranslators = _go.GetComponentsInChildren<Translator>();
		foreach (Translator t in lTranslators)
		{
			t.translate();
		}
	}

	//------------------------------------------------------------------------//
	// COLOUR																  //
	//------------------------------------------------------------------------//
	/// <summary>
	/// "rrggbb" or "rrggbbaa", with or without a leading '#'. A malformed string gives white.
	/// </summary>
	public static Color hexStrtoColor(string _hex)
	{
		if (_hex == null)
			return Color.white;

		string lHex = _hex.Trim().TrimStart('#');
		int lRGBA;
		if ((lHex.Length != 6 && lHex.Length != 8) || !int.TryParse(lHex.Length == 6 ? lHex : lHex.Substring(0, 6), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out lRGBA))
			return Color.white;

		float lA = 1.0f;
		int lAlpha;
		if (lHex.Length == 8 && int.TryParse(lHex.Substring(6, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out lAlpha))
			lA = lAlpha / 255.0f;

		return new Color(((lRGBA >> 16) & 0xff) / 255.0f, ((lRGBA >> 8) & 0xff) / 255.0f, (lRGBA & 0xff) / 255.0f, lA);
	}

	/// <summary>
	/// "rrggbb" (lower case, no '#'), plus "aa" when the colour is not opaque; hexStrtoColor reads
	/// it back.
	/// </summary>
	public static string colortoHexStr(Color _color)
	{
		string lHex = __byte(_color.r) + __byte(_color.g) + __byte(_color.b);
		if (_color.a < 1.0f)
			lHex += __byte(_color.a);
		return lHex;
	}

	private static string __byte(float _value)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(_value) * 255.0f).ToString("x2");
	}

	//------------------------------------------------------------------------//
	// RESOLUTION															  //
	//------------------------------------------------------------------------//
	public static void RetrieveNativeResolution()
	{
		s_iRealScreenWidth = Screen.width;
		s_iRealScreenHeight = Screen.height;
	}

	/// <summary>
	/// Screens taller than the UI reference height (1080) are rendered at that height, keeping
	/// their aspect ratio; the UI is laid out for it and the pixels spared go to frame rate.
	/// </summary>
	public static void ChangeResolutionToInchExpected()
	{
		int lWidth = s_iRealScreenWidth > 0 ? s_iRealScreenWidth : Screen.width;
		int lHeight = s_iRealScreenHeight > 0 ? s_iRealScreenHeight : Screen.height;
		int lExpected = (int)UIManager.REFERENCE_RESOLUTION.y;
		if (lHeight > lExpected)
		{
			Screen.SetResolution(lWidth * lExpected / lHeight, lExpected, true);
		}
	}
}
