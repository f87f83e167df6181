using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

using AssetBundles;

public class AEParticlesController : MonoBehaviour
{
    private static AEParticlesController s_kParticlesController = null;

    public class AEParticle
    {
        public string m_strParticlePath;
        public GameObject m_kParticleGO;
        public GameObject m_kParticleParentGO;
        public string m_strRelatedAction;
        public bool m_bIsPermanent;					// If it's permanent stays forever
    }

    private List<AEParticle> m_k2DParticles;
    private List<AEParticle> m_kPermanentParticles;

    /*
     * Static functions
    */

    public static GameObject LoadParticleGO(string strParticlePath, string bundleID)
    {
        if (string.IsNullOrEmpty(bundleID))
            return Resources.Load(strParticlePath) as GameObject;
        else
            return AssetBundleManagerImpl.Instance.LoadAsset(bundleID, strParticlePath) as GameObject;
    }

    /*
     * Instance functions
    */

    // Use this for initialization
    void Awake()
    {
        // Only the first instance registers the shared controller; every instance still creates
        // its own lists.
        if (s_kParticlesController == null)
        {
            s_kParticlesController = GameContext.AddMainComponent<AEParticlesController>();
        }
        m_k2DParticles = new List<AEParticle>();
        m_kPermanentParticles = new List<AEParticle>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private AEParticle CreateParticle(GameObject kParticleParent, string strParticlePath, Vector3 kFinalParticlePosition, float fParticleScale, bool bIgnoreParentRotation, Transform kBone = null, Vector3 kFinalParticleRotation = new Vector3())
    {
		/////////////////////////////////////
		// Load a particle depending on current scene to allow more flexibility 
		/////////////////////////////////////

		int iLastBarPos = strParticlePath.LastIndexOf("/");
		// With no "/" in the path, LastIndexOf returns -1, so the base path is empty and the short
		// name is the whole path.
		string strBasePath = strParticlePath.Substring(0, iLastBarPos+1);
		string strShortParticlePath = strParticlePath.Substring(iLastBarPos+1, strParticlePath.Length - iLastBarPos - 1);

		string strSceneName = string.Empty;

		// The last underscore and everything after it are dropped, and the loop stops at the first
		// scene not named "ActionsEditor" or "Main" that has an underscore. If no scene has one,
		// the last non-main name is kept whole.
		for(int i = 0, iSceneCount = SceneManager.sceneCount; i < iSceneCount; ++i)
		{
			UnityEngine.SceneManagement.Scene kIthScene = SceneManager.GetSceneAt(i);

			// Keep main scenes, as opened together with actions editor
			if(	kIthScene.name != "ActionsEditor" &&
				kIthScene.name != "Main")
			{
				strSceneName = kIthScene.name;

				// Ignore last "_"
				int iLastUnderscorePos = strSceneName.LastIndexOf("_");

				if (iLastUnderscorePos != -1)
				{
					strSceneName = strSceneName.Substring(0, iLastUnderscorePos);

					break;
				}
			}
		}

		// Determine which particle to load: if the scene is different than none, then try to find a custom particle
		GameObject kLoadedParticle = null;

		if (strSceneName.Length > 0)
		{
			// The scene variant is looked up in a subfolder named after the scene, e.g. "Fx/Hit"
			// with scene "Forest_01" becomes "Fx/Forest/Hit".
			kLoadedParticle = LoadParticleGO(strBasePath + strSceneName + "/" + strShortParticlePath,string.Empty);
		}

		if(kLoadedParticle == null)
		{
			// If no scene variant exists, the generic path is used.
			kLoadedParticle = LoadParticleGO(strParticlePath, string.Empty);
		}


		//////////////////////////
		// Generic behaviour

		if (kLoadedParticle != null)
        {
            AEParticle kNewParticle = new AEParticle();
            kNewParticle.m_kParticleParentGO = kParticleParent;
            kNewParticle.m_strParticlePath = strParticlePath;

            kNewParticle.m_kParticleGO = Instantiate<GameObject>(kLoadedParticle);

            ParticleEffectComposer kParticleEffectComposer = kNewParticle.m_kParticleGO.GetComponentInChildren<ParticleEffectComposer>();

            if(kParticleEffectComposer!=null)
			{
				// The composer is configured before it is parented; Initialize runs only after the
				// position and rotation are set below.
				kParticleEffectComposer.m_Scale = fParticleScale;
				kParticleEffectComposer.m_IgnoreParentRotation = bIgnoreParentRotation;
			}

			if (kBone == null)
            {
                if (kParticleParent != null)
                {
                    // Positions here are local to the "Model" child. With no parent, the same
                    // vector is used as a world position.
                    kNewParticle.m_kParticleGO.transform.SetParent(kParticleParent.transform.Find("Model"));
                    kNewParticle.m_kParticleGO.transform.localPosition = kFinalParticlePosition;
                }
                else
                {
                    kNewParticle.m_kParticleGO.transform.position = kFinalParticlePosition;
                }
            }
            else
            {
                kNewParticle.m_kParticleGO.transform.SetParent(kBone, false);
                // Setting the local scale to one discards any scale the prefab root carries, so
                // only the bone's own scale applies.
                kNewParticle.m_kParticleGO.transform.localScale = new Vector3(1f, 1f, 1f);
				kNewParticle.m_kParticleGO.transform.localPosition = kFinalParticlePosition;
            }

			// The rotation values are fractions of a full turn: 0.25 on an axis gives 90 degrees.
			kNewParticle.m_kParticleGO.transform.localRotation = Quaternion.Euler(kFinalParticleRotation * 360.0f);

            if (kParticleEffectComposer != null)
            {
                kParticleEffectComposer.Initialize();
            }

			// Assign the GO that will be destroyed following the current one. Fixes bug with some destructible particles that remain
			// in the scene once the current particle is destroyed
			if(kNewParticle.m_kParticleGO.transform.Find("Particle") != null)
			{
				// This expects that a prefab with a "Particle" child has a ParticleEffectComposer
				// on its root; otherwise no auto destroy component is looked up.
				ParticleEffectComposer kRootComposer = kNewParticle.m_kParticleGO.GetComponent<ParticleEffectComposer>();
				CFX_AutoDestructShuriken kParticleAutoDestroy = kRootComposer != null ? kRootComposer.GetComponent<CFX_AutoDestructShuriken>() : null;
	
				if(kParticleAutoDestroy != null)
				{
					kParticleAutoDestroy.SetAdditionalObjectToKill(kNewParticle.m_kParticleGO);
				}
			}

            return kNewParticle;
        }

        return null;
    }

    public AEParticle AddParticle(GameObject kParticleParent, string strParticlePath, Vector3 kParticlePivot, float fParticleScale, bool bIsModelAround, bool bIgnoreParentRotation,
                                  string strBoneSelected = "", Vector3 kParticleRotation = new Vector3(), bool bIsPermanent = false,
                                  string strAssignedAction = "",bool bIsStayOnPlace = false)
    {
        AEParticle kNewParticle = null;
        Vector3 kFinalParticlePosition = Vector3.zero;
        Transform kBone = null;

        // We get the position offset taking into account the position of the entity
        if (strBoneSelected.Length > 0)
        {
            Transform kBonesParent = kParticleParent.transform.Find("Model");

            if (kBonesParent)
            {
                Transform kBoneSelected = kBonesParent.Find(strBoneSelected);

                if (kBoneSelected)
                {
                    kFinalParticlePosition += new Vector3(kParticlePivot.x, kParticlePivot.y, kParticlePivot.z);
                    kBone = kBoneSelected;

					// Take scale of the bone on acccount to compensate it, so when it scales remains in the same place
					Vector3 kBoneScale = kBone.lossyScale;

					AEEventsController kEventsController = transform.GetComponent<AEEventsController>();
					if(kEventsController != null)
					{
						// The bone scale is divided by the controller's custom scale, so only
						// scale beyond that custom scale is cancelled.
						kBoneScale.x /= kEventsController.CustomLossyScale.x;
						kBoneScale.y /= kEventsController.CustomLossyScale.y;
						kBoneScale.z /= kEventsController.CustomLossyScale.z;
					}

					// Dividing by the bone scale keeps the offset the same in world space: a pivot
					// of 1 on a bone scaled 2 becomes 0.5 locally.
					kFinalParticlePosition.x *= (1.0f/kBoneScale.x);
					kFinalParticlePosition.y *= (1.0f/kBoneScale.y);
					kFinalParticlePosition.z *= (1.0f/kBoneScale.z);

					// Also add the bone rotation as the rotation baked on animation will not be taken into account.
					kParticleRotation = kParticleRotation + kParticleParent.transform.rotation.eulerAngles/360.0f;

                    // The parent is passed as null, so the particle is not marked with an owner
                    // object; it stays attached through the bone.
                    kNewParticle = CreateParticle(null, strParticlePath, kFinalParticlePosition, fParticleScale, bIgnoreParentRotation, kBone, kParticleRotation);
                    m_k2DParticles.Add(kNewParticle);
                }
            }

        }
        else if (bIsModelAround == true)
        {
            BoxCollider kModelCollider = kParticleParent.transform.Find("Model").GetComponent<BoxCollider>();

            // Calculate position
            if (kModelCollider != null)
            {
                Vector3 kModelSize = kModelCollider.size * 2.0f;
                if (kModelSize.x < 0.0f)
                    kModelSize.x *= -1.0f;

                kFinalParticlePosition += kModelCollider.center;
                kFinalParticlePosition += new Vector3(kModelSize.x * kParticlePivot.x, kModelSize.y * (kParticlePivot.y - 0.5f), kModelSize.z * kParticlePivot.z);
            }

            kNewParticle = CreateParticle(kParticleParent, strParticlePath, kFinalParticlePosition, fParticleScale, bIgnoreParentRotation, null, kParticleRotation);
            m_k2DParticles.Add(kNewParticle);
        }
        // For particles not around model (e.g. on wall products)
        else
        {
			AEEventsController kPlayerEvents = transform.GetComponent<AEEventsController>();

            if (kPlayerEvents != null)
            {
                // Get the current playing action
                AEEventsController.AETimeLineAction kCurrentPlayingAction = kPlayerEvents.GetCurrentPlayingAction();
                if (kCurrentPlayingAction != null && kCurrentPlayingAction.m_kTarget != null)
                {
                    // Set the direction and distance of the scene where the target is placed   
                    Vector3 kProductPosition = kCurrentPlayingAction.m_kStartingPosition;
                    Vector3 kTargetPosition = kCurrentPlayingAction.m_kTarget.transform.position;
                    Vector3 kSceneDirection = kTargetPosition - kProductPosition;
                    float kSceneDistance = kSceneDirection.magnitude;
                    kSceneDirection.Normalize();

                    // The position dependes on the direction, distance and pivot on the path
                    kFinalParticlePosition = kProductPosition + (kSceneDirection * (kParticlePivot.z + 0.5f) * kSceneDistance);

                    // Position the y on the ground as is 2D (not around all sides)
                    kFinalParticlePosition.y += kParticleParent.transform.Find("Model").transform.localPosition.y;

                    // Use the pivot for placing it on the x and y axis AND get the final position
                    kFinalParticlePosition.y += kParticlePivot.y * AEEffectParticle2D.s_fDefaultParticleSpaceY;
                    // The x pivot is negated, so positive pivot.x moves the particle toward
                    // negative world x.
                    kFinalParticlePosition.x += kParticlePivot.x * -AEEffectParticle2D.s_fDefaultParticleSpaceX;

                    // Create final particle
                    kNewParticle = CreateParticle(null, strParticlePath, kFinalParticlePosition, fParticleScale, bIgnoreParentRotation, null, kParticleRotation);
                    // When there is no current action or no target, no particle is made and null
                    // is returned.
                    m_k2DParticles.Add(kNewParticle);
                }
            }
        }

        if (kNewParticle != null)
        {
            kNewParticle.m_bIsPermanent = bIsPermanent;
            kNewParticle.m_strRelatedAction = strAssignedAction;

            bool bIsLevelScenario = true;
            // This condition always reduces to bIsPermanent, since bIsLevelScenario is always
            // true.
            if (bIsPermanent == true && bIsLevelScenario == true)
            {
                // A permanent particle is also in the 2D list; RemoveParticle drops it from there
                // but leaves its object alive.
                m_kPermanentParticles.Add(kNewParticle);
            }
        }

        return kNewParticle;
    }

    public void RemoveParticle(AEParticle kParticle)
    {
        for (int i = 0; i < m_k2DParticles.Count; i++)
        {
            if (m_k2DParticles[i] == kParticle && m_k2DParticles[i].m_kParticleGO != null)
            {
                // Remove the particle if it's not marked as permanent
                if (m_k2DParticles[i].m_bIsPermanent == false)
                {
                    // If the particle is not "killable" by itself, we remove it 
                    if (m_k2DParticles[i].m_kParticleGO.GetComponent<CFX_AutoDestructShuriken>() == null)
                    {
                        Destroy(m_k2DParticles[i].m_kParticleGO);
                    } 
                }

                m_k2DParticles.RemoveAt(i);
                break;
            }
        }
    }

    public void RemovePermanentParticle(string strActionName)
    {
        // Only the first match, taken from the end of the list, is removed per call; other
        // particles tied to the same action stay.
        for (int i = m_kPermanentParticles.Count - 1; i >= 0; i--)
        {
            if (m_kPermanentParticles[i].m_strRelatedAction == strActionName)
            {
                if (m_kPermanentParticles[i].m_kParticleGO != null)
                {
                    CFX_AutoDestructShuriken kAutoDestruct = m_kPermanentParticles[i].m_kParticleGO.GetComponent<CFX_AutoDestructShuriken>();
                    // If the particle is killable, enable the script, as its manager class normally is on "pause" mode
                    if (kAutoDestruct != null)
                    {
                        // Enabling the component lets the particle finish and destroy itself
                        // instead of vanishing at once.
                        kAutoDestruct.enabled = true;
                    }
                    else
                    {
                        Destroy(m_kPermanentParticles[i].m_kParticleGO);
                    }
                }

                m_kPermanentParticles.RemoveAt(i);
                break;
            }
        }
    }

    public void RemoveAllPermanentParticles()
    {
        for (int i = 0; i < m_kPermanentParticles.Count; i++)
        {
            if (m_kPermanentParticles[i].m_kParticleGO != null)
            {
                CFX_AutoDestructShuriken kAutoDestruct = m_kPermanentParticles[i].m_kParticleGO.GetComponent<CFX_AutoDestructShuriken>();
                // If the particle is killable, enable the script, as its manager class normally is on "pause" mode
                if (kAutoDestruct != null)
                {
                    kAutoDestruct.enabled = true;
                }
                else
                {
                    Destroy(m_kPermanentParticles[i].m_kParticleGO);
                }
            }
        }

        // All permanent particles are removed at once
        m_kPermanentParticles.Clear();
    }
}
