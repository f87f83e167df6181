using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Elements (ELEMENTS content) with their damage counters against each other. Keys of an element:
/// counter_&lt;element&gt; (damage multiplier against it, 1 when absent), related (the element
/// whose models and actions it reuses), spellBackground, lifeBarColor (hex).
/// </summary>
public class CreatureConfigurations : IContentManager
{
	public class SingleElement
	{
		private static float sHighestCounter = 1f;
		private static float sLowestCounter = 1f;

		private string mSku;
		private string mRelatedElement;
		private string mSpellBackground;
		private Color mLifeBarColor;
		private Dictionary<string, float> mCounters = new Dictionary<string, float>();

		public SingleElement(DefinitionNode _def, List<string> _elements)
		{
			mSku = _def.sku;
			mRelatedElement = _def.GetAsString("related", mSku);
			mSpellBackground = _def.GetAsString("spellBackground", "spell-bg-" + mSku);
			mLifeBarColor = UIUtils.hexStrtoColor(_def.GetAsString("lifeBarColor", "ffffff"));
			foreach(string element in _elements)
			{
				if(_def.Has("counter_" + element))
				{
					mCounters[element] = _def.GetAsFloat("counter_" + element, 1f);
				}
			}
		}

		/// <summary>
		/// The strongest and weakest counters among all elements, used by elemental attack and
		/// elemental defense.
		/// </summary>
		public static float HighestCounter { get { return sHighestCounter; } }
		public static float LowestCounter { get { return sLowestCounter; } }

		public static void resetCounters()
		{
			sHighestCounter = sLowestCounter = 1f;
		}

		public void updateCounters()
		{
			foreach(float counter in mCounters.Values)
			{
				sHighestCounter = Mathf.Max(sHighestCounter, counter);
				sLowestCounter = Mathf.Min(sLowestCounter, counter);
			}
		}

		public string Sku { get { return mSku; } }
		public string RelatedElement { get { return mRelatedElement; } }
		public string SpellBackground { get { return mSpellBackground; } }
		public Color LifeBarColor { get { return mLifeBarColor; } }

		public float getCounter(string _element)
		{
			float counter = 1f;
			if(_element != null && mCounters.TryGetValue(_element, out counter))
			{
				return counter;
			}
			return 1f;
		}
	}

	private static CreatureConfigurations sInstance = null;

	private List<string> mElementNames = new List<string>();
	private Dictionary<string, SingleElement> mElements = new Dictionary<string, SingleElement>();

	private CreatureConfigurations()
	{
		reloadContent();
	}

	public static CreatureConfigurations Instance
	{
		get
		{
			if(sInstance == null)
			{
				sInstance = new CreatureConfigurations();
				SingletonManager.Instance.addSingleton(sInstance);
			}
			return sInstance;
		}
	}

	public override void reloadContent()
	{
		mElementNames = new List<string>();
		mElements = new Dictionary<string, SingleElement>();
		SingleElement.resetCounters();
		Dictionary<string, DefinitionNode> defs = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_ELEMENTS);
		if(defs != null)
		{
			mElementNames.AddRange(defs.Keys);
			foreach(KeyValuePair<string, DefinitionNode> pair in defs)
			{
				mElements[pair.Key] = new SingleElement(pair.Value, mElementNames);
				mElements[pair.Key].updateCounters();
			}
		}
	}

	public int CountElements
	{
		get { return mElementNames.Count; }
	}

	public string getElementNameAt(int _idx)
	{
		return (_idx >= 0 && _idx < mElementNames.Count) ? mElementNames[_idx] : string.Empty;
	}

	/// <summary>
	/// Null for an unknown element.
	/// </summary>
	public SingleElement getElement(string _sku)
	{
		SingleElement element = null;
		if(_sku != null)
		{
			mElements.TryGetValue(_sku, out element);
		}
		return element;
	}

	/// <summary>
	/// The element whose models and actions _element reuses; itself when it has none or is unknown.
	/// </summary>
	public static string GetRelatedElement(string _element)
	{
		SingleElement element = Instance.getElement(_element);
		return element != null ? element.RelatedElement : _element;
	}
}
