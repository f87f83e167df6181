// Stands in for Unity (legacy Animation, Animator). No clip is played: states hold their time, weight and
// enabled flag as set.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
	}

	[System.Serializable]
	public sealed class AnimationState
	{
		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		// Whether the state plays.
		public bool enabled { get; set; }
		public float weight { get; set; }
		public float time { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> m_States = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }

		public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }

		// Plays the default clip's state from its start, stopping the others.
		public bool Play()
		{
			// m_States starts empty and nothing here adds to it, so no state is found and Play
			// returns false, unlike Unity, which plays the clip.
			AnimationState state = clip != null ? m_States.Find(s => s.clip == clip) : null;
			if (state == null) return false;
			foreach (AnimationState s in m_States) { s.enabled = false; s.weight = 0f; }
			state.enabled = true; state.weight = 1f; state.time = 0f;
			return true;
		}

		public void Stop() { foreach (AnimationState s in m_States) { s.enabled = false; s.time = 0f; } }
		/// <summary>
		/// Does nothing, unlike Unity, which applies the current states to the object.
		/// </summary>
		public void Sample() { }
		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
	}

	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, int> m_Integers = new Dictionary<string, int>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool isInitialized { get { return runtimeAnimatorController != null; } }

		public void SetInteger(string name, int value) { m_Integers[name] = value; }
		public int GetInteger(string name) { int v; return m_Integers.TryGetValue(name, out v) ? v : 0; }
		public void Rebind() { }
	}
}
