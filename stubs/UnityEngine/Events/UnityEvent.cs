// Stand-in for Unity's UnityEngine.Events.UnityEvent / UnityEvent<T0> and UnityAction (no engine here; listeners added from code only).
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase
	{
		// Listeners added from code; like Unity's, they stay with the original when an object is instantiated.
		[System.NonSerialized] protected readonly List<System.Delegate> m_Calls = new List<System.Delegate>();

		public void RemoveAllListeners()
		{
			m_Calls.Clear();
		}

		protected void AddCall(System.Delegate call)
		{
			m_Calls.Add(call);
		}

		protected void RemoveCall(System.Delegate call)
		{
			m_Calls.Remove(call);
		}

		// A copy, so a listener that adds or removes listeners does not disturb this invocation.
		protected System.Delegate[] Calls()
		{
			return m_Calls.ToArray();
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }

		public void Invoke()
		{
			foreach (System.Delegate call in Calls())
				((UnityAction)call)();
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

		public void Invoke(T0 arg0)
		{
			foreach (System.Delegate call in Calls())
				((UnityAction<T0>)call)(arg0);
		}
	}
}
