// Stand-in for the Unity engine: AnimationCurve and Keyframe (Evaluate interpolates with Hermite tangents).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> mKeys = new List<Keyframe>();
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys
		{
			get { return mKeys.ToArray(); }
			set { mKeys = new List<Keyframe>(value ?? new Keyframe[0]); mKeys.Sort((a, b) => a.time.CompareTo(b.time)); }
		}
		public int length { get { return mKeys.Count; } }
		public Keyframe this[int index] { get { return mKeys[index]; } }
		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }
		public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
		public int AddKey(Keyframe key)
		{
			int i = mKeys.FindIndex(k => k.time >= key.time);
			if (i >= 0 && mKeys[i].time == key.time) return -1;
			if (i < 0) i = mKeys.Count;
			mKeys.Insert(i, key);
			return i;
		}
		public void RemoveKey(int index) { mKeys.RemoveAt(index); }
		public int MoveKey(int index, Keyframe key) { mKeys.RemoveAt(index); return AddKey(key); }

		public float Evaluate(float time)
		{
			int n = mKeys.Count;
			if (n == 0) return 0f;
			if (n == 1 || time <= mKeys[0].time) return mKeys[0].value;
			if (time >= mKeys[n - 1].time) return mKeys[n - 1].value;
			int i = 1;
			while (mKeys[i].time < time) i++;
			Keyframe a = mKeys[i - 1], b = mKeys[i];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
		}
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
		}
	}
}
