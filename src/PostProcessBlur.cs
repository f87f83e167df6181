/*
 * Blurs a texture into a same-sized cached render texture through a material loaded from
 * Resources.
 */
using UnityEngine;

public class PostProcessBlur : IPostProcess
{
    RenderTexture returnValue;
    public override RenderTexture Blit(Texture a)
    {
        if (returnValue == null || returnValue.width != a.width || returnValue.height != a.height)
            returnValue = new RenderTexture(a.width, a.height, 24);
        if (m_kMaterial == null)
            m_kMaterial = Resources.Load<Material>("Shaders/PostProcess/Materials/BlurMaterial");
        Graphics.Blit(a, returnValue, m_kMaterial);
        return returnValue;
    }
}
