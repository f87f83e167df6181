using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Texts of the game by TID, in the current language. A language is a text file named after its
/// ISO code ("en"): taken from InitLoop.mLocalizationFiles when the Init scene gives one with that
/// name, else from Resources "Languages/&lt;iso&gt;". One "TID=text" per line; blank lines and
/// lines starting with '#' are skipped; "\n" in a text is a line break. Arguments replace {0},
/// {1}, ... in order. A TID missing from the file is returned as it is.
/// </summary>
public class TranslationsManager
{
	//------------------------------------------------------------------------//
	// TYPES																  //
	//------------------------------------------------------------------------//
	/// <summary>
	/// Same order as eISO: (eISO)language gives the code of the file.
	/// </summary>
	public enum eLanguage
	{
		E_ENGLISH,
		E_SPANISH,
		E_COUNT
	}

	public enum eISO
	{
		en,
		es
	}

	//------------------------------------------------------------------------//
	// MEMBERS																  //
	//------------------------------------------------------------------------//
	private static TranslationsManager sInstance = null;

	private eLanguage mLanguage = eLanguage.E_ENGLISH;
	private Dictionary<string, string> mTexts = null;
	private Dictionary<eLanguage, Dictionary<string, string>> mOtherLanguages = new Dictionary<eLanguage, Dictionary<string, string>>();

	//------------------------------------------------------------------------//
	// GETTERS																  //
	//------------------------------------------------------------------------//
	public static TranslationsManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new TranslationsManager();
			}
			return sInstance;
		}
	}

	public eLanguage Language
	{
		get { return mLanguage; }
	}

	/// <summary>
	/// Number of the current language (its position in eISO); the chat picks its room with it.
	/// </summary>
	public int ISO
	{
		get { return (int)mLanguage; }
	}

	//------------------------------------------------------------------------//
	// METHODS																  //
	//------------------------------------------------------------------------//
	private TranslationsManager()
	{
	}

	private static Dictionary<string, string> __load(eLanguage _language)
	{
		string iso = ((eISO)_language).ToString();
		TextAsset file = null;

		InitLoop loop = InitLoop.getThis();
		if (loop != null && loop.mLocalizationFiles != null)
		{
			foreach (TextAsset t in loop.mLocalizationFiles)
			{
				if (t != null && t.name == iso)
				{
					file = t;
				}
			}
		}

		if (file == null)
		{
			file = Resources.Load<TextAsset>("Languages/" + iso);
		}

		Dictionary<string, string> texts = new Dictionary<string, string>();
		if (file == null)
		{
			Debug.TaggedLogError(DebugTags.TRANSLATIONS_TAG, "Language file <color=#ffffff>" + iso + "</color> not found");
			return texts;
		}

		string[] lines = file.text.Split('\n');
		foreach (string line in lines)
		{
			string l = line.TrimEnd('\r');
			int idx = l.IndexOf('=');
			if (idx > 0 && !l.StartsWith("#"))
			{
				texts[l.Substring(0, idx).Trim()] = l.Substring(idx + 1).Replace("\\n", "\n");
			}
		}

		Debug.TaggedLog(DebugTags.TRANSLATIONS_TAG, "Language <color=#ffffff>" + iso + "</color> loaded: " + texts.Count + " texts");
		return texts;
	}

	private static string __get(Dictionary<string, string> _texts, string _tid, string[] _args)
	{
		if (_tid == null)
			return string.Empty;

		string text;
		if (!_texts.TryGetValue(_tid, out text))
		{
			text = _tid;
		}

		if (_args != null)
		{
			for (int i = 0; i < _args.Length; ++i)
			{
				text = text.Replace("{" + i + "}", _args[i]);
			}
		}
		return text;
	}

	/// <summary>
	/// The text of _tid in the current language, with {0}, {1}, ... replaced by _args.
	/// </summary>
	public string get(string _tid, params string[] _args)
	{
		if (mTexts == null)
		{
			mTexts = __load(mLanguage);
		}
		return __get(mTexts, _tid, _args);
	}

	/// <summary>
	/// Changes the language and translates every open view again. An unknown code gives English.
	/// </summary>
	public void setLanguageFromISOString(string _iso)
	{
		setLanguageFromISOStringNoUI(_iso);
		UIManager.Instance.translate();
	}

	/// <summary>
	/// Changes the language without touching the views (used before any view is open).
	/// </summary>
	public void setLanguageFromISOStringNoUI(string _iso)
	{
		eLanguage language = eLanguage.E_ENGLISH;
		for (int i = 0; i < (int)eLanguage.E_COUNT; ++i)
		{
			if (((eISO)i).ToString() == _iso)
			{
				language = (eLanguage)i;
			}
		}

		if (language != mLanguage || mTexts == null)
		{
			mLanguage = language;
			mTexts = __load(mLanguage);
		}
	}

	/// <summary>
	/// Reads the current language file again (after new content was downloaded).
	/// </summary>
	public void reloadCurrentLanguage()
	{
		mTexts = __load(mLanguage);
		mOtherLanguages.Clear();
		UIManager.Instance.translate();
	}

	/// <summary>
	/// Writes into the Text of _go its TID (the Translator's, else the text it holds) in _language,
	/// whatever the current language is; the language list shows each name in its own language.
	/// </summary>
	public static void TranslateGOText(GameObject _go, eLanguage _language)
	{
		if (_go == null || _go.GetComponent<Text>() == null)
			return;

		string tid = _go.GetComponent<Translator>() != null ? _go.GetComponent<Translator>().TID : _go.GetComponent<Text>().text;

		Dictionary<string, string> texts;
		if (_language == Instance.mLanguage)
		{
			_go.GetComponent<Text>().text = Instance.get(tid);
			return;
		}
		if (!Instance.mOtherLanguages.TryGetValue(_language, out texts))
		{
			texts = __load(_language);
			Instance.mOtherLanguages.Add(_language, texts);
		}
		_go.GetComponent<Text>().text = __get(texts, tid, null);
	}
}
