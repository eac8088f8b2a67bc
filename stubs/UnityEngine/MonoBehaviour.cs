// Stand-in for Unity's UnityEngine.MonoBehaviour (no engine here): coroutines and Invoke; messages come from PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Coroutines and Invoke calls are handed to PlayerLoop, which runs them. StartCoroutine on a
	/// destroyed or inactive object logs an error and returns null instead of starting.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_Awoken, m_OnEnableSent, m_Started;
		[NonSerialized] internal List<Coroutine> m_Coroutines = new List<Coroutine>();

		public static void print(object message) { Debug.Log(message); }

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_Destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = this, m_Routine = routine };
			co.m_Stack.Push(routine);
			m_Coroutines.Add(co);
			PlayerLoop.StartCoroutine(co);
			return co;
		}
		public Coroutine StartCoroutine(string methodName)
		{
			var routine = Messages.Call(this, methodName, null) as IEnumerator;
			if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var co = StartCoroutine(routine);
			if (co != null) co.m_MethodName = methodName;
			return co;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) PlayerLoop.StopCoroutine(routine); }
		public void StopCoroutine(string methodName)
		{
			foreach (var co in m_Coroutines.ToArray()) if (co.m_MethodName == methodName) PlayerLoop.StopCoroutine(co);
		}
		public void StopAllCoroutines() { foreach (var co in m_Coroutines.ToArray()) PlayerLoop.StopCoroutine(co); }

		// ---- Invoke: a method of this name after a delay (scaled time) ----
		public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }
	}
}
