// Stand-in for the Unity engine (UnityEngine.Object): names, ids, Unity's fake null, Instantiate/Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int sNextId;
		int mInstanceId = System.Threading.Interlocked.Increment(ref sNextId);
		string mName = "";
		internal bool mDestroyed;

		public Object() { }

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return mName; }
		internal virtual void SetName(string value) { mName = value; }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return mInstanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return mInstanceId; }
		public override bool Equals(object other) { return Compare(this, other as Object) && (other == null || other is Object); }

		static bool Alive(Object o) { return (object)o != null && !o.mDestroyed; }
		static bool Compare(Object a, Object b)
		{
			bool aa = Alive(a), bb = Alive(b);
			if (!aa || !bb) return aa == bb;
			return ReferenceEquals(a, b);
		}
		public static bool operator ==(Object a, Object b) { return Compare(a, b); }
		public static bool operator !=(Object a, Object b) { return !Compare(a, b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		// ---- Destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			Player.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored and any live object is destroyed at once, whereas Unity
		/// refuses to destroy an asset unless this is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (!Alive(obj)) return;
			obj.DestroyNow();
		}
		/// <summary>Really destroys this object (and for a GameObject its children and components).</summary>
		internal virtual void DestroyNow() { mDestroyed = true; }

		/// <summary>
		/// Unity applies this only to root GameObjects and components on them, and warns otherwise.
		/// This stub moves the root of whatever hierarchy the target sits in to the don't-destroy
		/// scene.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.mScene = SceneManagement.SceneManager.DontDestroyScene;
		}

		// ---- Find ----
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.sAll)
			{
				if (go.mDestroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.mComponents)
					if (!c.mDestroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		// ---- Instantiate ----
		public static Object Instantiate(Object original) { return CloneObject(original, null, false, null); }
		public static Object Instantiate(Object original, Transform parent) { return CloneObject(original, parent, false, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return CloneObject(original, parent, instantiateInWorldSpace, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return CloneObject(original, null, true, new Pose(position, rotation)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return CloneObject(original, parent, true, new Pose(position, rotation)); }
		public static T Instantiate<T>(T original) where T : Object { return (T)CloneObject(original, null, false, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)CloneObject(original, parent, false, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)CloneObject(original, parent, worldPositionStays, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)CloneObject(original, null, true, new Pose(position, rotation)); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)CloneObject(original, parent, true, new Pose(position, rotation)); }

		sealed class Pose { public Vector3 p; public Quaternion r; public Pose(Vector3 p, Quaternion r) { this.p = p; this.r = r; } }

		static Object CloneObject(Object original, Transform parent, bool worldStays, Pose pose)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			if ((object)srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
			if ((object)srcGo == null)
			{
				// Plain asset (Material, ScriptableObject, Texture...): a copy constructor when the type has one, else a field copy.
				Object copy;
				ConstructorInfo ctor = original.GetType().GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { original.GetType() }, null);
				if (ctor != null) copy = (Object)ctor.Invoke(new object[] { original });
				else
				{
					copy = (Object)original.MemberwiseClone();
					copy.mInstanceId = System.Threading.Interlocked.Increment(ref sNextId);
					Dictionary<object, object> none = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
					CopyFields(copy, none);
				}
				copy.mName = original.mName + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			foreach (object v in new List<object>(map.Values))
				if (v is Component && !(v is Transform)) CopyFields(v, map);
			Transform t = root.transform;
			if (pose != null)
			{
				t.SetParent(parent, false);
				t.position = pose.p; t.rotation = pose.r;
			}
			else if (parent != null) t.SetParent(parent, worldStays);
			// Unity: Awake/OnEnable on the clones now.
			root.mWakeSuspended = false;
			foreach (object v in new List<object>(map.Values)) if (v is GameObject) ((GameObject)v).mWakeSuspended = false;
			root.ActivateTree();
			object result;
			return map.TryGetValue(original, out result) ? (Object)result : root;
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name, true);
			go.mWakeSuspended = true;
			go.mActiveSelf = src.mActiveSelf;
			go.layer = src.layer; go.tag = src.tag; go.hideFlags = src.hideFlags;
			map[src] = go;
			Transform st = src.transform;
			if (st is RectTransform && !(go.transform is RectTransform)) go.ReplaceTransform(new RectTransform());
			go.transform.CopyLocalFrom(st);
			map[st] = go.transform;
			foreach (Component c in src.mComponents)
			{
				if (c is Transform || c.mDestroyed) continue;
				// Every field is copied here, private ones included, whereas Unity's Instantiate
				// copies only serialized fields and leaves the rest at their initializer values.
				// CopyFields later replaces most reference fields, but instances of types without
				// [Serializable] stay shared with the original.
				Component cc = (Component)c.MemberwiseClone();
				cc.mInstanceId = System.Threading.Interlocked.Increment(ref sNextId);
				cc.ResetLife(go);
				go.mComponents.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in st.mChildren.ToArray())
			{
				if (child.gameObject.mDestroyed) continue;
				GameObject cg = CloneTree(child.gameObject, map);
				cg.transform.SetParentRaw(go.transform);
			}
			return go;
		}

		// Copies reference-typed field values of a clone: Unity objects inside the cloned tree point at their clones,
		// arrays, lists and [Serializable] classes of the game are copied rather than shared.
		static void CopyFields(object target, Dictionary<object, object> map)
		{
			for (Type t = target.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string) || f.IsInitOnly) continue;
					// Run-time state of the stand-in's own types ([NonSerialized]) is not carried into a clone.
					if (f.IsNotSerialized && t.Assembly == typeof(Object).Assembly) { if (!f.FieldType.IsValueType) f.SetValue(target, null); continue; }
					if (f.FieldType.IsValueType && f.FieldType.Namespace == "UnityEngine") continue;
					object v = f.GetValue(target);
					object nv = CopyValue(v, map, 0);
					if (!ReferenceEquals(v, nv)) f.SetValue(target, nv);
				}
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || depth > 8) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			if (v is string || v is Delegate) return v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum) return v;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Array)
			{
				Array a = (Array)((Array)v).Clone();
				map[v] = a;
				if (!t.GetElementType().IsPrimitive && a.Rank == 1)
					for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				map[v] = l;
				foreach (object e in (IList)v) l.Add(CopyValue(e, map, depth + 1));
				return l;
			}
			string asm = t.Assembly.GetName().Name;
			bool serializable = false;
			for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType) && !serializable; b = b.BaseType) serializable = b.IsDefined(typeof(SerializableAttribute), false);
			if (!serializable || asm.StartsWith("System") || asm == "mscorlib") return v;
			object c = sMemberwise.Invoke(v, null);
			map[v] = c;
			if (!t.IsValueType) CopyFields(c, map);
			return c;
		}
		static readonly MethodInfo sMemberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
	}
}
