// Stands in for Unity (Renderer and its kinds, Mesh, MeshFilter, ParticleSystem). Nothing is drawn; each holds what
// is set. Mesh data is kept, so combining meshes and their bounds are real.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] m_Materials = new Material[0];
		private bool m_Instanced;

		public bool enabled { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); } }

		// The renderer's own copies of its materials, made on first use, as in Unity.
		public Material[] materials
		{
			get
			{
				if (!m_Instanced)
				{
					for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]);
					m_Instanced = true;
				}
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; m_Instanced = true; }
		}
		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterial = value; m_Instanced = true; }
		}

		// The mesh's box in world space, or a point at the object.
		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				Mesh mesh = f != null ? f.sharedMesh : null;
				SkinnedMeshRenderer s = this as SkinnedMeshRenderer;
				if (s != null) mesh = s.sharedMesh;
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				Bounds b = mesh.bounds;
				Vector3 sc = transform.lossyScale;
				// Rotation is not applied here: the size is only scaled, so a rotated object keeps
				// its unrotated extents, whereas Unity's box grows to enclose the rotated mesh.
				return new Bounds(transform.TransformPoint(b.center), new Vector3(Mathf.Abs(b.size.x * sc.x), Mathf.Abs(b.size.y * sc.y), Mathf.Abs(b.size.z * sc.z)));
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh { get; set; } }
	public class TrailRenderer : Renderer { public bool autodestruct { get; set; } }
	public class ParticleSystemRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// Hands back the shared mesh itself; in Unity, reading mesh makes and assigns a copy on
		/// first access, so edits to it leave the shared mesh alone.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public sealed class Mesh : Object
	{
		private Vector3[] m_Vertices = new Vector3[0];

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); RecalculateBounds(); } }
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public int vertexCount { get { return m_Vertices.Length; } }
		public Bounds bounds { get; private set; }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			Bounds b = new Bounds();
			b.SetMinMax(min, max);
			bounds = b;
		}

		// Appends every instance's mesh, its vertices moved by the instance matrix, into this one mesh.
		public void CombineMeshes(CombineInstance[] combine)
		{
			List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<int> tris = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				if (ci.mesh == null) continue;
				Matrix4x4 m = ci.transform;
				int offset = verts.Count;
				foreach (Vector3 v in ci.mesh.m_Vertices)
					verts.Add(new Vector3(m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03, m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13, m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23));
				foreach (Vector3 n in ci.mesh.normals)
					norms.Add(new Vector3(m.m00 * n.x + m.m01 * n.y + m.m02 * n.z, m.m10 * n.x + m.m11 * n.y + m.m12 * n.z, m.m20 * n.x + m.m21 * n.y + m.m22 * n.z));
				uvs.AddRange(ci.mesh.uv);
				foreach (int t in ci.mesh.triangles) tris.Add(t + offset);
			}
			vertices = verts.ToArray();
			normals = norms.ToArray();
			uv = uvs.ToArray();
			triangles = tris.ToArray();
		}
	}

	public sealed class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant) { this.constant = constant; }
			public float constant { get; set; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MainModule
		{
			private readonly ParticleSystem m_System;
			internal MainModule(ParticleSystem system) { m_System = system; }
			public MinMaxCurve startSize { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value; } }
		}

		private MinMaxCurve m_StartSize = new MinMaxCurve(1f);
		private bool m_Playing;

		public MainModule main { get { return new MainModule(this); } }

		public void Play() { m_Playing = true; }
		/// <summary>
		/// Here IsAlive turns false as soon as Stop is called, and it ignores withChildren; in
		/// Unity a stopped system stays alive until its emitted particles have died.
		/// </summary>
		public void Stop() { m_Playing = false; }
		// No particles are simulated: a system is alive while it plays.
		public bool IsAlive(bool withChildren) { return m_Playing; }
	}
}
