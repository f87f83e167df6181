/*
 * Runs the camera's rendered frame through two materials built from shaders that Start finds by
 * name, and it also runs in edit mode. OnRenderImage writes the inspector values into both
 * materials, then blits through the first material, the second, and the first again. Inspector
 * values are mirrored into static fields and copied back every frame during play, so all instances
 * share the last edited settings.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RuneguardFXDepthOfField : MonoBehaviour {
	private Shader m_kShader;
	private Material m_kMaterial;

	private Shader m_kShader2;
	private Material m_kMaterial2;

	[Range(0.01f, 3.0f)] public float Power = 0.01f;
	[Range(0.0f, 1f)] public float Scale = 1;
	[Range(0.5f, 0)] public float Smoothness = 0.5f;

	[Range(2, 10)] public float DistanceMin = 4.0f;
	[Range(20, 60)] public float DistanceEncoded = 30.0f;

	public bool Visualize = false;

	/// <summary>
	/// Static, so one copy is shared by every instance of the component, and Update copies it back
	/// into each instance.
	/// </summary>
	public static float s_fChangeValue;
	public static float s_fChangeValue2;
	public static float s_fChangeValue3;
	public static float s_fChangeValue4;
	public static float s_fChangeValue5; 
	public static bool s_fChangeValue6;

    /// <summary>
    /// Creates the material on first use from m_kShader, so it needs Start to have set the shader.
    /// HideAndDontSave keeps it out of the scene, which is why OnDisable destroys it.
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

    Material material2
    {
        get
        {
            if (m_kMaterial2 == null)
            {
                m_kMaterial2 = new Material(m_kShader2);
                m_kMaterial2.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_kMaterial2;
        }
    }
	



    void Start()
    {
		s_fChangeValue = Power;
		s_fChangeValue2 = Scale;
		s_fChangeValue3 = Smoothness;
		s_fChangeValue4 = DistanceMin;
		s_fChangeValue5 = DistanceEncoded;
		s_fChangeValue6 = Visualize;

        m_kShader = Shader.Find("Runeguard/FX/DepthOfFieldH");
        m_kShader2 = Shader.Find("Runeguard/FX/DepthOfFieldV");

        // Disable if we don't support image effects
        if (!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }
    }

    void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
    {
        // If either shader lookup failed, the frame passes through unchanged.
        if (m_kShader != null && m_kShader2 != null)
        {
            material.SetFloat("_FXPower", Power);
            material.SetFloat("_FXScale", Scale);
            material.SetFloat("_FXSmoothness", Smoothness);

            material2.SetFloat("_FXPower", Power);
            material2.SetFloat("_FXScale", Scale);
            material2.SetFloat("_FXSmoothness", Smoothness);
			if(Visualize == true) {
				material.SetFloat("_FXVisualize", 1.0f);
				material2.SetFloat("_FXVisualize", 1.0f);
			}
			else {
				material.SetFloat("_FXVisualize", 0.0f);
				material2.SetFloat("_FXVisualize", 0.0f);
			}

            RenderTexture blurred = RenderTexture.GetTemporary(sourceTexture.width, sourceTexture.height);
            Graphics.Blit(sourceTexture, blurred, material);

			RenderTexture blurred2 = RenderTexture.GetTemporary(sourceTexture.width, sourceTexture.height);
            Graphics.Blit(blurred, blurred2, material2);
            // The first temporary can go back to the pool now, because only blurred2 feeds the
            // final pass.
            RenderTexture.ReleaseTemporary(blurred);


            // This last pass reuses the first material with the same values.
            Graphics.Blit(blurred2, destTexture, material);
            RenderTexture.ReleaseTemporary(blurred2);
        }
        else
        {
            Graphics.Blit(sourceTexture, destTexture);
        }
    }

	void OnValidate() {
		s_fChangeValue = Power;
		s_fChangeValue2 = Scale;
		s_fChangeValue3 = Smoothness;
		s_fChangeValue4 = DistanceMin;
		s_fChangeValue5 = DistanceEncoded;
		s_fChangeValue6 = Visualize;
	}

	void Update() {
		// Only in play mode, so edit-mode inspector changes are not overwritten by the static
		// copies.
		if(Application.isPlaying) {
			Power = s_fChangeValue;
			Scale = s_fChangeValue2;
			Smoothness = s_fChangeValue3;
			DistanceMin = s_fChangeValue4;
			DistanceEncoded = s_fChangeValue5;
			Visualize = s_fChangeValue6;
		}
	}

	void OnDisable()
	{
		// Unity's null check is false for a destroyed material, so the getters make a new one when
		// the component is enabled again.
		if (m_kMaterial)
			DestroyImmediate(m_kMaterial);

		if (m_kMaterial2)
			DestroyImmediate(m_kMaterial2);
	}


}
