// Stand-in for Cartoon FX's CFX_AutoDestructShuriken: while enabled, it destroys its GameObject
// (and the additional object set to be killed with it) once its particle systems are no longer alive.
using UnityEngine;

public class CFX_AutoDestructShuriken : MonoBehaviour
{
	GameObject m_kAdditionalObjectToKill;

	public void SetAdditionalObjectToKill(GameObject kObject)
	{
		m_kAdditionalObjectToKill = kObject;
	}

	void Update()
	{
		foreach (ParticleSystem kSystem in GetComponentsInChildren<ParticleSystem>(true))
		{
			if (kSystem.IsAlive(true)) return;
		}
		if (m_kAdditionalObjectToKill != null) Destroy(m_kAdditionalObjectToKill);
		Destroy(gameObject);
	}
}
