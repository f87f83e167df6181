// Stands in for Unity (UnityEngine.UI graphics): Graphic, Image, RawImage, Text, mesh effects. Nothing is drawn;
// each holds what is set.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public struct UIVertex
	{
		public Vector3 position;
		public Vector2 uv1;
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		private static Material s_DefaultUI;
		public static Material defaultGraphicMaterial
		{
			get { if (s_DefaultUI == null) s_DefaultUI = new Material(Shader.Find("UI/Default")); return s_DefaultUI; }
		}

		[SerializeField] protected Material m_Material;
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
		// With none set, the default UI material, as in Unity.
		public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; } }

		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }
		public Canvas canvas { get { return gameObject.GetComponentInParent<Canvas>(); } }

		// The pixel size of the texture shown; Image and RawImage have one.
		public virtual void SetNativeSize() { }

		// No tween runs without rendering: the renderer takes the target colour at once.
		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CanvasRenderer r = canvasRenderer;
			if (r == null) return;
			Color c = r.GetColor();
			r.SetColor(useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, c.a));
		}
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Type m_Type = Type.Simple;
		[SerializeField] private float m_FillAmount = 1.0f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Type type { get { return m_Type; } set { m_Type = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

		public override void SetNativeSize()
		{
			if (m_Sprite == null || rectTransform == null) return;
			// Uses the sprite's rect size as it is; Unity divides it by the image's
			// pixels-per-unit ratio, so the sizes agree only where that ratio is 1.
			rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;
		[SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
		public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }

		public override void SetNativeSize()
		{
			if (m_Texture == null || rectTransform == null) return;
			rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
		}
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
		[SerializeField] private int m_FontSize = 14;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
		public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
	}

	// The vertices of a graphic's mesh; none are built without rendering.
	public class VertexHelper
	{
		private readonly List<UIVertex> m_Vertices = new List<UIVertex>();

		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Vertices[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { m_Vertices[i] = vertex; }
		public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(m_Vertices); }
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		[SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
		/// <summary>
		/// Adds nothing, as the helper holds no vertices; Unity's Shadow appends offset copies of
		/// the vertices in effectColor, and Outline does so in four directions.
		/// </summary>
		public override void ModifyMesh(VertexHelper vh) { }
	}

	public class Outline : Shadow { }
}
