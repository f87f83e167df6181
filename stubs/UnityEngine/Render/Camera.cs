// Stands in for Unity (Camera, Light and the rendering enums). Nothing is rendered: a camera holds its settings
// and converts points between world, viewport and screen with the usual projection math.
using System;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	public enum LightProbeUsage { Off, BlendProbes }
}

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum LightType { Spot, Directional, Point, Area }
	public enum LightShadows { None, Hard, Soft }
	public enum LightRenderMode { Auto, ForcePixel, ForceVertex }

	public sealed class Flare : Object { }

	public sealed class Camera : Behaviour
	{
		private float m_Aspect = -1f;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }
		/// <summary>
		/// A plain stored value, left at the type's default until set; Unity computes it from the
		/// field of view, clip planes and aspect unless a matrix is assigned.
		/// </summary>
		public Matrix4x4 projectionMatrix { get; set; }

		private int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		private int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		// Width over height of the target unless set.
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { m_Aspect = value; }
		}
		// Back to following the target's width over height.
		public void ResetAspect() { m_Aspect = -1f; }

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.isActiveAndEnabled && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		/// <summary>
		/// Draws nothing here; in Unity, Render draws the camera's view once.
		/// </summary>
		public void Render() { }
		/// <summary>
		/// Does nothing here, so an assigned projectionMatrix stays; Unity makes the camera compute
		/// its own projection again.
		/// </summary>
		public void ResetProjectionMatrix() { }

		// Half the view's width and height at distance z in front of the camera.
		private Vector2 HalfExtents(float z)
		{
			float h = orthographic ? orthographicSize : z * MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtents(local.z);
			if (half.x == 0f || half.y == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / half.x * 0.5f + 0.5f, local.y / half.y * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtents(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}

		// From the near plane through the point, or straight ahead for an orthographic camera.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, dir);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, 0f));
		}
	}

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float bounceIntensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public float spotAngle { get; set; } = 30f;
		public int cullingMask { get; set; } = -1;
		public LightShadows shadows { get; set; }
		public float shadowStrength { get; set; } = 1f;
		public Flare flare { get; set; }
		public LightRenderMode renderMode { get; set; }
		/// <summary>
		/// Always false here; Unity reports true for a light whose lighting is baked.
		/// </summary>
		public bool isBaked { get { return false; } }
	}
}
