/*
 * Switches a camera between its normal view and a chroma-key view each time ToggleChroma is
 * called. The effect depends on the type set beforehand through SetChromaType. The scene type
 * clears to solid green and forces the scene optimiser on. The models type narrows the culling
 * mask to the Models layer and hides the renderers under Arena/ModelShadows. Turning it off
 * restores the depth clear or the wider layer mask and re-enables those renderers.
 */
using UnityEngine;

public class GDCCameraChroma : MonoBehaviour
{
	public enum CameraChromaType
	{
		E_CHROMA_TYPE_SCENE,
		E_CHROMA_TYPE_MODELS,
		E_CHROMA_TYPE_UNKNOWN
	};
	
	private Camera m_kAffectedCamera = null;
	private bool m_bChromaActive = false;
	private CameraChromaType m_eChromaType = CameraChromaType.E_CHROMA_TYPE_UNKNOWN;
	
	public void SetChromaType(CameraChromaType eChromaType)
	{
		m_eChromaType = eChromaType;
	}
	
	public void ToggleChroma()
	{
		// Without a camera on this object the flag is not flipped, so on and off stay paired with
		// what the camera shows. With the unknown type the flag flips but no case runs.
		if (m_kAffectedCamera != null)
		{
			m_bChromaActive = !m_bChromaActive;
		
			if (m_bChromaActive)
			{
				switch(m_eChromaType)
				{
				case CameraChromaType.E_CHROMA_TYPE_SCENE:
					m_kAffectedCamera.clearFlags = CameraClearFlags.SolidColor;
					m_kAffectedCamera.backgroundColor = Color.green;
					SceneOptimiser.SharedInstance.SetIsForced(true);
					break;				
				
				case CameraChromaType.E_CHROMA_TYPE_MODELS:
					m_kAffectedCamera.cullingMask = 1 << LayerMask.NameToLayer("Models");
					{
						GameObject pGOShadows = GameObject.Find("Arena/ModelShadows");
						if (pGOShadows != null)
						{
							Renderer[] kRenderers = pGOShadows.GetComponentsInChildren<Renderer>();
							if (kRenderers != null)
							{
								for(int i=0; i<kRenderers.Length; ++i)
									kRenderers[i].enabled = false;
							}
						}
					}
					break;
				}
			}
			else
			{
				switch(m_eChromaType)
				{
				case CameraChromaType.E_CHROMA_TYPE_SCENE:
					m_kAffectedCamera.clearFlags = CameraClearFlags.Depth;
					SceneOptimiser.SharedInstance.SetIsForced(false);
					break;				
				
				case CameraChromaType.E_CHROMA_TYPE_MODELS:
					// Restores three layers: Models, Scene Animations and Particles. Shift binds
					// tighter than |, so each layer becomes its own bit.
					m_kAffectedCamera.cullingMask = 1 << LayerMask.NameToLayer("Models") | 1 << LayerMask.NameToLayer("Scene Animations") | 1 << LayerMask.NameToLayer("Particles");
					{
						GameObject pGOShadows = GameObject.Find("Arena/ModelShadows");
						if (pGOShadows != null)
						{
							Renderer[] kRenderers = pGOShadows.GetComponentsInChildren<Renderer>();
							if (kRenderers != null)
							{
								for(int i=0; i<kRenderers.Length; ++i)
									kRenderers[i].enabled = true;
							}
						}
					}
					break;
				}
			}
		}
	}

	// Use this for initialization
	void Awake()
	{
		// Awake runs inside AddComponent, so the camera is found before GDCManager sets the type.
		m_kAffectedCamera = transform.GetComponent<Camera>();
		
		m_bChromaActive = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}	
}
