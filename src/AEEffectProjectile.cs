using UnityEngine;
using SimpleJSON;
using System.Globalization;

/// <summary>
/// 
/// Class AEEffectProjectile.
/// AEEffectProjectile
/// 
/// </summary>
public class AEEffectProjectile : IAEEffect
{
    private AEProjectilesController m_pProjectilesController;                   // Info of which game object controls the projectiles
    private AEProjectilesController.AEProjectile m_kRelatedProjectile;          // Info of the projectile
    private bool m_bTriedToCreate;                                              // Flag of tried to create (Important to just try one time)

    private bool m_bIsPopupModel;
    private string mLayer;

    public AEEffectProjectile()
    {
    }

    /// <summary>
    /// Override for GetEffectName.
    /// </summary>
    public override string GetEffectName
    {
        get
        {
            return "AEEffectProjectile";
        }
    }

    public override bool IsExecuteOnce
    {
        get { return false; }
    }

    public bool IsPopupModel
    {
        set { m_bIsPopupModel = value; }
    }

    public string Layer
    {
        set { mLayer = value; }

    }

    /// <summary>
    /// Configures the internals.
    /// </summary>
    public override void ConfigureInternals()
    {
        // Gets the reference to the effect controller
        m_pProjectilesController = m_kAffectedGO.transform.GetComponent<AEProjectilesController>();

        // Resets the boolean flag
        m_bTriedToCreate = false;
    }

    /// <summary>
    /// Resets effect data.
    /// </summary>
    public override void ResetEffect()
    {
        // Checks if projectile is not null
        if (m_kRelatedProjectile != null)
        {
            // Closes the projectile
            if(m_pProjectilesController != null)
            {
                // Drives the projectile to its final state before removal, so it ends where a
                // finished flight would leave it.
                m_pProjectilesController.UpdateProjectile(m_kRelatedProjectile, 1f);
                m_pProjectilesController.RemoveProjectile(m_kRelatedProjectile);
            }

            // Closes the part
            m_kRelatedProjectile = null;
            // Clearing the flag lets the next pass through the timeline create a fresh projectile.
            m_bTriedToCreate = false;
        }
    }

    /// <summary>
    /// Updates the event sending pTargetGO.
    /// </summary>
    /// <param name="pTargetGO">The target game object to use in case is necessary.</param>
    public override void UpdateEvent(GameObject pTargetGO)
    {
        // Receives params to use in calculations
        double fEventStarting = m_kAssignedEvent.GetStartingTimeProcessed();
        // Time is measured from the event's processed start, so a value before the start gives a
        // negative percent that the clamp below raises to zero.
        double fEventCurrentTime = m_kEventsController.m_fCurrentActionsTime - fEventStarting;
        // Percent is elapsed time over processed duration; for example 0.3 into a 1.2 long event
        // gives 0.25.
        float fEventPercent = (float)(fEventCurrentTime / m_kAssignedEvent.GetDurationTimeProcessed());

        // Percent Fix Min
        if (fEventPercent < 0f)
        {
            fEventPercent = 0f;
        }

        // Percent Fix Max
        if (fEventPercent > 1f)
        {
            fEventPercent = 1f;
        }

        // Checks if the projectile has not been created
        if(m_kRelatedProjectile == null && m_bTriedToCreate == false)
        {
            // Checks the percent to create the projectile
            if (fEventPercent < 0.95f)
            {
                // Processes the related event
                string strProjectileSelected = (string)m_kEventJSONData["ProjectileSelected"];
                // The full prefab path is this folder followed by the selected name, so both must
                // be non-empty.
                string strProjectilePath = (string)m_kEventJSONData["ProjectilePath"];

                // Checks data for both
                if ((strProjectileSelected != null && strProjectileSelected.Length > 0) &&
                    (strProjectilePath != null && strProjectilePath.Length > 0) &&
                    m_pProjectilesController != null)
                {
                    // Process the bone (if applies)
                    bool bIsBonesOrigin = m_kEventJSONData["IsBonesOrigin"].AsBool;
                    string strOriginBoneName = string.Empty;

                    if (bIsBonesOrigin)
                    {
                        strOriginBoneName = (string)m_kEventJSONData["SelectedBone"];
                    }

                    // Process the full data
                    string strProjectileFullPath = strProjectilePath + strProjectileSelected;
                    // The offset is expected as three comma-separated floats, for example
                    // "0,1.5,0"; fewer parts or a missing value throws here.
                    string strProjectileOffset = (string)m_kEventJSONData["ProjectileOffset"];
                    string[] strProjectileOffsetSplits = strProjectileOffset.Split(',');
                    Vector3 fOffset = new Vector3(
                        float.Parse(strProjectileOffsetSplits[0], CultureInfo.InvariantCulture),
                        float.Parse(strProjectileOffsetSplits[1], CultureInfo.InvariantCulture),
                        float.Parse(strProjectileOffsetSplits[2], CultureInfo.InvariantCulture));

                    // Seems data is valid to create the new projectile
                    m_kRelatedProjectile = m_pProjectilesController.AddProjectile(
                        m_kAffectedGO,
                        strProjectileFullPath,
                        fOffset,
                        strOriginBoneName);

                    // Checks if the projectile ie not null
                    if(m_kRelatedProjectile != null)
                    {
                        // Popup models are drawn on a separate canvas, so the projectile takes the
                        // given layer and canvas shaders before it flies.
                        if (m_bIsPopupModel)
                        {
                            UIUtils.setLayer(m_kRelatedProjectile.m_kProjectileGO, mLayer);
                            UIUtils.SetShadersForCanvas3D(m_kRelatedProjectile.m_kProjectileGO);
                        }

                        // The behaviour gets the target for this pass, so a repeater that switches
                        // targets gives each new projectile its own destination.
                        m_kRelatedProjectile.SetProjectileBehaviour("AEProjectileBehaviourAnim", pTargetGO, this);
                    }
                }                

                // Sets the flag
                m_bTriedToCreate = true;
            }
        }                       

        // Checks if projectile is not null
        if (m_kRelatedProjectile != null && m_pProjectilesController != null)
        {
            // Updates the attached projectile
            m_pProjectilesController.UpdateProjectile(m_kRelatedProjectile, fEventPercent);
        }
    }
}
