/*
 * Marks the arena node whose child meshes GILightManager renders into its GI textures.
 */
using UnityEngine;

public class RuneguardGITexture : MonoBehaviour {
	
	#region Variable Declarations
	
	
	public bool m_PreviewLightmap;
	
	#endregion
	
	#region Initialization

	void Awake() { 
	}

	void OnDestroy() { 
	}

	#endregion
}
