// Stand-in for the Unity engine: the player loop (messages by name, Start/Update/LateUpdate, coroutines,
// end-of-frame destroys, time). The host program and the tests drive it through Player.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		internal IEnumerator mRoutine;
		internal bool mDone;
		internal object mWait;
		internal float mResumeAt;
		internal int mLastStep = -1;
		internal Coroutine() { }
	}

	public static class Player
	{
		static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> sDestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> sMessages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		/// <summary>Raised by SceneManager when a scene is loaded (the old roots are gone, sceneLoaded not yet raised):
		/// the host creates the scene's root objects here.</summary>
		public static event Action<string> SceneLoading;
		internal static void RaiseSceneLoading(string name) { Action<string> h = SceneLoading; if (h != null) h(name); }

		/// <summary>Runs one frame: scene loads, Start, Update, coroutines, LateUpdate, end of frame, time.</summary>
		public static void RunFrame(float deltaTime = 1f / 30f)
		{
			Time.BeginFrame(deltaTime);
			SceneManagement.SceneManager.ProcessPending();
			MonoBehaviour[] list = sBehaviours.ToArray();
			foreach (MonoBehaviour b in list)
				if (!b.mStarted && Runnable(b)) { b.mStarted = true; Send(b, "Start"); }
			// FixedUpdate runs exactly once per frame here, after every pending Start and before
			// Update, whatever fixedDeltaTime is set to; Unity instead calls it zero or more times
			// per frame to keep pace with fixedDeltaTime.
			foreach (MonoBehaviour b in list) if (b.mStarted && Runnable(b)) Send(b, "FixedUpdate");
			foreach (MonoBehaviour b in list) if (b.mStarted && Runnable(b)) Send(b, "Update");
			StepCoroutines(false);
			foreach (MonoBehaviour b in list) if (b.mStarted && Runnable(b)) Send(b, "LateUpdate");
			StepCoroutines(true);
			ProcessDestroys();
			sBehaviours.RemoveAll(b => b.mDestroyed);
			GameObject.sAll.RemoveAll(g => g.mDestroyed);
			Input.EndFrame();
		}

		public static void SendApplicationQuit()
		{
			foreach (MonoBehaviour b in sBehaviours.ToArray()) if (!b.mDestroyed && b.mAwoken) Send(b, "OnApplicationQuit");
		}

		static bool Runnable(MonoBehaviour b) { return !b.mDestroyed && b.mAwoken && b.enabled && b.mGameObject.activeInHierarchy; }
		internal static void Register(MonoBehaviour b) { sBehaviours.Add(b); }

		// ---- messages ----
		static MethodInfo FindMessage(Type type, string name, int argc)
		{
			Dictionary<string, MethodInfo> d;
			lock (sMessages)
			{
				if (!sMessages.TryGetValue(type, out d)) sMessages[type] = d = new Dictionary<string, MethodInfo>();
				MethodInfo m;
				string key = name + "/" + argc;
				if (d.TryGetValue(key, out m)) return m;
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && mi.GetParameters().Length == argc && !mi.IsGenericMethodDefinition) { m = mi; break; }
				d[key] = m;
				return m;
			}
		}
		/// <summary>Calls a Unity message (a method of that name, any access) on the object; an exception is logged.</summary>
		internal static void Send(Object target, string message, params object[] args)
		{
			MethodInfo m = FindMessage(target.GetType(), message, args.Length);
			if (m == null) return;
			try
			{
				object r = m.Invoke(target, args.Length == 0 ? null : args);
				if (r is IEnumerator && target is MonoBehaviour && message == "Start") ((MonoBehaviour)target).StartCoroutine((IEnumerator)r);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { mOwner = owner, mRoutine = routine };
			c.mStack.Push(routine);
			sCoroutines.Add(c);
			Step(c);
			return c;
		}
		internal static void StopCoroutinesOf(Component owner)
		{
			foreach (Coroutine c in sCoroutines) if ((object)c.mOwner == owner) c.mDone = true;
		}
		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in sCoroutines)
				if ((object)c.mOwner == owner && c.mRoutine == routine) c.mDone = true;
		}
		static void Step(Coroutine c)
		{
			c.mLastStep = Time.frameCount;
			c.mWait = null;
			while (!c.mDone)
			{
				if (c.mOwner.mDestroyed) { c.mDone = true; return; }
				IEnumerator top = c.mStack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.mDone = true; return; }
				if (!more)
				{
					c.mStack.Pop();
					if (c.mStack.Count == 0) c.mDone = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { c.mStack.Push((IEnumerator)y); continue; }
				if (y is Coroutine && ((Coroutine)y).mDone) continue;
				c.mWait = y;
				if (y is WaitForSeconds) c.mResumeAt = Time.time + ((WaitForSeconds)y).mSeconds;
				return;
			}
		}
		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.mWait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || c.mLastStep == Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= c.mResumeAt;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).mDone;
			if (w is WWW) return ((WWW)w).isDone;
			return true;
		}
		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
				if (!c.mDone && Ready(c, endOfFrame)) Step(c);
			sCoroutines.RemoveAll(c => c.mDone);
		}

		// ---- destroy ----
		internal static void QueueDestroy(Object obj, float delay) { sDestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }
		static void ProcessDestroys()
		{
			List<KeyValuePair<Object, float>> due = sDestroyQueue.FindAll(p => p.Value <= Time.time + Time.deltaTime * 0.5f);
			sDestroyQueue.RemoveAll(p => due.Contains(p));
			foreach (KeyValuePair<Object, float> p in due) if (!p.Key.mDestroyed) p.Key.DestroyNow();
		}
	}
}
