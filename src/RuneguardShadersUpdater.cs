using UnityEngine;

/// <summary>
/// Sits on a model and keeps the shader values of its materials in step: the lightning flash of
/// the meteo (_RayLightValue) and the light of a popup model (_GILightIntensity). The material list
/// is read again when SetNeedToUpdateForced(true) says the materials were swapped.
/// </summary>
public class RuneguardShadersUpdater : MonoBehaviour
{
	private Renderer[]	mRenderers = null;
	private bool		mNeedToUpdate = true;
	private bool		mIsPopupModel = false;
	private Transform	mLight = null;
	private float		mRayEffect = 0f;

	private void __collect()
	{
		mRenderers = gameObject.GetComponentsInChildren<Renderer>();
	}

	private void __setFloat(string _property, float _value)
	{
		if (mRenderers == null)
			__collect();

		foreach (Renderer r in mRenderers)
		{
			if (r != null && r.sharedMaterial != null && r.sharedMaterial.HasProperty(_property))
			{
				r.material.SetFloat(_property, _value);
			}
		}
	}

	public void SetIsPopupModel(bool _isPopupModel, Transform _light = null)
	{
		mIsPopupModel = _isPopupModel;
		mLight = _light;
		mNeedToUpdate = true;
	}

	public void SetNeedToUpdateForced(bool _needToUpdate)
	{
		mNeedToUpdate = _needToUpdate;
	}

	public void MakeRayEffect(float _rayEffect)
	{
		mRayEffect = _rayEffect;
		__setFloat("_RayLightValue", mRayEffect);
	}

	/// <summary>
	/// Stops the particle effects of the model (a dead creature keeps no aura).
	/// </summary>
	public void TurnFXsOff()
	{
		ParticleSystem[] lParticles = gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem p in lParticles)
		{
			p.Stop();
		}
	}

	void Update()
	{
		if (mNeedToUpdate)
		{
			mNeedToUpdate = false;
			__collect();
			__setFloat("_RayLightValue", mRayEffect);
			if (mIsPopupModel && mLight != null && mLight.GetComponent<Light>() != null)
			{
				__setFloat("_GILightIntensity", mLight.GetComponent<Light>().intensity);
			}
		}
	}
}
