/*
 * Creates, tracks and removes projectile GameObjects spawned from a parent entity's "Model" child
 * or from one of its bones. AddProjectile works out a local offset, either the raw pivot next to a
 * named bone or the pivot scaled by the model's BoxCollider. CreateProjectile then loads the
 * prefab and instantiates it at the resulting world position. Every AddProjectile result goes into
 * m_kProjectiles, which UpdateProjectile and RemoveProjectile search by reference. An optional
 * behaviour, created from a type name, is ticked through UpdateProjectile and killed before the
 * projectile's objects are released.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using AssetBundles;

public class AEProjectilesController : MonoBehaviour
{
    // Class to store the data used by a projectile
    public class AEProjectile
    {
        public string m_strProjectilePath;
        public GameObject m_kProjectileGO;
        public IAEProjectileBehaviour m_pProjectileBehaviour; // If != null, the projectile uses a given behaviour when updating

        /// <summary>
        /// Call only after m_kProjectileGO is set, because that object is handed to
        /// ConfigureProjectileBehaviour. A null or empty name, or one Type.GetType cannot resolve,
        /// leaves any earlier behaviour in place. Type.GetType needs an assembly-qualified name for
        /// types outside the calling assembly and mscorlib.
        /// </summary>
        public void SetProjectileBehaviour(string strBehaviour, GameObject pTargetGO, AEEffectProjectile pRelatedProjectileEffect)
        {
            // Create behaviour object with the given name
            if (strBehaviour != null && strBehaviour.Length > 0)
            {
                Type kType = Type.GetType(strBehaviour);
                if (kType != null)
                {
                    // Create an instance of the given behaviour
                    m_pProjectileBehaviour = (IAEProjectileBehaviour)Activator.CreateInstance(kType);

                    // Configure it with the minimum info
                    if (m_pProjectileBehaviour != null)
                    {
                        m_pProjectileBehaviour.ConfigureProjectileBehaviour(m_kProjectileGO, pTargetGO, pRelatedProjectileEffect);
					}
				}
			}
		}
    }

    private List<AEProjectile> m_kProjectiles;

    /*
     * Static functions
    */

    public static GameObject LoadProjectileGO(string strProjectilePath, string bundleID)
    {
        // A null or empty bundleID reads from Resources, anything else from that asset bundle.
        // Either way the "as" cast yields null when the asset is missing or is not a GameObject.
        if (string.IsNullOrEmpty(bundleID))
            return Resources.Load(strProjectilePath) as GameObject;
        else
            return AssetBundleManagerImpl.Instance.LoadAsset(bundleID, strProjectilePath) as GameObject;
    }

    /*
     * Instance functions
    */

    // Use this for initialization
    void Awake()
    {
        m_kProjectiles = new List<AEProjectile>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private AEProjectile CreateProjectile(GameObject kProjectileParent, string strProjectilePath, Vector3 kFinalProjectilePosition, Transform kBone = null)
    {
        // The bundle id is always empty here, so projectiles come only from Resources.
        UnityEngine.Object kLoadedProjectile = LoadProjectileGO(strProjectilePath,string.Empty);

        if (kLoadedProjectile != null)
        {
            AEProjectile kNewProjectile = new AEProjectile();
            kNewProjectile.m_strProjectilePath = strProjectilePath;

            // Set the position of the projectile
            Vector3 kFinalWorldPosition = Vector3.zero;
            if (kBone == null)
            {
                // The offset is rotated by the model's world rotation, then scaled per axis by its
                // localScale, not its lossyScale. Example: offset (1,0,0) with the model turned
                // 90° about Y becomes (0,0,-1), and localScale (2,2,2) makes it (0,0,-2).
                Vector3 kLocalSpacePosition = kProjectileParent.transform.Find("Model").rotation * kFinalProjectilePosition;
                kLocalSpacePosition.x *= kProjectileParent.transform.Find("Model").localScale.x;
                kLocalSpacePosition.y *= kProjectileParent.transform.Find("Model").localScale.y;
                kLocalSpacePosition.z *= kProjectileParent.transform.Find("Model").localScale.z;

                kFinalWorldPosition = kProjectileParent.transform.Find("Model").position + kLocalSpacePosition;
            }
            else
            {
                // Bone offsets are rotated by the bone but not scaled.
                Vector3 kLocalSpacePosition = kBone.rotation * kFinalProjectilePosition;

                kFinalWorldPosition = kBone.position + kLocalSpacePosition;
            }

            // Create the instance from the resources 
            kNewProjectile.m_kProjectileGO = Instantiate(kLoadedProjectile, kFinalWorldPosition, Quaternion.identity) as GameObject;

            return kNewProjectile;
        }

        return null;
    }

    /// <summary>
    /// If strBoneSelected names no child of "Model", kBone stays null and the offset stays zero.
    /// CreateProjectile then spawns at the model's position.
    /// </summary>
    public AEProjectile AddProjectile(GameObject kProjectileParent, string strProjectilePath, Vector3 kProjectilePivot, string strBoneSelected = "")
    {
        Vector3 kFinalProjectilePosition = Vector3.zero;
        Transform kBone = null;

        // Check if we have bone selected
        if (strBoneSelected.Length > 0)
        {
            Transform kBonesParent = kProjectileParent.transform.Find("Model");

            if (kBonesParent)
            {
                Transform kBoneSelected = kBonesParent.Find(strBoneSelected);

                if (kBoneSelected)
                {
                    kFinalProjectilePosition += new Vector3(kProjectilePivot.x, kProjectilePivot.y, kProjectilePivot.z);
                    kBone = kBoneSelected;
                }
            }

        }
        else
        {
            BoxCollider kModelCollider = kProjectileParent.transform.Find("Model").GetComponent<BoxCollider>();

            // Calculate position
            if (kModelCollider != null)
            {
                // Doubled collider size, with only the x sign forced positive. Example: size
                // (1,2,1), center (0,1,0), pivot (0.5,0.5,0) gives size (2,4,2) and offset
                // (0,1,0)+(1,0,0) = (1,1,0). A pivot y of 0.5 therefore sits at the collider
                // center.
                Vector3 kModelSize = kModelCollider.size * 2.0f;
                if (kModelSize.x < 0.0f)
                    kModelSize.x *= -1.0f;

                kFinalProjectilePosition += kModelCollider.center;
                kFinalProjectilePosition += new Vector3(kModelSize.x * kProjectilePivot.x, kModelSize.y * (kProjectilePivot.y - 0.5f), kModelSize.z * kProjectilePivot.z);
            }
        }

        AEProjectile kNewProjectile = CreateProjectile(kProjectileParent, strProjectilePath, kFinalProjectilePosition, kBone);
        // Failed loads add a null entry too. UpdateProjectile skips such entries; RemoveProjectile
        // cannot match them because it reads m_kProjectileGO.
        m_kProjectiles.Add(kNewProjectile);

        return kNewProjectile;
    }

    public void RemoveProjectile(AEProjectile kProjectile)
    {
        for (int i = 0; i < m_kProjectiles.Count; i++)
        {
            // Only a live GameObject matches. An entry whose object was already destroyed stays in
            // the list.
            if (m_kProjectiles[i] == kProjectile && m_kProjectiles[i].m_kProjectileGO != null)
            {
                // If the projectile has a behaviour, we call the deactivate function
                if (m_kProjectiles[i].m_pProjectileBehaviour != null)
                {
                    m_kProjectiles[i].m_pProjectileBehaviour.KillBehaviour();
                }

                TrailRenderer kProjectileTrail = m_kProjectiles[i].m_kProjectileGO.GetComponent<TrailRenderer>();
                
                Xft.XWeaponTrail trail = m_kProjectiles[i].m_kProjectileGO.GetComponent<Xft.XWeaponTrail>();
                ParticleSystem[] aParticleSystems = null;

                // With a TrailRenderer or an XWeaponTrail, the object is left to destruct itself
                // or fade over 0.3 seconds. Child particle systems are collected so they can
                // finish separately. Without either trail, the object is destroyed at once, and
                // its particles with it.
                if (kProjectileTrail != null)
                {
                    kProjectileTrail.autodestruct = true;
                    aParticleSystems = m_kProjectiles[i].m_kProjectileGO.GetComponentsInChildren<ParticleSystem>();
                }
                else if (trail != null)
                {
                    trail.StopSmoothly(0.3f);
                    aParticleSystems = m_kProjectiles[i].m_kProjectileGO.GetComponentsInChildren<ParticleSystem>();
                }
                else
                {
                    Destroy(m_kProjectiles[i].m_kProjectileGO);
                }

                if (aParticleSystems != null)
                {
                    foreach (ParticleSystem kParticleSystem in aParticleSystems)
                    {
                        // Unparenting lets each particle system outlive the projectile object.
                        // Systems that are still alive get an auto-destruct component only if they
                        // lack one.
                        kParticleSystem.transform.parent = null;

                        // Avoid adding extra components. Also, some projectiles already have an self destruct script
                        // and adding this would collide and produce unexpected results
                        if (kParticleSystem.IsAlive(true)
                            && kParticleSystem.GetComponent<CFX_AutoDestructShuriken>() == null)
                        {
                            kParticleSystem.gameObject.AddComponent<CFX_AutoDestructShuriken>();
                        }
                        
                    }
                }

                m_kProjectiles.RemoveAt(i);
                // Stops after the first reference match, so a projectile added twice keeps its
                // other entry.
                break;
            }
        }
    }

    /// <summary>
    /// Update does not call this, so the owner must drive each behaviour's per-frame step with its
    /// own delta. Projectiles without a behaviour are found and skipped.
    /// </summary>
    public void UpdateProjectile(AEProjectile kProjectile, float fDelta)
    {
        for (int i = 0; i < m_kProjectiles.Count; i++)
        {
            if (m_kProjectiles[i] != null && m_kProjectiles[i] == kProjectile)
            {
                if (m_kProjectiles[i].m_pProjectileBehaviour != null)
                {
                    // Update the projectile behaviour
                    m_kProjectiles[i].m_pProjectileBehaviour.UpdateBehaviour(fDelta);
                }

                break;
            }
        }
    }
}
