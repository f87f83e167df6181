// Stand-in for the Unity engine: GameObject, Component, Behaviour, MonoBehaviour (component storage, active state, life cycle).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;
		internal bool mAwoken, mStarted, mEnableLive;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return (object)mGameObject == null ? null : mGameObject.transform; } }
		public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
		internal override string GetName() { return (object)mGameObject == null ? base.GetName() : mGameObject.name; }
		internal override void SetName(string value) { if ((object)mGameObject == null) base.SetName(value); else mGameObject.name = value; }

		internal virtual void ResetLife(GameObject owner) { mGameObject = owner; mAwoken = mStarted = mEnableLive = false; mDestroyed = false; }

		public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { mGameObject.GetComponents(results); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return mGameObject.GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive) { return mGameObject.GetComponentInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { mGameObject.GetComponentsInChildren(includeInactive, result); }
		public void GetComponentsInChildren<T>(List<T> result) { mGameObject.GetComponentsInChildren(false, result); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return mGameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInParent<T>() { return mGameObject.GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return mGameObject.GetComponentsInParent<T>(includeInactive); }

		internal override void DestroyNow()
		{
			if (mDestroyed) return;
			if (this is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
			if (this is MonoBehaviour)
			{
				if (mEnableLive) { mEnableLive = false; Player.Send(this, "OnDisable"); }
				if (mAwoken) Player.Send(this, "OnDestroy");
			}
			mDestroyed = true;
			Player.StopCoroutinesOf(this);
			if ((object)mGameObject != null) mGameObject.mComponents.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		bool mEnabled = true;
		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if ((object)mGameObject == null || mDestroyed || !mGameObject.activeInHierarchy || !mAwoken) return;
				if (value && !mEnableLive) { mEnableLive = true; Player.Send(this, "OnEnable"); }
				else if (!value && mEnableLive) { mEnableLive = false; Player.Send(this, "OnDisable"); }
			}
		}
		public bool isActiveAndEnabled { get { return mEnabled && !mDestroyed && (object)mGameObject != null && mGameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if ((object)mGameObject != null && !mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Player.StartCoroutine(this, routine);
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.mDone = true; }
		public void StopCoroutine(IEnumerator routine) { Player.StopCoroutine(this, routine); }
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> sAll = new List<GameObject>();
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mWakeSuspended;
		internal SceneManagement.SceneData mSceneData;
		Transform mTransform;

		public GameObject() : this("New Game Object", false) { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool clone)
		{
			base.SetName(name ?? "");
			mSceneData = SceneManagement.SceneManager.TargetScene;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			sAll.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return mTransform; } }
		/// <summary>
		/// Any int is kept as the layer here, while Unity accepts only 0 to 31 and logs an error
		/// for other values.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws for a tag that is not defined
		/// in the tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!mActiveSelf || mDestroyed) return false;
				Transform p = mTransform.mParent;
				return (object)p == null || p.mGameObject.activeInHierarchy;
			}
		}
		internal SceneManagement.SceneData mScene
		{
			get { Transform t = mTransform; while ((object)t.mParent != null) t = t.mParent; return t.mGameObject.mSceneData; }
			set { mSceneData = value; }
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			bool was = activeInHierarchy;
			mActiveSelf = value;
			bool now = activeInHierarchy;
			if (!was && now) ActivateTree();
			else if (was && !now) DeactivateTree();
		}

		/// <summary>Awake/OnEnable for every component of this (active) object and its active children.</summary>
		internal void ActivateTree()
		{
			if (mDestroyed || !activeInHierarchy || mWakeSuspended) return;
			foreach (Component c in mComponents.ToArray()) Wake(c);
			foreach (Transform t in mTransform.mChildren.ToArray())
				if (t.mGameObject.mActiveSelf) t.mGameObject.ActivateTree();
		}
		internal void DeactivateTree()
		{
			foreach (Transform t in mTransform.mChildren.ToArray())
				if (t.mGameObject.mActiveSelf) t.mGameObject.DeactivateTree();
			foreach (Component c in mComponents.ToArray())
			{
				if (!(c is MonoBehaviour)) continue;
				Player.StopCoroutinesOf(c);
				if (c.mEnableLive) { c.mEnableLive = false; Player.Send(c, "OnDisable"); }
			}
		}
		void Wake(Component c)
		{
			if (c.mDestroyed || !(c is MonoBehaviour) || !activeInHierarchy) return;
			if (!c.mAwoken) { c.mAwoken = true; Player.Register((MonoBehaviour)c); Player.Send(c, "Awake"); }
			if (!c.mDestroyed && ((Behaviour)c).enabled && !c.mEnableLive && activeInHierarchy) { c.mEnableLive = true; Player.Send(c, "OnEnable"); }
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(mTransform is RectTransform)) ReplaceTransform(new RectTransform());
				return mTransform;
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			// DisallowMultipleComponent is not checked here, so a second instance of such a type
			// is added, where Unity refuses it.
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.mGameObject = this;
			mComponents.Add(c);
			Wake(c);
			return c;
		}
		internal void ReplaceTransform(Transform nt)
		{
			Transform old = mTransform;
			nt.mGameObject = this;
			nt.CopyLocalFrom(old);
			nt.mParent = old.mParent;
			if ((object)old.mParent != null) old.mParent.mChildren[old.mParent.mChildren.IndexOf(old)] = nt;
			foreach (Transform ch in old.mChildren) { ch.mParent = nt; nt.mChildren.Add(ch); }
			old.mChildren.Clear();
			mComponents[mComponents.IndexOf(old)] = nt;
			mTransform = nt;
			old.mDestroyed = true;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents) if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { List<T> r = new List<T>(); GetComponents(r); return r.ToArray(); }
		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in mComponents) if (!c.mDestroyed && c is T) results.Add((T)(object)c);
		}

		void Collect<T>(bool includeInactive, List<T> result, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in mComponents)
				if (!c.mDestroyed && c is T) { result.Add((T)(object)c); if (firstOnly) return; }
			foreach (Transform t in mTransform.mChildren)
			{
				t.mGameObject.Collect(includeInactive, result, firstOnly);
				if (firstOnly && result.Count > 0) return;
			}
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> r = new List<T>();
			Collect(includeInactive, r, true);
			return r.Count > 0 ? r[0] : default(T);
		}
		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			Component[] all = GetComponentsInChildren(type, includeInactive);
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> r = new List<T>(); Collect(includeInactive, r, false); return r.ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); Collect(includeInactive, results, false); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> r = new List<Component>();
			Collect(includeInactive, r, false);
			r.RemoveAll(c => !type.IsInstanceOfType(c));
			return r.ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = mTransform; (object)t != null; t = t.mParent)
				if (t.mGameObject.activeInHierarchy)
				{
					T c = t.mGameObject.GetComponent<T>();
					if (c != null) return c;
				}
			return default(T);
		}
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = mTransform; (object)t != null; t = t.mParent)
				if (t.mGameObject.activeInHierarchy)
				{
					Component c = t.mGameObject.GetComponent(type);
					if ((object)c != null) return c;
				}
			return null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> r = new List<T>();
			for (Transform t = mTransform; (object)t != null; t = t.mParent)
				if (includeInactive || t.mGameObject.activeInHierarchy) r.AddRange(t.mGameObject.GetComponents<T>());
			return r.ToArray();
		}

		// ---- find ----
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool absolute = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in sAll)
			{
				if (go.mDestroyed || go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.mTransform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.mParent;
					ok = (object)t != null && t.mGameObject.name == parts[i];
				}
				if (ok && (!absolute || (object)t.mParent == null)) return go;
			}
			return null;
		}

		internal override void DestroyNow()
		{
			if (mDestroyed) return;
			foreach (Transform t in mTransform.mChildren.ToArray()) t.mGameObject.DestroyNow();
			foreach (Component c in mComponents.ToArray())
				if (c is MonoBehaviour && c.mEnableLive && !c.mDestroyed) { c.mEnableLive = false; Player.Send(c, "OnDisable"); }
			foreach (Component c in mComponents.ToArray())
				if (c is MonoBehaviour && c.mAwoken && !c.mDestroyed) Player.Send(c, "OnDestroy");
			foreach (Component c in mComponents) { c.mDestroyed = true; Player.StopCoroutinesOf(c); }
			if ((object)mTransform.mParent != null) mTransform.mParent.mChildren.Remove(mTransform);
			mTransform.mParent = null;
			mDestroyed = true;
		}
	}
}
