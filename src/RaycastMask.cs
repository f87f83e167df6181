/*
 * Makes clicks on a UI Image register only where the sprite's pixel under the pointer has nonzero
 * alpha. It maps the screen point into the rect, then onto a texel of the sprite's texture,
 * handling Sliced and Simple image types, and reads that pixel.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]

public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter {
	private Image _image;
	private Sprite _sprite;

	void Start () {
		_image = GetComponent<Image>();
	}

	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		//Retrieve local mouse position, this is dependent on scale and rotation
		_sprite = _image.sprite;

	    RectTransform wrt = transform as RectTransform; 
		var local = new Vector2();
		RectTransformUtility.ScreenPointToLocalPointInRectangle( transform as RectTransform, sp, eventCamera, out local);
		//Normalize to 0,0 in lower left corner of image
		var normalized = new Vector2(local.x + wrt.pivot.x * wrt.rect.width, local.y + wrt.pivot.y * wrt.rect.height);

        Rect spriteRect = _sprite.textureRect;

        Rect uiRect = wrt.rect;

        int x = 0;
        int y = 0;

        // Sliced borders keep their native pixel size while the centre stretches. Example: rect
        // width 200, sprite width 40, borders 10 and 10, x 105 gives 10 + 95/180 × 20 ≈ 20.5,
        // which floors to texel 20.
        if (_image.type == Image.Type.Sliced)
        {
            Vector4 border  = _sprite.border;

            if (normalized.x < border.x)
            {
                x = Mathf.FloorToInt(spriteRect.x + normalized.x);
            }
            else if (normalized.x > uiRect.width - border.z)
            {
                x = Mathf.FloorToInt(spriteRect.x + spriteRect.width - (uiRect.width - normalized.x));
            }
            else
            {
                x = Mathf.FloorToInt(spriteRect.x + border.x + ((normalized.x - border.x) / (uiRect.width - border.x - border.z) * (spriteRect.width - border.x - border.z)));
            }

            if (normalized.y < border.y)
            {
                y = Mathf.FloorToInt(spriteRect.y + normalized.y);
            }
            else if (normalized.y > uiRect.height - border.w)
            {
                y = Mathf.FloorToInt(spriteRect.y + spriteRect.height - (uiRect.height - normalized.y));
            }
            else
            {
                y = Mathf.FloorToInt(spriteRect.y + border.y + (normalized.y - border.y) / (uiRect.height - border.y - border.w) * (spriteRect.height - border.y - border.w));
            }
        }
        else
        {
            // This is for Image.Type.Simple
            x = Mathf.FloorToInt(spriteRect.x + spriteRect.width * normalized.x / uiRect.width);
            y = Mathf.FloorToInt(spriteRect.y + spriteRect.height * normalized.y / uiRect.height);
        }

        try
        {
            var color = _sprite.texture.GetPixel(x, y);
            return color.a > 0;
        }
        catch (UnityException)
        {
            Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
            Destroy(this);
            return false;
        }
	}
}
