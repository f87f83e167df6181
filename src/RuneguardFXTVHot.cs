/*
 * Applies a full-screen animated distortion image effect driven by twelve tunable values, in edit
 * and play mode. Each value has a matching static field: Start and OnValidate copy the inspector
 * values out to the statics, and Update in play mode copies them back, so writing a static changes
 * the effect on every instance at once. OnRenderImage pushes the current values and an accumulated
 * time to the material each frame and blits through it, or copies the image unchanged when the
 * shader was not found.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RuneguardFXTVHot : MonoBehaviour
{
    /// <summary>
    /// Statics pair by position with the fields below: s_fChangeValue is Speed, s_fChangeValue2 is
    /// SpeedX, and so on through s_fChangeValue12 for WaveSpeed; Start, OnValidate and Update must
    /// all keep the same pairing.
    /// </summary>
    public static float s_fChangeValue = 0.0f;
    public static float s_fChangeValue2 = 0.0f;
    public static float s_fChangeValue3 = 0.0f;
    public static float s_fChangeValue4 = 0.0f;
    public static float s_fChangeValue5 = 0.0f;
    public static float s_fChangeValue6 = 0.0f;
    public static float s_fChangeValue7 = 0.0f;
    public static float s_fChangeValue8 = 0.0f;
    public static float s_fChangeValue9 = 0.0f;
    public static float s_fChangeValue10 = 0.0f;
    public static float s_fChangeValue11 = 0.0f;
    public static float s_fChangeValue12 = 0.0f;

    Shader m_kShader;
    Material m_kMaterial;
    /// <summary>
    /// Accumulated effect time sent as _TimeX; it starts at 1 and wraps back below 100.
    /// </summary>
    float TimeX = 1.0f;

	[Range(0.001f, 1.0f)]
    public float Speed = 0.2f;
	[Range(0.001f, 1.0f)]
    public float SpeedX = 0.3f;
	[Range(0.001f, 1.0f)]
    public float SpeedY = 0.3f;
	[Range(1.0f, 10.0f)]
    public float Intensity = 3.0f;
	[Range(1.0f, 10.0f)]
    public float Frequency = 4.0f;
	[Range(1.0f, 17.0f)]
    public float Angle = 7.0f;
	[Range(1.0f, 100.0f)]
    public float Delta = 20.0f;
	/// <summary>
	/// Intence is a separate parameter from Intensity, and each is sent to its own shader property.
	/// </summary>
	[Range(10.0f, 1000.0f)]
    public float Intence = 400.0f;
	[Range(0.01f, 1.0f)]
    public float Emboss = 0.3f;
	[Range(0.001f, 3.0f)]
    public float HeightScale = 0.5f;
    [Range(0.001f, 2.0f)]
    public float NoiseScale = 0.02f;
	[Range(0.01f, 10.0f)]
    public float WaveSpeed = 2.5f;
	
	/// <summary>
	/// Built lazily from m_kShader, so it must not be read before Start has looked the shader up;
	/// the null check in OnRenderImage guards this.
	/// </summary>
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

    void Start()
    {
        s_fChangeValue = Speed;
        s_fChangeValue2 = SpeedX;
        s_fChangeValue3 = SpeedY;
        s_fChangeValue4 = Intensity;
        s_fChangeValue5 = Frequency;
        s_fChangeValue6 = Angle;
        s_fChangeValue7 = Delta; 
        s_fChangeValue8 = Intence;
        s_fChangeValue9 = Emboss;
        s_fChangeValue10 = HeightScale;
        s_fChangeValue11 = NoiseScale;
        s_fChangeValue12 = WaveSpeed;
        // The shader is looked up before the support check; if image effects are unsupported the
        // component disables itself, so OnRenderImage stops being called.
        m_kShader = Shader.Find("Runeguard/FX/TVHot");
        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }
    }

    void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
    {
        if (m_kShader != null)
        {
            TimeX += Time.deltaTime;
            // Subtracting 100 keeps the time continuous across the wrap, e.g. 100.02 becomes 0.02.
            if (TimeX > 100) TimeX -= 100;

            material.SetFloat("_TimeX", TimeX);
            material.SetFloat("_Speed", Speed);
            material.SetFloat("_SpeedX", SpeedX);
            material.SetFloat("_SpeedY", SpeedY);
            material.SetFloat("_Intensity", Intensity);
            material.SetFloat("_Frequency", Frequency);
            material.SetFloat("_Angle", Angle);
            material.SetFloat("_Delta", Delta);
            material.SetFloat("_Intence", Intence);
            material.SetFloat("_Emboss", Emboss);
            material.SetFloat("_HeightScale", HeightScale);
            material.SetFloat("_NoiseScale", NoiseScale);
            material.SetFloat("_WaveSpeed", WaveSpeed);

            Graphics.Blit(sourceTexture, destTexture, material);
        }
        else
        {
            Graphics.Blit(sourceTexture, destTexture);
        }
    }
	
	void OnValidate()
    {
		s_fChangeValue = Speed;
        s_fChangeValue2 = SpeedX;
        s_fChangeValue3 = SpeedY;
        s_fChangeValue4 = Intensity;
        s_fChangeValue5 = Frequency;
        s_fChangeValue6 = Angle;
        s_fChangeValue7 = Delta; 
        s_fChangeValue8 = Intence;
        s_fChangeValue9 = Emboss;
        s_fChangeValue10 = HeightScale;
        s_fChangeValue11 = NoiseScale;
        s_fChangeValue12 = WaveSpeed;
    }
	/// <summary>
	/// Runs only in play mode, so inspector edits made in edit mode are not overwritten; with
	/// several instances, the last one to Start or validate sets the values all of them use.
	/// </summary>
	void Update()
    {
		if (Application.isPlaying)
		{
			Speed = s_fChangeValue;
            SpeedX = s_fChangeValue2;
            SpeedY = s_fChangeValue3;
            Intensity = s_fChangeValue4;
            Frequency = s_fChangeValue5;
            Angle = s_fChangeValue6;
            Delta = s_fChangeValue7;
            Intence = s_fChangeValue8;
            Emboss = s_fChangeValue9;
            HeightScale = s_fChangeValue10;
            NoiseScale = s_fChangeValue11;
            WaveSpeed = s_fChangeValue12;
		}
    }
    /// <summary>
    /// Destroys the hidden material, since HideAndDontSave objects are not unloaded with the scene;
    /// the material getter recreates it if the component is enabled again.
    /// </summary>
    void OnDisable()
    {
        if (m_kMaterial)
        {
            DestroyImmediate(m_kMaterial);
        }
    }
}
