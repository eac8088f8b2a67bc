// Stand-in for Unity's coroutine types: YieldInstruction, WaitForSeconds(Realtime), WaitForEndOfFrame, WaitUntil, WaitWhile, Coroutine, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_Until = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (m_Until < 0f) m_Until = Time.unscaledTime + waitTime;
				if (Time.unscaledTime < m_Until) return true;
				m_Until = -1f;
				return false;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	// A running coroutine: a stack of iterators (nested IEnumerators run inside it) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_ResumeAt;
		internal int m_WaitFrame;
		internal bool m_Done;
		internal Coroutine() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		internal bool m_AllowSceneActivation = true;
		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_Progress; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get { return m_AllowSceneActivation; } set { m_AllowSceneActivation = value; } }
		public event Action<AsyncOperation> completed
		{
			add { if (m_IsDone) value(this); else m_Completed += value; }
			remove { m_Completed -= value; }
		}
		Action<AsyncOperation> m_Completed;
		internal void Finish()
		{
			m_Progress = 1f;
			m_IsDone = true;
			var c = m_Completed; m_Completed = null;
			if (c != null) c(this);
		}
	}
}
