using UnityEngine;
using SimpleJSON;

/// <summary>
/// 
/// Class AEEffectSound.
/// AEEffectSound
/// 
/// </summary>
public class AEEffectSound : IAEEffect
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AEEffectSound"/> class.
    /// </summary>
    public AEEffectSound()
    {
    }

    /// <summary>
    /// Override for GetEffectName.
    /// </summary>
    public override string GetEffectName
    {
        get
        {
            return "AEEffectSound";
        }
    }

    /// <summary>
    /// Runs once per pass, so a sound does not replay on every frame of its event.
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
    }

    /// <summary>
    /// Resets effect data.
    /// </summary>
    public override void ResetEffect()
    {
    }

    /// <summary>
    /// Updates the event sending pTargetGO.
    /// </summary>
    /// <param name="pTargetGO">The target game object to use in case is necessary.</param>
    public override void UpdateEvent(GameObject pTargetGO)
    {
        bool bSoundFromModel = m_kEventJSONData["SoundFromModel"].AsBool;
        string strSoundSelected = (string)m_kEventJSONData["SoundSelected"];

        // An empty or missing sound name plays nothing.
        if (strSoundSelected != null && strSoundSelected.Length > 0)
        {
            // Both branches play the same sound without a loop; the model flag does not change the
            // call.
            if (bSoundFromModel)
            {
                GameAudioManager.SharedInstance.PlaySound(strSoundSelected, false);
            }
            else
            {
                GameAudioManager.SharedInstance.PlaySound(strSoundSelected, false);
            }            
        }
    }
}
