/*
 * Applies a full-screen grain image effect to the camera it sits on, in edit mode as well as play
 * mode. Strength is mirrored through a static field: Start and OnValidate write the inspector
 * value into it, and Update in play mode copies it back, so code that sets s_fChangeValue drives
 * every instance of the effect.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RuneguardFXTVGrain : MonoBehaviour
{
    public static float s_fChangeValue = 0.0f;
    Shader m_kShader;
    Material m_kMaterial;
    Vector4 ScreenResolution;
    float TimeX = 1.0f;

	[Range(-30.0f, 30.0f)]
    public float Strength = 5.0f;
	
	/// <summary>
	/// Built on first use from the shader found in Start and hidden from the scene; OnDisable
	/// destroys it and a later access builds a new one.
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
        s_fChangeValue = Strength;
        m_kShader = Shader.Find("Runeguard/FX/TVGrain");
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
            // Subtracting 100 keeps the time continuous across the wrap, e.g. 99.99 plus 0.02
            // becomes 0.01.
            if (TimeX > 100) TimeX -= 100;

            material.SetFloat("_TimeX", TimeX);
            material.SetFloat("_Strength", Strength);
      
            Graphics.Blit(sourceTexture, destTexture, material);
        }
        else
        {
            Graphics.Blit(sourceTexture, destTexture);
        }
    }
	
	void OnValidate()
    {
        s_fChangeValue = Strength;
    }
	void Update()
    {
		if (Application.isPlaying)
		{
			Strength = s_fChangeValue;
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
