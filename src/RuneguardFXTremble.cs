/*
 * Plays a one-shot screen tremble that ramps in over TimeIn milliseconds and back out over
 * TimeOut, then disables itself. ExecuteFX starts the fade-in on a DeltaTimer, and each
 * OnRenderImage moves from fade-in to fade-out when the timer finishes, scales the peak Offset by
 * the timer's progress and blits through the shader. Speed and Offset are mirrored through the
 * ChangeValue statics as in the other effects, so code can set them for every instance.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RuneguardFXTremble : MonoBehaviour
{
    public static float ChangeValue = 0.0f;
    public static float ChangeValue2 = 0.0f;

    Shader m_kShader;
    Material m_kMaterial;
    float TimeX = 1.0f;
    [Range(0.0f, 100.0f)]
    public float Speed = 30.0f;
    [Range(0.0f, 0.03f)]
    public float Offset = 0.008f;

    [Range(0f, 1000f)]
    public float TimeIn = 200f; //!< fading in time (milliseconds)
    [Range(0f, 1000f)]
    public float TimeOut = 200f; //!< fading out time (milliseconds)

    private enum ETrembleFXState
    {
        TREMBLE_FX_IN,
        TREMBLE_FX_OUT,
        TREMBLE_FX_NONE
    }

    private bool m_bExecutingEffect = false;
    private DeltaTimer m_kFXTimer = null; //!< Timer to control fade-in/fade-out
    private ETrembleFXState m_eFXState = ETrembleFXState.TREMBLE_FX_NONE; //!< Controls current state of the effect.

    /// <summary>
    /// Offset actually sent to the shader this frame; Offset itself is the peak it ramps to.
    /// </summary>
    private float OffsetTemp = 0.0f;

    Material material
    {
        get
        {
            if (m_kMaterial == null)
            {
                m_kMaterial = new Material(m_kShader);
                m_kMaterial.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_kMaterial;
        }
    }

    /// <summary>
    /// Calls Start itself when the timer does not exist yet, so the effect can be triggered before
    /// Unity has run Start; the null guard in Start makes Unity's own later call do nothing.
    /// Calling it mid-effect restarts the fade-in timer.
    /// </summary>
    public void ExecuteFX()
    {
        if (m_kFXTimer == null)
        {
            Start();
        }
        m_bExecutingEffect = true;
        m_eFXState = ETrembleFXState.TREMBLE_FX_IN;
        m_kFXTimer.Start(TimeIn, false);
    }

    void Start()
    {
        if (m_kFXTimer == null)
        {
            ChangeValue = Speed;
            ChangeValue2 = Offset;
            m_kFXTimer = new DeltaTimer(false);
            m_kShader = Shader.Find("Runeguard/FX/Tremble");
            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
                return;
            }
        }
    }

    void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
    {
        // Phase changes are checked before the offset is computed, so the frame on which fade-in
        // ends already uses fade-out values; when fade-out ends the component disables itself.
        if (m_bExecutingEffect && m_kFXTimer.IsFinished())
        {
            if (m_eFXState == ETrembleFXState.TREMBLE_FX_IN)
            {
                m_eFXState = ETrembleFXState.TREMBLE_FX_OUT;
                m_kFXTimer.Start(TimeOut, false);
            }
            else if (m_eFXState == ETrembleFXState.TREMBLE_FX_OUT)
            {
                m_bExecutingEffect = false;
                enabled = false;
            }
        }

        if (m_bExecutingEffect)
        {
            if (m_eFXState == ETrembleFXState.TREMBLE_FX_IN)
            {             
                // With Offset 0.008, a timer delta of 0.5 gives 0.004 during fade-in, while a
                // delta of 0.25 in fade-out gives 0.75 * 0.008 = 0.006.
                OffsetTemp = m_kFXTimer.GetDelta(CustomEase.EaseType.linear_01) * Offset;
            }
            else if (m_eFXState == ETrembleFXState.TREMBLE_FX_OUT)
            {
                OffsetTemp = (1 - m_kFXTimer.GetDelta(CustomEase.EaseType.linear_01)) * Offset;
            }

            if (m_kShader != null)
            {
                TimeX += Time.deltaTime;
                // Unlike the other effects, the time resets to zero here rather than wrapping by
                // 100.
                if (TimeX > 100) TimeX = 0.0f;

                material.SetFloat("_TimeX", TimeX);
                material.SetFloat("_Value", Speed);
                material.SetFloat("_Value2", OffsetTemp);
                // Both _Value2 and _Value3 receive the same eased offset.
                material.SetFloat("_Value3", OffsetTemp);

                Graphics.Blit(sourceTexture, destTexture, material);
            }
            else
            {
                Graphics.Blit(sourceTexture, destTexture);
            }
        }
        else
        {
            Graphics.Blit(sourceTexture, destTexture);
        }
    }

    void OnValidate()
    {
        ChangeValue = Speed;
        ChangeValue2 = Offset;
    }
    void Update()
    {
        if (Application.isPlaying)
        {
            Speed = ChangeValue;
            Offset = ChangeValue2;
        }
    }
    void OnDisable()
    {
        if (m_kMaterial)
        {
            DestroyImmediate(m_kMaterial);
        }
    }
}
