// Stands in for Unity (Material, Shader, Texture, Texture2D, RenderTexture, Sprite, Font, Graphics, GL, GUI). Nothing is
// drawn: materials keep their property values, textures keep their pixels; drawing calls do nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGHalf = 13 }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		private Shader() { }

		// No shader sources are here: every name gives one shader object of that name.
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s == null) { s = new Shader(); s.name = name; s_Shaders[name] = s; }
			return s;
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
		private readonly HashSet<string> m_Keywords = new HashSet<string>();

		private Material() : this(Shader.Find("Standard")) { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Values = new Dictionary<string, object>(source.m_Values);
			m_Keywords = new HashSet<string>(source.m_Keywords);
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		private T Get<T>(string name, T unset) { object v; return m_Values.TryGetValue(name, out v) && v is T ? (T)v : unset; }

		// No shader source says which properties exist, so every one is taken to be there.
		public bool HasProperty(string name) { return true; }

		public void SetFloat(string name, float value) { m_Values[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetInt(string name, int value) { m_Values[name] = (float)value; }
		public void SetColor(string name, Color value) { m_Values[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetVector(string name, Vector4 value) { m_Values[name] = value; }
		public void SetMatrix(string name, Matrix4x4 value) { m_Values[name] = value; }
		public void SetTexture(string name, Texture value) { m_Values[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { m_Values[name + "_Offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_Offset", Vector2.zero); }

		public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
	}

	public class Texture : Object
	{
		// A blank placeholder is 32 by 32.
		protected int m_Width = 32, m_Height = 32;

		protected Texture() { }

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		private Color[] m_Pixels;

		// A blank placeholder.
		private Texture2D() : this(32, 32) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width; m_Height = height;
			this.format = format;
			mipmapCount = mipmap ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
			m_Pixels = new Color[width * height];
		}

		public TextureFormat format { get; private set; }
		public int mipmapCount { get; private set; }

		public void Apply() { }
		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, m_Pixels, colors.Length);
		}

		// Outside coordinates repeat or clamp by the wrap mode.
		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) return Color.clear;
			if (wrapMode == TextureWrapMode.Clamp) { x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1); }
			else { x = ((x % m_Width) + m_Width) % m_Width; y = ((y % m_Height) + m_Height) % m_Height; }
			return m_Pixels[y * m_Width + x];
		}

		public bool Resize(int width, int height)
		{
			m_Width = width; m_Height = height;
			m_Pixels = new Color[width * height];
			return true;
		}

		// Nothing was rendered to read back.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

		private int BytesPerPixel { get { return format == TextureFormat.Alpha8 ? 1 : format == TextureFormat.RGB24 ? 3 : 4; } }

		// The pixels as bytes in the texture's format, rows from the bottom.
		public byte[] GetRawTextureData()
		{
			int bpp = BytesPerPixel;
			// Only the top mip level is written even when mipmapCount is above 1, unlike Unity,
			// whose raw data holds every mip level in turn.
			byte[] data = new byte[m_Pixels.Length * bpp];
			for (int i = 0; i < m_Pixels.Length; i++)
			{
				Color c = m_Pixels[i];
				byte r = B(c.r), g = B(c.g), b = B(c.b), a = B(c.a);
				int o = i * bpp;
				switch (format)
				{
					case TextureFormat.Alpha8: data[o] = a; break;
					case TextureFormat.RGB24: data[o] = r; data[o + 1] = g; data[o + 2] = b; break;
					case TextureFormat.ARGB32: data[o] = a; data[o + 1] = r; data[o + 2] = g; data[o + 3] = b; break;
					default: data[o] = r; data[o + 1] = g; data[o + 2] = b; data[o + 3] = a; break;
				}
			}
			return data;
		}

		public void LoadRawTextureData(byte[] data)
		{
			int bpp = BytesPerPixel;
			// Only the top level's bytes are required, unlike Unity, which expects the whole mip
			// chain; extra bytes are not read.
			if (data.Length < m_Pixels.Length * bpp) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
			for (int i = 0; i < m_Pixels.Length; i++)
			{
				int o = i * bpp;
				switch (format)
				{
					case TextureFormat.Alpha8: m_Pixels[i] = new Color(1f, 1f, 1f, data[o] / 255f); break;
					case TextureFormat.RGB24: m_Pixels[i] = new Color(data[o] / 255f, data[o + 1] / 255f, data[o + 2] / 255f, 1f); break;
					case TextureFormat.ARGB32: m_Pixels[i] = new Color(data[o + 1] / 255f, data[o + 2] / 255f, data[o + 3] / 255f, data[o] / 255f); break;
					default: m_Pixels[i] = new Color(data[o] / 255f, data[o + 1] / 255f, data[o + 2] / 255f, data[o + 3] / 255f); break;
				}
			}
		}

		private static byte B(float v) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f); }

		// An 8-bit RGBA PNG of the pixels.
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = m_Height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < m_Width; x++)
				{
					Color c = m_Pixels[y * m_Width + x];
					raw.WriteByte(B(c.r)); raw.WriteByte(B(c.g)); raw.WriteByte(B(c.b)); raw.WriteByte(B(c.a));
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			BE(ihdr, 0, m_Width); BE(ihdr, 4, m_Height); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

		private static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BE(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] tail = new byte[4];
			BE(tail, 0, (int)~crc);
			s.Write(head, 0, 8); s.Write(data, 0, data.Length); s.Write(tail, 0, 4);
		}
	}

	public sealed class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		// A blank placeholder.
		private RenderTexture() : this(32, 32, 0) { }
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		public bool autoGenerateMips { get; set; } = true;
		public bool useMipMap { get; set; }
		public bool isPowerOfTwo { get; set; }

		public bool Create() { return true; }
		public void Release() { }
		public void DiscardContents() { }

		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public sealed class Sprite : Object
	{
		// A blank placeholder over a blank texture.
		private Sprite() { texture = (Texture2D)Activator.CreateInstance(typeof(Texture2D), true); rect = new Rect(0f, 0f, texture.width, texture.height); }
		private Sprite(Texture2D texture, Rect rect) { this.texture = texture; this.rect = rect; }

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector4 border { get { return Vector4.zero; } }

		/// <summary>
		/// The pivot argument is dropped and border stays zero, unlike Unity, whose sprite keeps
		/// the pivot it was given.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(texture, rect); }
	}

	public sealed class Font : Object
	{
		public Font() { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void DrawTexture(Rect screenRect, Texture texture) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
	}

	public sealed class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void LoadIdentity() { }
		public static void LoadProjectionMatrix(Matrix4x4 mat) { }
	}

	public class GUIStyle { }

	public class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		// No inspector: nothing is ever edited.
		public static bool changed { get; set; }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
	}

	// Nothing is shown: a button reads as pressed only while PressedButton names it (a settable input state).
	public class GUILayout
	{
		public static string PressedButton;
		public static bool Button(string text, GUIStyle style) { return text == PressedButton; }
	}
}
