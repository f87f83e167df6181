// Stand-in for the Unity engine: UnityEngine.SceneManagement. Engine scenes are not written: loading a scene
// destroys the old roots (except DontDestroyOnLoad ones) and raises Player.SceneLoading so the host can add the
// new scene's root objects. Loads take effect at the start of the next frame, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Keeps scenes as named records in a list, and LoadScene or LoadSceneAsync accepts any name,
	/// unlike Unity, which logs an error and loads nothing for a scene that is not in the build
	/// settings.
	/// </summary>
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	internal sealed class SceneData
	{
		public string name;
		public bool isLoaded;
	}

	public struct Scene
	{
		readonly SceneData mData;
		internal Scene(SceneData data) { mData = data; }
		public string name { get { return mData == null ? null : mData.name; } }
		public bool isLoaded { get { return mData != null && mData.isLoaded; } }
		public bool IsValid() { return mData != null; }
		public GameObject[] GetRootGameObjects()
		{
			SceneData d = mData;
			if (d == null) return new GameObject[0];
			return GameObject.sAll.FindAll(g => !g.mDestroyed && (object)g.transform.mParent == null && g.mSceneData == d).ToArray();
		}
		public static bool operator ==(Scene a, Scene b) { return a.mData == b.mData; }
		public static bool operator !=(Scene a, Scene b) { return a.mData != b.mData; }
		public override bool Equals(object o) { return o is Scene && ((Scene)o).mData == mData; }
		public override int GetHashCode() { return mData == null ? 0 : mData.GetHashCode(); }
	}

	public static class SceneManager
	{
		sealed class Pending { public string name; public LoadSceneMode mode; public AsyncOperation op; }

		static readonly List<SceneData> sScenes = new List<SceneData>();
		static readonly List<Pending> sPending = new List<Pending>();
		static SceneData sActive, sLoading, sDontDestroy;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		static SceneData Make(string name)
		{
			return new SceneData { name = name, isLoaded = true };
		}
		static SceneData Active
		{
			get
			{
				if (sActive == null) { sActive = Make("Init"); sScenes.Add(sActive); }
				return sActive;
			}
		}
		/// <summary>The scene that new objects go to: the one being loaded, else the active one.</summary>
		internal static SceneData TargetScene { get { return sLoading ?? Active; } }
		internal static SceneData DontDestroyScene
		{
			get { return sDontDestroy ?? (sDontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true }); }
		}

		public static int sceneCount { get { SceneData a = Active; return sScenes.Count; } }
		public static Scene GetActiveScene() { return new Scene(Active); }
		public static Scene GetSceneAt(int index) { SceneData a = Active; return new Scene(sScenes[index]); }
		public static Scene GetSceneByName(string name) { SceneData a = Active; return new Scene(sScenes.Find(s => s.name == name)); }

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { sPending.Add(new Pending { name = sceneName, mode = mode }); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			Pending p = new Pending { name = sceneName, mode = mode, op = new AsyncOperation() };
			sPending.Add(p);
			return p.op;
		}

		[Obsolete("Use SceneManager.UnloadSceneAsync.")]
		public static bool UnloadScene(string sceneName) { return Unload(sScenes.Find(s => s.name == sceneName)); }
		/// <summary>
		/// The roots are destroyed and the operation is marked done before this returns, whereas
		/// Unity's unload finishes over later frames.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			SceneData d = sScenes.Find(s => s.name == sceneName);
			if (d == null) return null;
			AsyncOperation op = new AsyncOperation();
			Unload(d);
			op.SetDone();
			return op;
		}

		static bool Unload(SceneData d)
		{
			if (d == null || !sScenes.Contains(d)) return false;
			foreach (GameObject g in new Scene(d).GetRootGameObjects()) g.DestroyNow();
			d.isLoaded = false;
			sScenes.Remove(d);
			if (sActive == d) sActive = sScenes.Count > 0 ? sScenes[0] : null;
			return true;
		}

		/// <summary>Called by Player at the start of a frame: performs the loads asked for since.</summary>
		internal static void ProcessPending()
		{
			foreach (Pending p in sPending.ToArray())
			{
				if (p.op != null && !p.op.allowSceneActivation) continue;
				sPending.Remove(p);
				DoLoad(p);
			}
		}

		static void DoLoad(Pending p)
		{
			if (p.mode == LoadSceneMode.Single)
				foreach (SceneData d in sScenes.ToArray()) Unload(d);
			SceneData scene = Make(p.name);
			sScenes.Add(scene);
			if (p.mode == LoadSceneMode.Single || sActive == null) sActive = scene;
			sLoading = scene;
			try { Player.RaiseSceneLoading(p.name); }
			catch (Exception e) { Debug.LogException(e); }
			finally { sLoading = null; }
			if (p.op != null) p.op.SetDone();
			Action<Scene, LoadSceneMode> h = sceneLoaded;
			if (h != null)
				try { h(new Scene(scene), p.mode); } catch (Exception e) { Debug.LogException(e); }
		}
	}
}
