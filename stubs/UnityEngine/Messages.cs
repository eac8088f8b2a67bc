// Stand-in for Unity's message dispatch: calls Awake/Start/Update/... and other named methods by reflection (private or public).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

		// The most derived method of that name taking that many arguments.
		static MethodInfo Find(Type type, string name, int args)
		{
			MethodInfo m;
			if (s_Cache.TryGetValue((type, name, args), out m)) return m;
			for (var t = type; t != null && t != typeof(Object) && m == null; t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == args) { m = mi; break; }
			s_Cache[(type, name, args)] = m;
			return m;
		}


		// Calls the method; returns what it returned. Exceptions are logged, as Unity does, and kept for the host.
		public static object Call(object c, string name, object arg)
		{
			var m = arg == null ? Find(c.GetType(), name, 0) : (Find(c.GetType(), name, 1) ?? Find(c.GetType(), name, 0));
			if (m == null) return null;
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { arg };
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException e) { PlayerLoop.Report(e.InnerException ?? e); }
			catch (ArgumentException e) { PlayerLoop.Report(e); }
			return null;
		}

		// Sends a message: a method returning IEnumerator (e.g. a coroutine Start) is started as a coroutine.
		public static void Send(Component c, string name, object arg = null)
		{
			var r = Call(c, name, arg);
			var mb = c as MonoBehaviour;
			if (r is System.Collections.IEnumerator && mb != null && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
				mb.StartCoroutine((System.Collections.IEnumerator)r);
		}
	}
}
