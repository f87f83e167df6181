// Stands in for Unity (Canvas, CanvasGroup, CanvasRenderer, RectTransformUtility and the UI layout components).
// Nothing is laid out or drawn; each holds what is set.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
		// The screen, as no canvas is drawn elsewhere.
		public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	public sealed class CanvasRenderer : Component
	{
		private Color m_Color = Color.white;

		public void SetColor(Color color) { m_Color = color; }
		public Color GetColor() { return m_Color; }
		public void SetAlpha(float alpha) { m_Color.a = alpha; }
		// The material the graphic on this object renders with.
		public Material GetMaterial()
		{
			UI.Graphic g = GetComponent<UI.Graphic>();
			return g != null ? g.material : null;
		}
	}

	public sealed class RectTransformUtility
	{
		// Screen point relative to the rectangle's position and scale (an overlay canvas works in screen pixels).
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 p = rect.position, s = rect.lossyScale;
			localPoint = new Vector2((screenPoint.x - p.x) / (s.x != 0f ? s.x : 1f), (screenPoint.y - p.y) / (s.y != 0f ? s.y : 1f));
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public ScaleMode uiScaleMode { get; set; }
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}

	[RequireComponent(typeof(RectTransform))]
	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
		public AspectMode aspectMode { get; set; }
		public float aspectRatio { get; set; } = 1f;
	}

	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour { }

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : UIBehaviour { }

	public class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
