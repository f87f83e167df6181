/*
 * Applies temporary material effects (frost, stone and an animated fresnel glow) to the renderers
 * under this object, each effect identified by a name string. A caller registers an effect with
 * AddSceneEffect, feeds it a progress value each frame through UpdateSceneEffect, and ends it with
 * RemoveSceneEffect. The first update of an effect runs its one-time material setup in
 * CheckEffectToBeReady. Removal effects pair with a matching set effect: when Update handles a
 * flagged removal, CheckEffectToBeFinished restores the materials and flags the set effect too,
 * and both leave the list. Material and particle lists are gathered lazily, and the effect
 * textures are loaded once into a static cache shared by every instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;

public class AESceneEffectsController : MonoBehaviour
{
	/// <summary>
	/// Pairs the shader vectors written to _BlendInfo and _BlendColor for one blend effect.
	/// </summary>
	public class EModelBlendData
	{
		public EModelBlendData (Vector4 kBlendInfo, Vector4 kBlendColor) 
		{
			m_kBlendInfo = kBlendInfo;
			m_kBlendColor = kBlendColor;
		}

		public Vector4 m_kBlendInfo;
		public Vector4 m_kBlendColor;
	}

	/// <summary>
	/// CheckEffectToBeReady uses index 0 for frost and index 1 for stone, so reordering the entries
	/// swaps their looks.
	/// </summary>
	public static readonly EModelBlendData[] c_kModelEffectBlendDatas = 
	{
		new EModelBlendData (new Vector4 (0.75f, 0f, 0.85f, 0.5f), new Vector4 (0.14117648f, 0.42745098f, 0.8156863f, 0f)),
		new EModelBlendData (new Vector4 (0.85f, 0.5f, 0.95f, 1f), new Vector4 (0.2627451f, 0.24313726f, 0.21176471f, 0.8f))
	};

	/// <summary>
	/// Blend vectors of the set effect made ready most recently. UpdateSceneEffect scales x by
	/// progress, so a removal fades whichever effect last stored these values.
	/// </summary>
	public Vector4 m_kCurrentBlendInfo;
	public Vector4 m_kCurrentBlendColor;

	/// <summary>
	/// Animates _FresnelScale on this object while the fresnel effect is on. It is created on first
	/// use, ticked in Update and cleared on removal.
	/// </summary>
	public VisualFXManager m_kFresnelONFXs;
	/// <summary>
	/// Fresnel values read from the first affected material when the glow starts, then written back
	/// to every affected material when the glow is removed.
	/// </summary>
	public float m_kFresnelDefaultValue;
	public float m_kFresnelDefaultPow;
	public Color m_kFresnelDefaultColor;


    /// <summary>
    /// One registered effect, identified only by its name string. Its flags tell the controller
    /// whether setup has run, whether updates should stop, and whether Update should finish and
    /// drop it.
    /// </summary>
    public class AESceneEffect
	{
		public AESceneEffect (String strSceneEffectName) 
		{
			m_strSceneEffectName = strSceneEffectName;
			m_bNeedToBeDestroyed = false;
			m_bIsFinished = false;
		}

		private void SetKeyword(Material m, string keyword, bool state){
			if (state)
				m.EnableKeyword (keyword);
			else
				m.DisableKeyword (keyword);
		}

		/// <summary>
		/// Runs once, then stays idle until CheckEffectToBeFinished clears the ready flag. Set
		/// effects copy their blend data into the controller and configure every material. Names
		/// that match no branch, such as the removal effects, only become ready, and
		/// CheckEffectToBeFinished needs that flag before it does anything.
		/// </summary>
		public void CheckEffectToBeReady (AESceneEffectsController kSceneEffectsController, ref List<Material> kModelAffectedMaterials)
		{
			if (!m_bIsEffectReady) 
			{
				bool bPlayStop = false;
				if (m_strSceneEffectName.CompareTo ("CREATURE_SET_FROST") == 0) 
				{
					kSceneEffectsController.m_kCurrentBlendInfo = c_kModelEffectBlendDatas [0].m_kBlendInfo;
					kSceneEffectsController.m_kCurrentBlendColor = c_kModelEffectBlendDatas [0].m_kBlendColor;

					Vector4 kBlendInfo = kSceneEffectsController.m_kCurrentBlendInfo;
					// Starts at zero blend strength; UpdateSceneEffect overwrites x with the
					// scaled value right after this call.
					kBlendInfo.x = 0;
					for (int i = 0; i < kModelAffectedMaterials.Count; ++i) 
					{
						SetKeyword (kModelAffectedMaterials[i], "RUNEGUARD_BLEND_TEXTURES", true);

						kModelAffectedMaterials [i].SetTexture ("_BlendDiffuseTex", s_kModelEffectTextures [EModelEffectTextures.E_ICE_DIFFUSE_TEX]);
						kModelAffectedMaterials [i].SetTexture ("_BlendNormalTex", s_kModelEffectTextures [EModelEffectTextures.E_ICE_NORMAL_TEX]);
						kModelAffectedMaterials [i].SetVector ("_BlendInfo", kBlendInfo);
						kModelAffectedMaterials [i].SetVector ("_BlendColor", kSceneEffectsController.m_kCurrentBlendColor);
					}

					bPlayStop = true;

				} else if (m_strSceneEffectName.CompareTo ("CREATURE_SET_STONE") == 0) {
					kSceneEffectsController.m_kCurrentBlendInfo = c_kModelEffectBlendDatas[1].m_kBlendInfo;
					kSceneEffectsController.m_kCurrentBlendColor = c_kModelEffectBlendDatas[1].m_kBlendColor;

					Vector4 kBlendInfo = kSceneEffectsController.m_kCurrentBlendInfo;
					kBlendInfo.x = 0;
					for (int i = 0; i < kModelAffectedMaterials.Count; ++i) 
					{
						SetKeyword (kModelAffectedMaterials[i], "RUNEGUARD_BLEND_TEXTURES", true);

						kModelAffectedMaterials [i].SetTexture ("_BlendDiffuseTex", s_kModelEffectTextures [EModelEffectTextures.E_STONE_DIFFUSE_TEX]);
						kModelAffectedMaterials [i].SetTexture ("_BlendNormalTex", s_kModelEffectTextures [EModelEffectTextures.E_STONE_NORMAL_TEX]);
						kModelAffectedMaterials [i].SetVector ("_BlendInfo", kBlendInfo);
						kModelAffectedMaterials [i].SetVector ("_BlendColor", kSceneEffectsController.m_kCurrentBlendColor);
					}

					bPlayStop = true;

				} else if (m_strSceneEffectName.CompareTo ("CREATURE_SET_FRESNEL_ON") == 0) 
				{
					// Reuses the existing manager but drops its earlier animations, so repeated
					// starts do not stack.
					if(kSceneEffectsController.m_kFresnelONFXs == null)
					{
						kSceneEffectsController.m_kFresnelONFXs = new VisualFXManager();
					}else
					{
						kSceneEffectsController.m_kFresnelONFXs.clear();
					}

					float fFresnelDefaultValue = 0.0f;
					float fFresnelDefaultPow = 0.0f;
					Color kFresnelDefaultColor = Color.black;
					// Stays yellow unless the AEEventsController on this object names one of the
					// three matched houses. A missing component or any other value keeps yellow.
					Color kColor = Color.yellow;

					AEEventsController kEventsController = kSceneEffectsController.transform.GetComponent<AEEventsController> ();
				

					if (kEventsController)
					{
						if(kEventsController.m_strAvatarMagicHouse == "materia")
						{
							kColor = Color.green;
						} else if(kEventsController.m_strAvatarMagicHouse == "chimera")
						{
							kColor = Color.red;
						} else if(kEventsController.m_strAvatarMagicHouse == "anima")
						{
							kColor = new Color(0.0f,0.956f,1.0f);
						}
					}

					for (int i = 0; i < kModelAffectedMaterials.Count; ++i) 
					{
						// Only the first material's values are saved, so every material is
						// restored to those values on removal.
						if(i == 0)
						{
							fFresnelDefaultValue = kModelAffectedMaterials[i].GetFloat("_FresnelScale");
							fFresnelDefaultPow = kModelAffectedMaterials[i].GetFloat("_FresnelPow");
							kFresnelDefaultColor = kModelAffectedMaterials[i].GetColor("_FresnelColor");
						}

						SetKeyword (kModelAffectedMaterials[i], "RUNEGUARD_OLD_FRESNEL", true);
						kModelAffectedMaterials[i].SetFloat("_UsingOldFresnel", 1.0f);
						kModelAffectedMaterials [i].SetFloat ("_FresnelPow", 1.89f);
						kModelAffectedMaterials [i].SetColor ("_FresnelColor", kColor);						
					}

					kSceneEffectsController.m_kFresnelDefaultValue = fFresnelDefaultValue;
					kSceneEffectsController.m_kFresnelDefaultPow = fFresnelDefaultPow;
					kSceneEffectsController.m_kFresnelDefaultColor = kFresnelDefaultColor;

					// Animates _FresnelScale on this object; the animation advances through the
					// manager's update call in Update.
					kSceneEffectsController.m_kFresnelONFXs.addMaterialProperty(kSceneEffectsController.transform.gameObject, 2.5f, 0.0f, IEaseFunction.eType.E_ONE_MINUS_ABS_SIN_2_PI, true, true, 1.0f, 0.4f, "_FresnelScale", ICrono.eType.E_FIXED);
				}

				// Frost and stone stop the object's particle systems while they are active, and
				// their removal can restart them.
				if(bPlayStop) 
				{
					kSceneEffectsController.StopParticles();
				}

				m_bIsEffectReady = true;
			}
		}

		/// <summary>
		/// Update calls this only for effects flagged for destruction, and it acts only if the
		/// effect was made ready. A removal effect flags its set effect, which was added before it
		/// and so sits earlier in the list. Because Update walks the list backwards, the set effect
		/// is finished in the same pass; there no branch matches, and only its ready flag is
		/// cleared.
		/// </summary>
		public void CheckEffectToBeFinished (AESceneEffectsController kSceneEffectsController, ref List<Material> kModelAffectedMaterials, ref List<ParticleSystem> kModelAffectedParticles) 
		{
			if (m_bIsEffectReady) 
			{
				bool bPlayPsys = false;
				if (m_strSceneEffectName.CompareTo ("CREATURE_REMOVE_FROST") == 0) 
				{
					kSceneEffectsController.SetForRemovingEffect ("CREATURE_SET_FROST");
					for (int i = 0; i < kModelAffectedMaterials.Count; ++i) 
					{
                        SetKeyword(kModelAffectedMaterials[i], "RUNEGUARD_BLEND_TEXTURES", false);
					}
					bPlayPsys = true;
				} 
				else if (m_strSceneEffectName.CompareTo ("CREATURE_REMOVE_STONE") == 0) 
				{
					kSceneEffectsController.SetForRemovingEffect ("CREATURE_SET_STONE");
					// Frost uses the same keyword, so while a frost effect remains the blend stays
					// on and the particles stay stopped.
					if (!kSceneEffectsController.CheckForEffect ("CREATURE_SET_FROST"))
					{
						for (int i = 0; i < kModelAffectedMaterials.Count; ++i) 
						{
	                        SetKeyword(kModelAffectedMaterials[i], "RUNEGUARD_BLEND_TEXTURES", false);
						}
						bPlayPsys = true;
					}
				} 
				else if (m_strSceneEffectName.CompareTo ("CREATURE_REMOVE_FRESNEL_ON") == 0) 
				{
					if(kSceneEffectsController.m_kFresnelONFXs != null)
					{
						kSceneEffectsController.m_kFresnelONFXs.clear();
					}
					kSceneEffectsController.SetForRemovingEffect ("CREATURE_SET_FRESNEL_ON");

					for (int i = 0; i < kModelAffectedMaterials.Count; ++i) 
					{
                        SetKeyword(kModelAffectedMaterials[i], "RUNEGUARD_OLD_FRESNEL", false);

                        kModelAffectedMaterials [i].SetFloat ("_FresnelScale", kSceneEffectsController.m_kFresnelDefaultValue);
						kModelAffectedMaterials [i].SetFloat ("_FresnelPow", kSceneEffectsController.m_kFresnelDefaultPow);
						kModelAffectedMaterials [i].SetColor ("_FresnelColor", kSceneEffectsController.m_kFresnelDefaultColor);
						kModelAffectedMaterials [i].SetFloat("_UsingOldFresnel", 0.0f);
					}
				}

				// Particles restart only when a blend was actually cleared and the child Creature,
				// if there is one, is not dead.
				bool bIsCreaturePlayable = true;
				Creature kModelCreature = kSceneEffectsController.transform.GetComponentInChildren<Creature>();

				if(kModelCreature && kModelCreature.IsDead)
				{
					bIsCreaturePlayable = false;
				}

				if (bPlayPsys && bIsCreaturePlayable)
				{
					for (int i = 0; i < kModelAffectedParticles.Count; ++i) 
					{
						if(kModelAffectedParticles[i] != null)
						{
							kModelAffectedParticles[i].Play();
						}
					}
				}

				m_bIsEffectReady = false;
			}
		}

		public bool m_bIsEffectReady;
		public string m_strSceneEffectName;
		public bool m_bIsFinished;
		public bool m_bNeedToBeDestroyed;
	}

	private List<AESceneEffect> m_kSceneEffects;

	private enum EModelEffects
	{
		E_EFFECT_ICE,
		E_EFFECT_STONE
	}

	public enum EModelEffectTextures
	{
		E_ICE_DIFFUSE_TEX,
		E_ICE_NORMAL_TEX,
		E_STONE_DIFFUSE_TEX,
		E_STONE_NORMAL_TEX
	}

	private List<Material> m_kModelAffectedMaterials;
	private List<ParticleSystem> m_kModelAffectedParticles;

	/// <summary>
	/// Texture keys are the path indices cast to EModelEffectTextures, so the order of the paths
	/// must match the order of the enum.
	/// </summary>
	private readonly string[] c_kModelEffectTexturePaths = {"Scene/CreatureEffects/Textures/ice_diffuse", "Scene/CreatureEffects/Textures/ice_normal", "Scene/CreatureEffects/Textures/stone_diffuse", "Scene/CreatureEffects/Textures/stone_normal"};
	/// <summary>
	/// Shared by every controller and filled once by the first Awake.
	/// </summary>
	public static Dictionary<EModelEffectTextures, Texture> s_kModelEffectTextures = null;

	private AESceneEffect CreateSceneEffect (String strSceneEffectName, double fDurationTime)
	{
		AESceneEffect kSceneEffect = new AESceneEffect (strSceneEffectName);

		return kSceneEffect;
	}

	/// <summary>
	/// True if any registered effect has this name, including finished ones and ones flagged but
	/// not yet removed by Update.
	/// </summary>
	private bool CheckForEffect(String strSceneEffectName)
	{
		for (int i = 0; i < m_kSceneEffects.Count; ++i) 
		{
			if(m_kSceneEffects[i].m_strSceneEffectName.CompareTo(strSceneEffectName) == 0)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Flags every entry with this name, not just the first one; Update finishes and removes them
	/// on its next pass.
	/// </summary>
	private void SetForRemovingEffect(String strSceneEffectName)
	{
		for (int i = 0; i < m_kSceneEffects.Count; ++i) 
		{
			if(m_kSceneEffects[i].m_strSceneEffectName.CompareTo(strSceneEffectName) == 0)
			{
				m_kSceneEffects[i].m_bNeedToBeDestroyed = true;
			}
		}
	}

	/// <summary>
	/// Builds each cache once, on the first call, so renderers or particle systems added later are
	/// not picked up. Reading Renderer.material gives each renderer its own material instance. Only
	/// materials that expose _BlendInfo are kept, so fresnel changes also reach only those
	/// materials.
	/// </summary>
	private void CheckModelMaterials()
	{
		if (m_kModelAffectedMaterials == null) 
		{
			m_kModelAffectedMaterials = new List<Material> ();

			Renderer[] aRenderers = transform.GetComponentsInChildren<Renderer>();

			if (aRenderers != null && aRenderers.Length > 0) 
			{
				for (int i = 0; i < aRenderers.Length; ++i) 
				{
					if (aRenderers [i].material != null && aRenderers [i].material.HasProperty ("_BlendInfo")) {
						m_kModelAffectedMaterials.Add (aRenderers [i].material);
					}
				}
			}
		}

		if (m_kModelAffectedParticles == null) 
		{
			m_kModelAffectedParticles = new List<ParticleSystem> ();

			ParticleSystem[] aPSys = transform.GetComponentsInChildren<ParticleSystem>();

			if(aPSys != null && aPSys.Length > 0)
			{
				for(int i = 0; i < aPSys.Length; ++i)
				{
					m_kModelAffectedParticles.Add(aPSys[i]);
				}
			}
		}
	}

	/// <summary>
	/// The caller's fDelta scales the stored blend strength. Example: frost at fDelta 0.5 writes x
	/// = 0.75 * 0.5 = 0.375. A frost removal at fDelta 0.25 uses 1 - 0.25 = 0.75, and at fDelta 1.3
	/// the negative result is clamped to 0.
	/// </summary>
	public void UpdateSceneEffect(AESceneEffect kSceneEffect, float fDelta)
	{
		if (!kSceneEffect.m_bIsFinished) 
		{
			CheckModelMaterials ();

			if (kSceneEffect.m_strSceneEffectName.CompareTo ("CREATURE_SET_FROST") == 0 || kSceneEffect.m_strSceneEffectName.CompareTo ("CREATURE_SET_STONE") == 0 ||
				kSceneEffect.m_strSceneEffectName.CompareTo ("CREATURE_REMOVE_FROST") == 0 || kSceneEffect.m_strSceneEffectName.CompareTo ("CREATURE_REMOVE_STONE") == 0) 
			{
				double fBlending = fDelta;

				if (kSceneEffect.m_strSceneEffectName.CompareTo ("CREATURE_REMOVE_FROST") == 0 ||
					kSceneEffect.m_strSceneEffectName.CompareTo ("CREATURE_REMOVE_STONE") == 0) 
				{
					fBlending = 1.0 - fDelta;

					if(fBlending < 0.0)
					{
						fBlending = 0.0;
					}
				}

				bool bSetBlendColor = true;

				// Stone added while frost is active is never made ready, so the frost look stays
				// in place.
				if (kSceneEffect.m_strSceneEffectName.CompareTo ("CREATURE_SET_STONE") == 0 && CheckForEffect ("CREATURE_SET_FROST")) 
				{
					bSetBlendColor = false;
				}

				// Stone removed while frost is active leaves frost's blend values in place.
				if (kSceneEffect.m_strSceneEffectName.CompareTo ("CREATURE_REMOVE_STONE") == 0 && CheckForEffect ("CREATURE_SET_FROST")) 
				{
					kSceneEffect.CheckEffectToBeReady(this, ref m_kModelAffectedMaterials);
					bSetBlendColor = false;
				}

				if (bSetBlendColor) 
				{
					kSceneEffect.CheckEffectToBeReady(this, ref m_kModelAffectedMaterials);

					Vector4 kBlendInfo = m_kCurrentBlendInfo;
					kBlendInfo.x = m_kCurrentBlendInfo.x * (float)fBlending;

					for (int i = 0; i < m_kModelAffectedMaterials.Count; ++i) {
						m_kModelAffectedMaterials [i].SetVector ("_BlendInfo", kBlendInfo);
					}
				}
			} 
			else if (kSceneEffect.m_strSceneEffectName.CompareTo ("CREATURE_SET_FRESNEL_ON") == 0 ||
						kSceneEffect.m_strSceneEffectName.CompareTo ("CREATURE_REMOVE_FRESNEL_ON") == 0) 
			{
				// Fresnel effects only need their one-time setup; the pulse itself is animated by
				// m_kFresnelONFXs.
				bool bSetBlendColor = true;

				if (bSetBlendColor) 
				{
					kSceneEffect.CheckEffectToBeReady(this, ref m_kModelAffectedMaterials);
				}


			}
		}
	}

	/// <summary>
	/// Returns null without registering anything in three cases: the name is already present, a
	/// fresnel start arrives while a fresnel start or removal is pending, or a removal has no
	/// matching set effect.
	/// </summary>
	public AESceneEffect AddSceneEffect(String strSceneEffectName, double fDurationTime)
	{
		bool bAddEffect = true;

		if (CheckForEffect (strSceneEffectName)) 
		{
			bAddEffect = false;
		}

		if (strSceneEffectName.CompareTo ("CREATURE_SET_FRESNEL_ON") == 0) 
		{
			if (CheckForEffect ("CREATURE_SET_FRESNEL_ON") || CheckForEffect ("CREATURE_REMOVE_FRESNEL_ON")) 
			{
				bAddEffect = false;
			}
		}

		if (strSceneEffectName.CompareTo ("CREATURE_REMOVE_FRESNEL_ON") == 0) 
		{
			if (!CheckForEffect ("CREATURE_SET_FRESNEL_ON")) 
			{
				bAddEffect = false;
			}
		}

		if (strSceneEffectName.CompareTo ("CREATURE_REMOVE_FROST") == 0) 
		{
			if (!CheckForEffect ("CREATURE_SET_FROST")) 
			{
				bAddEffect = false;
			}
		}

		if (strSceneEffectName.CompareTo ("CREATURE_REMOVE_STONE") == 0) 
		{
			if (!CheckForEffect ("CREATURE_SET_STONE")) 
			{
				bAddEffect = false;
			}
		}

		if (bAddEffect) 
		{
			AESceneEffect kSceneEffect = CreateSceneEffect(strSceneEffectName, fDurationTime);

			if(m_kSceneEffects != null)
			{
				m_kSceneEffects.Add (kSceneEffect);
			}

			return kSceneEffect;
		}

		return null;
	}

	/// <summary>
	/// Stops further updates for the effect. Only removal effects are flagged for destruction here.
	/// Set effects stay registered, so CheckForEffect still sees them, until their removal effect
	/// is handled in Update.
	/// </summary>
	public void RemoveSceneEffect(AESceneEffect kSceneEffect)
	{
		kSceneEffect.m_bIsFinished = true;

		if (kSceneEffect.m_strSceneEffectName.CompareTo ("CREATURE_REMOVE_FROST") == 0 || kSceneEffect.m_strSceneEffectName.CompareTo ("CREATURE_REMOVE_STONE") == 0 ||
			kSceneEffect.m_strSceneEffectName.CompareTo ("CREATURE_REMOVE_FRESNEL_ON") == 0) 
		{
			kSceneEffect.m_bNeedToBeDestroyed = true;
		}
	}

	public void StopParticles()
	{
		// Fills the caches first, so this works even before any effect has been updated.
		CheckModelMaterials ();

		for (int i = 0; i < m_kModelAffectedParticles.Count; ++i) 
		{
			if(m_kModelAffectedParticles[i] != null)
			{
				m_kModelAffectedParticles[i].Stop();
			}
		}
	}
		
	void Awake () 
	{
		m_kSceneEffects = new List<AESceneEffect> ();

		// Only the first controller to wake loads the textures; later ones reuse the static
		// dictionary.
		if (s_kModelEffectTextures == null) {
			s_kModelEffectTextures = new Dictionary<EModelEffectTextures, Texture> ();

			for (int i = 0; i < c_kModelEffectTexturePaths.Length; ++i) {
				s_kModelEffectTextures [(EModelEffectTextures)i] = Resources.Load (c_kModelEffectTexturePaths [i]) as Texture;
			}
		}

	}
	
	void Update () 
	{
		if (m_kFresnelONFXs != null) 
		{
			m_kFresnelONFXs.update();
		}

		// Walking backwards keeps RemoveAt from skipping entries. It also means a set effect
		// flagged during this pass, which sits earlier in the list, is handled before the loop
		// ends.
		for (int i = m_kSceneEffects.Count - 1; i >= 0; --i) 
		{
			if(m_kSceneEffects[i] != null && m_kSceneEffects[i].m_bNeedToBeDestroyed)
			{
				m_kSceneEffects[i].CheckEffectToBeFinished(this, ref m_kModelAffectedMaterials, ref m_kModelAffectedParticles);

				m_kSceneEffects.RemoveAt (i);
			}
		}
	}
}
