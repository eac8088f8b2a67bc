// Stand-in for Unity's player loop (no engine here): the host calls RunFrame(); one frame = scene loads, input, 2D triggers,
// Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, end-of-frame coroutines, destroys. Time advances by Time.frameStep.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float at)> s_Destroys = new List<(Object, float)>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly HashSet<(Collider2D, Collider2D)> s_Touching = new HashSet<(Collider2D, Collider2D)>();
		static int s_Defer;

		class InvokeEntry { public MonoBehaviour owner; public string method; public float at, rate; }

		/// <summary>Exceptions thrown by game code inside messages, coroutines and invokes (Unity logs them and goes on).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		internal static void Report(Exception e) { Exceptions.Add(e); Debug.LogException(e); }

		// ---- host API ----
		public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }

		public static void RunFrame()
		{
			// What the host did between frames (typed lines, a test's calls) is a pass of its own: its destroys are done first.
			RunDestroys();
			Time.Advance();
			SceneManager.Process();
			Input.NextFrame();
			Triggers();
			var started = new HashSet<MonoBehaviour>();
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (var b in Behaviours())
					if (!b.m_Started && b.m_Awoken && b.isActiveAndEnabled && started.Add(b)) { b.m_Started = true; any = true; Messages.Send(b, "Start"); }
				if (!any) break;
			}
			// The fixed step is the frame step here (Time.fixedTime == Time.time), so FixedUpdate runs once a frame.
			foreach (var b in Behaviours()) if (b.m_Started && b.isActiveAndEnabled) Messages.Send(b, "FixedUpdate");
			foreach (var b in Behaviours()) if (b.m_Started && b.isActiveAndEnabled) Messages.Send(b, "Update");
			RunCoroutines(false);
			RunInvokes();
			foreach (var b in Behaviours()) if (b.m_Started && b.isActiveAndEnabled) Messages.Send(b, "LateUpdate");
			RunCoroutines(true);
			RunDestroys();
		}

		/// <summary>Runs the frames until the condition holds (or the limit passes); true if it held.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
		{
			for (int i = 0; i < maxFrames; i++) { if (condition()) return true; RunFrame(); }
			return condition();
		}

		/// <summary>Creates objects with Awake/OnEnable held back until build returns, as a scene's objects get their
		/// fields before Awake.</summary>
		public static void Build(Action build) { Build(build, null); }
		internal static void Build(Action build, GameObject only)
		{
			s_Defer++;
			try { build(); }
			finally { s_Defer--; }
			if (s_Defer > 0) return;
			if (only != null) { if (only.activeInHierarchy) Activate(only, false); return; }
			foreach (var go in s_Objects.ToArray()) if (go.transform.m_Parent == null && go.activeInHierarchy) Activate(go, false);
		}

		/// <summary>A template object kept out of the scene: gets no messages, is not found; Instantiate copies it into the scene.</summary>
		public static GameObject CreatePrefab(string name) { return new GameObject(name, true); }
		/// <summary>Moves an object (and its children) out of the scene into a kept template.</summary>
		public static void MakePrefab(GameObject go) { if (go.transform.parent != null) go.transform.SetParent(null, false); SetPrefab(go, true); }

		/// <summary>Clears every object, coroutine, invoke, input and the clock (for tests).</summary>
		public static void Reset()
		{
			foreach (var go in s_Objects.ToArray()) { go.m_Destroyed = true; foreach (var c in go.m_Components) c.m_Destroyed = true; }
			s_Objects.Clear(); s_Coroutines.Clear(); s_Destroys.Clear(); s_Invokes.Clear(); s_Touching.Clear();
			Exceptions.Clear();
			s_Defer = 0;
			Time.Reset();
			Input.Reset();
			SceneManager.Reset();
			AssetBundle.Reset();
		}

		// ---- registry ----
		internal static IEnumerable<GameObject> SceneObjects() { return s_Objects.ToArray(); }
		static IEnumerable<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in s_Objects.ToArray())
				foreach (var c in go.m_Components)
					if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list.Where(b => !b.m_Destroyed);
		}
		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static void SetPrefab(GameObject go, bool prefab)
		{
			bool was = go.activeInHierarchy;
			Mark(go.transform, prefab);
			bool now = go.activeInHierarchy;
			if (was != now) OnActiveChanged(go, now);
		}
		static void Mark(Transform t, bool prefab)
		{
			var go = t.gameObject;
			if (go.m_IsPrefab != prefab)
			{
				go.m_IsPrefab = prefab;
				if (prefab) s_Objects.Remove(go); else s_Objects.Add(go);
			}
			foreach (var c in t.m_Children) Mark(c, prefab);
		}

		// ---- messages ----
		internal static void OnComponentAdded(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null || s_Defer > 0 || !c.gameObject.activeInHierarchy) return;
			Awake(mb);
		}
		static void Awake(MonoBehaviour mb)
		{
			if (!mb.m_Awoken) { mb.m_Awoken = true; Messages.Send(mb, "Awake"); }
			if (!mb.m_Destroyed && mb.enabled && !mb.m_OnEnableSent && mb.gameObject.activeInHierarchy) { mb.m_OnEnableSent = true; Messages.Send(mb, "OnEnable"); }
		}
		static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_OnEnableSent) return;
			mb.m_OnEnableSent = false;
			Messages.Send(mb, "OnDisable");
		}

		internal static void OnActiveChanged(GameObject go, bool active)
		{
			if (s_Defer > 0 && active) return;
			Activate(go, !active);
		}
		static void Activate(GameObject go, bool deactivate, bool root = true)
		{
			if (!root && !go.activeSelf) return;
			foreach (var c in go.m_Components.ToArray())
			{
				if (c is Animator && !deactivate && go.activeInHierarchy) ((Animator)c).Enter();
				var mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				if (deactivate) { Disable(mb); StopAll(mb); }
				else if (go.activeInHierarchy) Awake(mb);
			}
			foreach (var child in go.transform.m_Children.ToArray()) Activate(child.gameObject, deactivate, false);
		}

		internal static void OnEnabledChanged(Behaviour b, bool enabled)
		{
			var mb = b as MonoBehaviour;
			if (mb == null || !mb.m_Awoken || !mb.gameObject.activeInHierarchy) return;
			if (enabled) { if (!mb.m_OnEnableSent) { mb.m_OnEnableSent = true; Messages.Send(mb, "OnEnable"); } }
			else Disable(mb);
		}

		// ---- destroying ----
		internal static void ScheduleDestroy(Object obj, float t) { s_Destroys.Add((obj, Time.time + t)); }
		// As in Unity, what is destroyed in a frame is gone after it: a Destroy issued during this pass (an OnDestroy's) is
		// done in the same pass.
		static void RunDestroys()
		{
			for (bool any = true; any; )
			{
				any = false;
				foreach (var d in s_Destroys.ToArray())
				{
					if (d.at > Time.time + 1e-6f) continue;
					s_Destroys.Remove(d);
					any = true;
					if (d.obj) d.obj.DestroyNow();
				}
			}
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroyed) return;
			var all = new List<GameObject>();
			Collect(go.transform, all);
			if (go.activeInHierarchy) Activate(go, true);
			foreach (var g in all)
				foreach (var c in g.m_Components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb != null) { StopAll(mb); CancelInvoke(mb, null); if (mb.m_Awoken && !mb.m_Destroyed) Messages.Send(mb, "OnDestroy"); }
				}
			foreach (var g in all)
			{
				foreach (var c in g.m_Components) c.m_Destroyed = true;
				g.m_Destroyed = true;
				s_Objects.Remove(g);
			}
			var p = go.transform.m_Parent;
			if (p != null) { p.m_Children.Remove(go.transform); go.transform.m_Parent = null; }
		}
		static void Collect(Transform t, List<GameObject> all) { all.Add(t.gameObject); foreach (var c in t.m_Children) Collect(c, all); }

		internal static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				Disable(mb);
				StopAll(mb);
				CancelInvoke(mb, null);
				if (mb.m_Awoken) Messages.Send(mb, "OnDestroy");
			}
			c.m_Destroyed = true;
			c.gameObject.m_Components.Remove(c);
		}

		// ---- coroutines ----
		internal static void StartCoroutine(Coroutine co)
		{
			s_Coroutines.Add(co);
			Step(co);
		}
		internal static void StopCoroutine(Coroutine co)
		{
			co.m_Done = true;
			s_Coroutines.Remove(co);
			if (co.m_Owner != null) co.m_Owner.m_Coroutines.Remove(co);
		}
		static void StopAll(MonoBehaviour mb) { foreach (var co in mb.m_Coroutines.ToArray()) StopCoroutine(co); }

		// Runs the coroutine until it yields something to wait for, or ends.
		static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Stack.Count == 0) { StopCoroutine(co); ResumeWaiters(co); return; }
				var it = co.m_Stack.Peek();
				bool moved;
				try { moved = it.MoveNext(); }
				catch (Exception e) { Report(e); StopCoroutine(co); return; }
				if (!moved) { co.m_Stack.Pop(); continue; }
				var cur = it.Current;
				if (cur is Coroutine && ((Coroutine)cur).m_Done) continue;
				if (cur is IEnumerator && !(cur is CustomYieldInstruction)) { co.m_Stack.Push((IEnumerator)cur); continue; }
				co.m_Wait = cur;
				co.m_WaitFrame = Time.frameCount;
				if (cur is WaitForSeconds) co.m_ResumeAt = Time.time + ((WaitForSeconds)cur).m_Seconds;
				if (cur is CustomYieldInstruction && !((CustomYieldInstruction)cur).keepWaiting) continue;
				return;
			}
		}

		// A coroutine that waited on one that just ended goes on at once, as Unity chains them.
		static void ResumeWaiters(Coroutine done)
		{
			foreach (var w in s_Coroutines.ToArray())
				if (w.m_Wait == (object)done && !w.m_Done) { w.m_Wait = null; Step(w); }
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			var w = co.m_Wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is Coroutine) return ((Coroutine)w).m_Done;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (Time.frameCount <= co.m_WaitFrame) return false;
			if (w is WaitForSeconds) return Time.time + 1e-6f >= co.m_ResumeAt;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				var owner = co.m_Owner;
				if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy) { StopCoroutine(co); continue; }
				if (!Ready(co, endOfFrame)) continue;
				co.m_Wait = null;
				Step(co);
			}
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
		{
			s_Invokes.Add(new InvokeEntry { owner = mb, method = method, at = Time.time + time, rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			s_Invokes.RemoveAll(e => e.owner == (object)mb && (method == null || e.method == method));
		}
		static void RunInvokes()
		{
			foreach (var e in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(e) || e.at > Time.time + 1e-6f) continue;
				if (e.owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
				if (e.rate < 0f) s_Invokes.Remove(e); else e.at += Math.Max(e.rate, 1e-4f);
				Messages.Send(e.owner, e.method);
			}
		}

		// ---- 2D triggers: colliders whose bounds overlap ----
		static void Triggers()
		{
			// Unlike Unity, which sends trigger messages only when one collider of the pair is a
			// trigger and a Rigidbody2D is involved, this stub pairs any two enabled colliders on
			// active objects whose axis-aligned bounds overlap, with no check of isTrigger or
			// rigidbodies, and it tests the bounds rather than the colliders' real shapes.
			var cols = new List<Collider2D>();
			foreach (var go in s_Objects.ToArray())
				if (go.activeInHierarchy)
					foreach (var c in go.m_Components) if (c is Collider2D && ((Collider2D)c).enabled && !c.m_Destroyed) cols.Add((Collider2D)c);
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					if (cols[i].gameObject == cols[j].gameObject) continue;
					var a = cols[i].bounds; var b = cols[j].bounds;
					if (!Overlap2D(a, b)) continue;
					now.Add(cols[i].GetInstanceID() < cols[j].GetInstanceID() ? (cols[i], cols[j]) : (cols[j], cols[i]));
				}
			// Only the enter and exit messages are sent here; Unity also sends OnTriggerStay2D
			// while a pair keeps touching, which this stub never does.
			foreach (var p in now) if (!s_Touching.Contains(p)) SendPair(p, "OnTriggerEnter2D");
			foreach (var p in s_Touching.ToArray()) if (!now.Contains(p)) SendPair(p, "OnTriggerExit2D");
			s_Touching.Clear();
			s_Touching.UnionWith(now);
		}
		static bool Overlap2D(Bounds a, Bounds b)
		{
			var amin = a.min; var amax = a.max; var bmin = b.min; var bmax = b.max;
			return amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y;
		}
		static void SendPair((Collider2D, Collider2D) p, string message)
		{
			Send(p.Item1, p.Item2, message);
			Send(p.Item2, p.Item1, message);
		}
		// Sent to disabled scripts too, as Unity does.
		static void Send(Collider2D self, Collider2D other, string message)
		{
			if (!self || !other) return;
			foreach (var c in self.gameObject.m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed) Messages.Send(c, message, other);
		}
	}
}
