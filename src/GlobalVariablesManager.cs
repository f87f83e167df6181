/*
 * Reads a single float, the resistance accuracy, from the resistance-accuracy definitions and
 * exposes it through a lazily created singleton. The singleton registers itself with
 * SingletonManager, so a global reload refreshes the value.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalVariablesManager : IContentManager { 
	//Constructors
	private GlobalVariablesManager() {
		reloadContent();
	}

	//Vars
	private float mResistanceAccuracy;

	//Getters
	public float ResistanceAccuracy {
		get { return mResistanceAccuracy; }
	}

	//get Instance
	private static GlobalVariablesManager sInstance;

	public static GlobalVariablesManager Instance {
		get {	
			// The constructor already runs reloadContent, so the value is loaded before the
			// instance is registered.
			if (sInstance == null)
			{
				//Create singleton if it doesn't exists	
				sInstance = new GlobalVariablesManager();
				//And add it to the SingletonManager
				SingletonManager.Instance.addSingleton(sInstance);
			}
			
			return sInstance;
		}
	}

	//reloadContent
	public override void reloadContent() {
		Dictionary<string, DefinitionNode> defs = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_RESISTANCE_ACCURACY);
		if(defs != null) {
			foreach(KeyValuePair<string, DefinitionNode> pair in defs) {
				if(pair.Value.Has("value")) {
					// Takes the first definition that has a value key. If none has one, or defs is
					// null, the previous value stays (0 on the first load).
					mResistanceAccuracy = pair.Value.GetAsFloat("value", 1.0f);
					break;
				}
			}
		}
	}
}
