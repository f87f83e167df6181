/*
 * Halves the incoming texture's width and height (integer division, so 1921 becomes 960) by
 * blitting it into a cached render texture.
 */
using UnityEngine;

public class Downsample : IPostProcess
{
    /// <summary>
    /// Output texture reused between calls and replaced only when the input size changes.
    /// </summary>
    RenderTexture returnValue;
    public override RenderTexture Blit(Texture a)
    {
        if (returnValue == null || returnValue.width != a.width / 2 || returnValue.height != a.height / 2)
            returnValue = new RenderTexture(a.width / 2, a.height / 2, 24);
        Graphics.Blit(a, returnValue);
        return returnValue;
    }
}
