using UnityEngine;
using SimpleJSON;

/// <summary>
/// 
/// Class AEEffectTrail.
/// AEEffectTrail
/// 
/// </summary>
public class AEEffectTrail : IAEEffect
{
    private AETrailsController m_pTrailsController;                             // Info of which game object controls the trails
    private AETrailsController.AETrail m_kRelatedTrail = null;                  // Info of the part

    /// <summary>
    /// Initializes a new instance of the <see cref="AEEffectTrail"/> class.
    /// </summary>
    public AEEffectTrail()
    {
    }

    /// <summary>
    /// Override for GetEffectName.
    /// </summary>
    public override string GetEffectName
    {
        get
        {
            return "AEEffectTrail";
        }
    }

    /// <summary>
    /// Runs once, so each pass adds a single trail rather than one per frame.
    /// </summary>
    public override bool IsExecuteOnce
    {
        get { return true; }
    }

    /// <summary>
    /// Configures the internals.
    /// </summary>
    public override void ConfigureInternals()
    {
        // Gets the reference to the effect controller
        m_pTrailsController = m_kAffectedGO.transform.GetComponent<AETrailsController>();
    }

    /// <summary>
    /// Resets effect data.
    /// </summary>
    public override void ResetEffect()
    {
        // Checks if trail is not null
        if (m_kRelatedTrail != null)
        {
            // Closes the trail
            if (m_pTrailsController != null)
            {
                m_pTrailsController.RemoveTrail(m_kRelatedTrail);
            }

            // Closes the trail wrapper
            m_kRelatedTrail = null;
        }
    }

    /// <summary>
    /// Updates the event sending pTargetGO.
    /// </summary>
    /// <param name="pTargetGO">The target game object to use in case is necessary.</param>
    public override void UpdateEvent(GameObject pTargetGO)
    {        
        // Processes the related event
        string strTrailSelected = (string)m_kEventJSONData["TrailSelected"];
        string strTrailPath = (string)m_kEventJSONData["TrailPath"];

        // Checks data for both
        if ((strTrailSelected != null && strTrailSelected.Length > 0) &&
            (strTrailPath != null && strTrailPath.Length > 0) &&
            m_pTrailsController != null)
        {
            // Process the trail
            string strTrailInitPoint = (string)m_kEventJSONData["TrailInitPoint"];
            // Both trail points are read without a null check, so a missing field throws on Length
            // below.
            string strTrailEndPoint = (string)m_kEventJSONData["TrailEndPoint"];

            // Process the full data
            if(strTrailInitPoint.Length > 0 && strTrailEndPoint.Length > 0 &&
               strTrailInitPoint.CompareTo("UNKNOWN") != 0 && strTrailEndPoint.CompareTo("UNKNOWN") != 0)
            {
                // The full prefab path is the folder followed by the selected trail name.
                string strTrailFullPath = strTrailPath + strTrailSelected;

                // Seems data is valid to create the new trail
                m_kRelatedTrail = m_pTrailsController.AddTrail(
                    m_kAffectedGO,
                    strTrailFullPath,
                    strTrailInitPoint,
                    strTrailEndPoint);
            }
        }
    }
}
