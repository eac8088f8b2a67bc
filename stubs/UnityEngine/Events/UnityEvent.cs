// Stand-in for Unity's UnityEngine.Events.UnityEvent / UnityEvent<T0> and UnityAction (no engine here): listeners added from
// code, and the persistent calls an inspector would serialize (a target object and a method name), which the host adds.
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

		// Persistent calls, as the inspector serializes them: copied by Instantiate, their target re-pointed into the copy.
		[System.Serializable]
		class PersistentCall
		{
			public Object target;
			public string methodName;
		}

		readonly List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		/// <summary>For the host, as the inspector's persistent listener: calls target's method (no argument, or the event's).</summary>
		public void AddPersistentListener(Object target, string methodName)
		{
			m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
		}

		// The persistent calls whose target still lives, before the listeners added from code, as Unity calls them.
		protected void InvokePersistent(object arg)
		{
			foreach (var call in m_PersistentCalls.ToArray())
				if (call.target) Messages.Call(call.target, call.methodName, arg);
		}

		// Removes the listeners added from code; persistent calls stay, as in Unity.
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
			InvokePersistent(null);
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
			InvokePersistent(arg0);
			foreach (System.Delegate call in Calls())
				((UnityAction<T0>)call)(arg0);
		}
	}
}
