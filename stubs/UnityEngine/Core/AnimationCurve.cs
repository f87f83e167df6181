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
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> mKeys = new List<Keyframe>();
		public Keyframe[] keys
		{
			get { return mKeys.ToArray(); }
			set { mKeys = new List<Keyframe>(value ?? new Keyframe[0]); mKeys.Sort((a, b) => a.time.CompareTo(b.time)); }
		}
		/// <summary>
		/// Weighted keys are not modelled: between two keys this is plain cubic Hermite
		/// interpolation on the in and out tangents.
		/// </summary>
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

	}
}
