/*
 * Applies a full-screen circular mask image effect whose size, edge smoothness and scale come from
 * three inspector values. Start and OnValidate copy those values into the static fields and Update
 * in play mode copies them back, so writing s_fChangeValue, s_fChangeValue2 or s_fChangeValue3
 * changes Size, Smooth or Scale on every instance.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RuneguardFXTVScreenCircle : MonoBehaviour 
{
    public static float s_fChangeValue = 0.0f;
    public static float s_fChangeValue2 = 0.0f;
    public static float s_fChangeValue3 = 0.0f;

    Shader m_kShader;
    Material m_kMaterial;
	
	[Range(0.0f, 1.5f)]
    public float Size = 0.55f;
	[Range(0.01f, 0.6f)]
    public float Smooth = 0.01f;
	[Range(0.0f, 1.0f)]
    public float Scale = 1.0f;
	
	/// <summary>
	/// Created on first access from the shader found in Start and destroyed in OnDisable.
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
        s_fChangeValue = Size;
        s_fChangeValue2 = Smooth;
        s_fChangeValue3 = Scale;
        m_kShader = Shader.Find("Runeguard/FX/TVScreenCircle");
        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }
    }

    /// <summary>
    /// Unlike the timed effects this one sends no time value, so the output depends only on the
    /// three parameters; without the shader the frame is copied unchanged.
    /// </summary>
    void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
    {
        if (m_kShader != null)
        {
            material.SetFloat("_FXSize", Size);
            material.SetFloat("_FXSmooth", Smooth);
            material.SetFloat("_FXScale", Scale);
            Graphics.Blit(sourceTexture, destTexture, material);
        }
        else
        {
            Graphics.Blit(sourceTexture, destTexture);
        }
    }

	void OnValidate()
    {
        s_fChangeValue = Size;
        s_fChangeValue2 = Smooth;
        s_fChangeValue3 = Scale;
    }
	void Update()
    {
		if (Application.isPlaying)
		{
			Size = s_fChangeValue;
			Smooth = s_fChangeValue2;
			Scale = s_fChangeValue3;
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
