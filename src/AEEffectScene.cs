using UnityEngine;
using SimpleJSON;

/// <summary>
/// 
/// Class AEEffectScene.
/// AEEffectScene
/// 
/// </summary>
public class AEEffectScene : IAEEffect
{
    private AESceneEffectsController m_pSceneEffectsController;                 // Info of which game object controls the scene effects
    private AESceneEffectsController.AESceneEffect m_kRelatedSceneEffect;       // Info of the scene effect
    /// <summary>
    /// Keeps creation to one attempt per run even when the chance roll fails and no effect exists.
    /// </summary>
    private bool m_bTriedToCreate;                                              // Flag of tried to create (Important to just try one time)

    /// <summary>
    /// Initializes a new instance of the <see cref="AEEffectScene"/> class.
    /// </summary>
    public AEEffectScene()
    {
    }

    /// <summary>
    /// Override for GetEffectName.
    /// </summary>
    public override string GetEffectName
    {
        get
        {
            return "AEEffectScene";
        }
    }

    public override bool IsExecuteOnce
    {
        get { return false; }
    }

    /// <summary>
    /// Configures the internals.
    /// </summary>
    public override void ConfigureInternals()
    {
        // Gets the reference to the effect controller
        m_pSceneEffectsController = m_kAffectedGO.transform.GetComponent<AESceneEffectsController>();

        // Resets the boolean flag
        m_bTriedToCreate = false;
    }

    /// <summary>
    /// Resets effect data.
    /// </summary>
    public override void ResetEffect()
    {
        // Checks if scene effect is not null
        if (m_kRelatedSceneEffect != null)
        {
            // Closes the scene effect
            if (m_pSceneEffectsController != null)
            {
                m_pSceneEffectsController.RemoveSceneEffect(m_kRelatedSceneEffect);
            }

            // Closes the scene effect wrapper
            m_kRelatedSceneEffect = null;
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
        double fEventCurrentTime = m_kEventsController.m_fCurrentActionsTime - fEventStarting;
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

        // Checks if the scene effect has not been created
        if (m_kRelatedSceneEffect == null && m_bTriedToCreate == false)
        {
            // Checks the percent to create the scene effect
            if (fEventPercent < 0.95f)
            {
                // A chance in the 0 to 1 range; a missing value reads as 0, which almost never
                // passes the roll.
                float fEventSceneEffectProbability = m_kEventJSONData["SceneEffectProbability"].AsFloat;

                // Processes the related event
                string strSceneEffectSelected = (string)m_kEventJSONData["SceneEffectSelected"];

                // Checks data for both
                if ((strSceneEffectSelected != null && strSceneEffectSelected.Length > 0) &&
                    m_pSceneEffectsController != null)
                {
                    bool bCanBeApplied = true;

                    // Only the scene interaction effect is subject to the chance roll; every other
                    // effect is always applied.
                    if (strSceneEffectSelected.CompareTo("SCENE_INTERACTION") == 0)
                    {
                        // Random.value is in 0 to 1, so a chance of 0.3 fails about 70 percent of
                        // the time.
                        if (Random.value > fEventSceneEffectProbability)
                        {
                            bCanBeApplied = false;
                        }
                    }

                    if (bCanBeApplied)
                    {
                        // Seems data is valid to create the new scene effect
                        m_kRelatedSceneEffect = m_pSceneEffectsController.AddSceneEffect(
                            strSceneEffectSelected,
                            m_kAssignedEvent.GetDurationTimeProcessed());
                    }
                }

                // Sets the flag
                m_bTriedToCreate = true;
            }
        }

        // Checks if scene effect is not null
        if (m_pSceneEffectsController != null && m_kRelatedSceneEffect != null)
        {
            // Updates the attached scene effect
            m_pSceneEffectsController.UpdateSceneEffect(m_kRelatedSceneEffect, fEventPercent);
        }
    }
}
