/*
 * Doubles the incoming texture's width and height by blitting it into a cached render texture.
 */
using UnityEngine;

public class Upsample : IPostProcess
{
    /// <summary>
    /// Reused between calls and replaced only when the doubled size changes.
    /// </summary>
    RenderTexture returnValue;
    public override RenderTexture Blit(Texture a)
    {
        if (returnValue == null || returnValue.width != a.width * 2 || returnValue.height != a.height * 2)
            returnValue = new RenderTexture(a.width * 2, a.height * 2, 24);
        Graphics.Blit(a, returnValue);
        return returnValue;
    }
}
