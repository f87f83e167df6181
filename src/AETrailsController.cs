/*
 * Spawns weapon-trail prefabs under a given object and ties their two ends to named bones found
 * below that object's "Model" child. Trails are torn down in two steps: RemoveTrail starts a
 * smooth fade and flags the trail, then Update destroys the instance once the trail reports that
 * its fade has finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;
using Xft;

public class AETrailsController : MonoBehaviour
{
    public class AETrail
    {
        public AETrail()
        {
            m_kTrailGO = null; 
            m_kTrailScript = null;
            m_bNeedToBeDestroyed = false;
        }

        public string m_strTrailPath;
        public GameObject m_kTrailGO;
        public XWeaponTrail m_kTrailScript;
        public bool m_bNeedToBeDestroyed;
    }

    List<AETrail> m_kTrails;

    /// <summary>
    /// A null or empty bundleID loads from Resources; otherwise the asset comes from the asset
    /// bundle with that ID. The result is null if the asset is not a GameObject.
    /// </summary>
    public static GameObject LoadTrailGO(string strTrailPath, string bundleID)
    {
        if ( string.IsNullOrEmpty(bundleID)  )
            return Resources.Load(strTrailPath) as GameObject;

        return AssetBundleManagerImpl.Instance.LoadAsset(bundleID, strTrailPath) as GameObject;
    }

    /// <summary>
    /// Always loads from Resources, since it passes an empty bundle ID. The instance is parented to
    /// kTrailParent, and the first XWeaponTrail among its children gets the two end points; null
    /// ends are passed through unchanged.
    /// </summary>
    private AETrail CreateTrail(GameObject kTrailParent, string strTrailPath, Transform kBoneInitPoint = null, Transform kBoneEndPoint = null)
    {
        UnityEngine.Object kTrailGO = LoadTrailGO(strTrailPath, string.Empty);
        if (kTrailGO != null)
        {
            AETrail kTrail = new AETrail();
			kTrail.m_strTrailPath = strTrailPath;
            kTrail.m_kTrailGO = Instantiate(kTrailGO) as GameObject;
            kTrail.m_kTrailGO.transform.SetParent(kTrailParent.transform);
			kTrail.m_kTrailScript = kTrail.m_kTrailGO.GetComponentInChildren<XWeaponTrail>();
			if(kTrail.m_kTrailScript != null)
			{
				kTrail.m_kTrailScript.PointStart = kBoneInitPoint;
				kTrail.m_kTrailScript.PointEnd = kBoneEndPoint;
			}

            return kTrail;
        }

        return null;
    }

	/// <summary>
	/// Bone names are looked up with Transform.Find under the parent's "Model" child, so a path
	/// such as "Arm/Hand" works. An empty name, a missing Model child or an unknown bone leaves
	/// that end null.
	/// </summary>
	public AETrail AddTrail(GameObject kTrailParent, String strTrailPath, String strBoneInitPoint = "", String strBoneEndPoint = "")
    {
        Transform kBonePointStart = null;

		if (strBoneInitPoint.Length > 0) 
		{
			Transform kModelTransform = kTrailParent.transform.Find("Model");

			if (kModelTransform) 
			{
				Transform kTransformPointStart = kModelTransform.Find(strBoneInitPoint);

				if (kTransformPointStart) 
				{
					kBonePointStart = kTransformPointStart;
				}
			}
		}

        Transform kBonePointEnd = null;

		if (strBoneEndPoint.Length > 0) 
		{
            Transform kModelTransform = kTrailParent.transform.Find("Model");

			if (kModelTransform) 
			{
				Transform kTransformPointEnd = kModelTransform.Find(strBoneEndPoint);

				if (kTransformPointEnd) 
				{
					kBonePointEnd = kTransformPointEnd;
				}
			}
		}

		AETrail kTrail = CreateTrail(kTrailParent, strTrailPath, kBonePointStart, kBonePointEnd);

        this.m_kTrails.Add(kTrail);

        return kTrail;
    }

    /// <summary>
    /// Matches by reference and acts on the first match only; trails whose instance is already gone
    /// are ignored.
    /// </summary>
    public void RemoveTrail(AETrail kTrail)
    {
        for (int i = 0; i < m_kTrails.Count; ++i)
        {
            if (m_kTrails[i] == kTrail && m_kTrails[i].m_kTrailGO != null)
            {
                m_kTrails[i].m_kTrailScript.StopSmoothly(0.3f);
                m_kTrails[i].m_bNeedToBeDestroyed = true;

                break;
            }
        }
    }

    void Awake()
    {
        m_kTrails = new List<AETrail>();
    }

    /// <summary>
    /// Iterates backwards so that RemoveAt does not skip the next entry.
    /// </summary>
    void Update()
    {
        for (int i = m_kTrails.Count - 1; i >= 0; --i)
        {
            if (m_kTrails[i] != null && m_kTrails[i].m_bNeedToBeDestroyed && m_kTrails[i].m_kTrailScript.m_bFadeFinished)
            {
                Destroy(m_kTrails[i].m_kTrailGO);

                m_kTrails.RemoveAt(i);
            }
        }
    }


}
