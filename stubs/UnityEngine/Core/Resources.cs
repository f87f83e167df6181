// Stand-in for the Unity engine: Resources (reads the Resources/ folder beside the program), TextAsset,
// ScriptableObject, AsyncOperation/ResourceRequest, AssetBundle (plain: real bundles cannot be read).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] mBytes;
		internal TextAsset(byte[] bytes) { mBytes = bytes; }
		public string text
		{
			get
			{
				int skip = mBytes.Length >= 3 && mBytes[0] == 0xEF && mBytes[1] == 0xBB && mBytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(mBytes, skip, mBytes.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public ScriptableObject() { }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.Wake();
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		internal void Wake() { Player.Send(this, "Awake"); Player.Send(this, "OnEnable"); }
	}

	public class AsyncOperation : YieldInstruction
	{
		bool mDone;
		public bool isDone { get { return mDone; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;
		internal void SetDone()
		{
			if (mDone) return;
			mDone = true;
			Action<AsyncOperation> h = completed; if (h != null) h(this);
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object mAsset;
		public Object asset { get { return mAsset; } }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get { return null; } }
	}

	/// <summary>Plain: no bundle format is read, so loading a bundle gives null and a bundle holds no assets.</summary>
	public sealed class AssetBundle : Object
	{
		AssetBundle() { }
		public static AssetBundle LoadFromFile(string path) { Debug.LogWarning("AssetBundle.LoadFromFile: bundles are not supported (" + path + ")"); return null; }
		public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path); }
		public Object LoadAsset(string name) { return null; }
		public T LoadAsset<T>(string name) where T : Object { return null; }
		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { AssetBundleRequest r = new AssetBundleRequest(); r.SetDone(); return r; }
		public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
		public bool Contains(string name) { return false; }
	}

	public sealed class AssetBundleManifest : Object
	{
		AssetBundleManifest() { }
		public string[] GetAllAssetBundles() { return new string[0]; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();
		static readonly string[] sTextExt = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };
		static readonly string[] sArt = { "Texture", "Sprite", "Material", "AudioClip", "Shader" };

		public static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			lock (sCache)
			{
				string key = path + "|" + type.FullName;
				Object o;
				if (sCache.TryGetValue(key, out o) && o) return o;
				o = LoadFile(path, type);
				// When no file matches and the asked type is one of the sArt types or derives from
				// one, an empty new instance is returned and cached under the key; Unity returns
				// null for a path it cannot find.
				if (o == null && IsArt(type)) o = (Object)Activator.CreateInstance(type, true);
				if (o != null) { o.name = Path.GetFileName(path); sCache[key] = o; }
				return o;
			}
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		/// <summary>
		/// The asset is loaded synchronously and the request is already done when it is returned,
		/// so a coroutine that yields it resumes on the next frame; in Unity the load runs in the
		/// background and isDone becomes true later.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest r = new ResourceRequest();
			r.mAsset = Load(path, type);
			r.SetDone();
			return r;
		}

		/// <summary>
		/// Nothing is unloaded here and the operation is already finished on return, while Unity
		/// frees the assets that are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.SetDone(); return op; }

		static bool IsArt(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
				if (t.Namespace == "UnityEngine" && Array.IndexOf(sArt, t.Name) >= 0) return true;
			return false;
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Root, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(full);
			string exact = null, any = null;
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string f in files)
			{
				string fn = Path.GetFileName(f);
				if (fn == name) exact = f;
				else if (Path.GetFileNameWithoutExtension(fn) == name && any == null) any = f;
			}
			return any ?? exact;
		}

		static Object LoadFile(string path, Type type)
		{
			string file = FindFile(path);
			if (file == null) return null;
			string ext = Path.GetExtension(file).ToLowerInvariant();
			bool wantsSO = typeof(ScriptableObject).IsAssignableFrom(type);
			if ((ext == ".json" || ext == ".asset") && (wantsSO || type == typeof(Object)))
			{
				ScriptableObject so = ReadScriptableObject(file, type);
				if (so != null) return so;
			}
			if (type.IsAssignableFrom(typeof(TextAsset)) && (Array.IndexOf(sTextExt, ext) >= 0 || ext == ""))
				return new TextAsset(File.ReadAllBytes(file));
			return null;
		}

		// ---- ScriptableObject from JSON: {"$type": "ClassName" (optional when the type is asked for), "field": value, ...} ----
		static ScriptableObject ReadScriptableObject(string file, Type type)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				JsonElement root = doc.RootElement;
				if (root.ValueKind != JsonValueKind.Object) return null;
				Type t = null;
				JsonElement tn;
				if (root.TryGetProperty("$type", out tn) && tn.ValueKind == JsonValueKind.String) t = FindType(tn.GetString());
				if (t == null || !type.IsAssignableFrom(t)) t = type;
				if (!typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract) return null;
				ScriptableObject so = (ScriptableObject)Activator.CreateInstance(t, true);
				FillFields(so, root);
				so.Wake();
				return so;
			}
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types) if (t != null && t.Name == name) return t;
			}
			return null;
		}

		static void FillFields(object target, JsonElement obj)
		{
			for (Type t = target.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					JsonElement v;
					if (!obj.TryGetProperty(f.Name, out v)) continue;
					try { f.SetValue(target, FromJson(v, f.FieldType)); }
					catch (Exception e) { Debug.LogWarning("Resources: field " + t.Name + "." + f.Name + ": " + e.Message); }
				}
		}

		static object FromJson(JsonElement v, Type t)
		{
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0) || (v.ValueKind == JsonValueKind.String && bool.Parse(v.GetString()));
			if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive || t == typeof(decimal))
			{
				string s = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
				return Convert.ChangeType(double.Parse(s, System.Globalization.CultureInfo.InvariantCulture), t, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (typeof(Object).IsAssignableFrom(t)) return v.ValueKind == JsonValueKind.String ? Load(v.GetString(), t) : null;
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				Array a = Array.CreateInstance(et, v.GetArrayLength());
				int i = 0;
				foreach (JsonElement e in v.EnumerateArray()) a.SetValue(FromJson(e, et), i++);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (JsonElement e in v.EnumerateArray()) l.Add(FromJson(e, t.GetGenericArguments()[0]));
				return l;
			}
			if (v.ValueKind != JsonValueKind.Object) return null;
			object o = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			FillFields(o, v);
			return o;
		}
	}

	// ---- attributes ----
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
}

namespace AOT
{
	// Marks a static method that native code calls back (needed by Unity's ahead-of-time builds); nothing to do here.
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}
}
