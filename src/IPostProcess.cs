/*
 * Base type for post-process steps that turn one texture into another.
 */
using UnityEngine;

public abstract class IPostProcess
{
    /// <summary>
    /// Material a step may load and blit through.
    /// </summary>
    protected Material m_kMaterial;
    public abstract RenderTexture Blit(Texture a);
};
