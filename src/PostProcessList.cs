/*
 * Runs a camera's image through a chain of post-process steps chosen in the inspector. RefreshList
 * turns the enum list into step instances, and OnRenderImage passes each step's output to the next
 * before blitting the last result to the screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class PostProcessList : MonoBehaviour
{
    public enum EPostProcess
    {
        Downsample,
        Upsample,
        Blur
    }
    [HideInInspector]
    public RenderTexture m_kInputTexture;

    /// <summary>
    /// Order here is the order the steps run in.
    /// </summary>
    public List<EPostProcess> m_PostProcessesEnum = new List<EPostProcess>();
    
    List<IPostProcess> m_vPostProcesses = new List<IPostProcess>();

    void Awake()
    {
        RefreshList();
    }


    /// <summary>
    /// Must be called again after m_PostProcessesEnum changes, since only Awake calls it; enum
    /// values with no matching case are skipped.
    /// </summary>
    public void RefreshList()
    {
        m_vPostProcesses.Clear();
        for(int i = 0; i < m_PostProcessesEnum.Count; i++)
        {
            IPostProcess pp = null;
            switch (m_PostProcessesEnum[i])
            {
                case EPostProcess.Downsample:
                    pp = new Downsample();
                    break;
                case EPostProcess.Blur:
                    pp = new PostProcessBlur();
                    break;
                case EPostProcess.Upsample:
                    pp = new Upsample();
                    break;
            }
            if (pp != null)
                m_vPostProcesses.Add(pp);
        }
    }
    void OnEnable()
    {
    }
    void OnDisable()
    {
    }


    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // A Downsample, Blur, Upsample chain on 1920 by 1080 gives 960 by 540, 960 by 540, then
        // 1920 by 1080.
        RenderTexture result = source;

        for (int i = 0; i < m_vPostProcesses.Count; i++)
        {
            IPostProcess pp = m_vPostProcesses[i];
            if (pp != null)
            {
                RenderTexture old = result;
                result = pp.Blit(old);
                // Exposes the latest step output to other code.
                m_kInputTexture = result;
                // The previous texture, including the camera source on the first step, is not
                // needed once the step has read it.
                old.DiscardContents();
            }
        }
        
        Graphics.Blit(result, destination);
        result.DiscardContents();
    }
}
