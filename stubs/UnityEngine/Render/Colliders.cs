// Stands in for Unity (physics colliders). Nothing collides; a collider holds its shape and gives its world box.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		// The box in world space; a bare collider is a point at its object.
		public virtual Bounds bounds { get { return Box(Vector3.zero, Vector3.zero); } }

		protected Bounds Box(Vector3 center, Vector3 size)
		{
			Vector3 c = transform.TransformPoint(center), s = transform.lossyScale;
			Vector3 h = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
			Bounds b = new Bounds();
			b.SetMinMax(c - h, c + h);
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds { get { return Box(center, size); } }
	}

	public class MeshCollider : Collider { }

	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D { }
}
