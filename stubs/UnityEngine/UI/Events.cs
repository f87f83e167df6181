// Stands in for Unity (UnityEngine.Events): UnityEvent and UnityAction; listeners are really called.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

	public abstract class UnityEventBase
	{
		// Listeners added at run time; Unity does not copy them into a clone, so the field is [NonSerialized] and
		// made on first use.
		[NonSerialized] private List<Delegate> m_Calls;
		private List<Delegate> CallList { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

		protected void AddCall(Delegate call) { if (call != null) CallList.Add(call); }
		protected void RemoveCall(Delegate call) { CallList.RemoveAll(d => d.Equals(call)); }
		// A copy, so listeners added or removed while the event runs take effect on the next call.
		protected Delegate[] Calls() { return CallList.ToArray(); }

		public void RemoveAllListeners() { CallList.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke() { foreach (Delegate d in Calls()) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0); }
	}
}
