using System.Collections.Generic;

/// <summary>
/// The animated scene objects defined in OBJECTS, by sku.
/// </summary>
public class AnimatedObjectCollection : IContentManager {
	private static AnimatedObjectCollection sInstance;

	private Dictionary<string, AnimatedObjectData> mObjects;

	private AnimatedObjectCollection() {
		reloadContent();
	}

	public static AnimatedObjectCollection Instance {
		get {
			if (sInstance == null) {
				sInstance = new AnimatedObjectCollection();
				SingletonManager.Instance.addSingleton(sInstance);
			}
			return sInstance;
		}
	}

	/// <summary>
	/// Definitions without an "animation" path are skipped.
	/// </summary>
	public override void reloadContent() {
		mObjects = new Dictionary<string, AnimatedObjectData>();
		Dictionary<string, DefinitionNode> defs = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_OBJECTS);
		if (defs != null) {
			foreach (KeyValuePair<string, DefinitionNode> pair in defs) {
				if (pair.Value.Has("animation")) {
					mObjects.Add(pair.Key, new AnimatedObjectData(pair.Value));
				}
			}
		}
	}

	public bool exists(string _sku) {
		return mObjects.ContainsKey(_sku);
	}

	/// <summary>
	/// A copy, so the caller may keep it across reloads; null for an unknown sku.
	/// </summary>
	public AnimatedObjectData get(string _sku) {
		return mObjects.ContainsKey(_sku) ? mObjects[_sku].clone() : null;
	}
}
