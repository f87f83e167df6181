/*
 * Hands its GameObject's point light over to SecondaryLightManager by disabling it and registering
 * it, and unregisters it on destroy.
 */
using UnityEngine;

public class RuneguardLightMerger : MonoBehaviour {
	
	private Light m_kLight = null;
	
	void Awake() {
		m_kLight = transform.GetComponent<Light>();
		
		if (m_kLight != null) {
			m_kLight.enabled = false;
			
			if (m_kLight.type == LightType.Point) {
				SecondaryLightManager.SharedInstance.AddPointLight(m_kLight);
				
			}
		}
	}

	void OnDestroy() 
	{ 
		// Checks s_pInstance rather than SharedInstance so teardown never creates a new manager.
		if (m_kLight != null && m_kLight.type == LightType.Point && SecondaryLightManager.s_pInstance != null) 
		{
			SecondaryLightManager.SharedInstance.RemovePointLight(m_kLight);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
