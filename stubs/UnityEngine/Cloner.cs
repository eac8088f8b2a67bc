// Stand-in for Unity's Object.Instantiate copy (no engine here): copies a hierarchy with its components; references to
// objects inside the copied hierarchy are re-pointed to the copies, others stay shared. As Unity's serializer does, a
// game script's public and [SerializeField] fields are copied (lists, arrays and [Serializable] classes deep), while its
// private and non-serializable fields keep the values the copy's own constructor gave them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Assembly s_Stubs = typeof(Object).Assembly;

		public static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				var copy = (Object)CreateInstance(original.GetType());
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var clone = CloneTree(go, map);
			foreach (var pair in map)
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			clone.name = go.name + "(Clone)";
			PlayerLoop.Build(() =>
			{
				if (parent != null) clone.transform.SetParent(parent, worldSpace && position == null);
				if (!parent || !parent.gameObject.m_IsPrefab) PlayerLoop.SetPrefab(clone, false);
				if (position != null) clone.transform.position = position.Value;
				if (rotation != null) clone.transform.rotation = rotation.Value;
			}, clone);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name, true);
			dst.tag = src.tag;
			dst.layer = src.layer;
			if (!src.activeSelf) dst.SetActive(false);
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (var c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var cc = (Component)CreateInstance(c.GetType());
				cc.m_GameObject = dst;
				dst.m_Components.Add(cc);
				map[c] = cc;
			}
			foreach (var child in src.transform.m_Children)
			{
				var cg = CloneTree(child.gameObject, map);
				cg.transform.m_Parent = dst.transform;
				dst.transform.m_Children.Add(cg.transform);
			}
			return dst;
		}

		static object CreateInstance(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly && t.Assembly != s_Stubs) continue;
					bool own = t.Assembly == s_Stubs;
					if (!own && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (!own && !Serializable(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
				}
		}

		// What Unity's serializer keeps: primitives, strings, enums, engine values and objects, lists/arrays of them, [Serializable] game classes.
		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Nested containers pass this check, so a jagged array or a List of arrays is copied
			// here; Unity's serializer does not keep nested containers, so in Unity the copy keeps
			// its constructor's value.
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.Assembly == s_Stubs) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly || t.IsInterface || t.IsAbstract) return false;
			// Any struct outside the core library passes here, while Unity's serializer keeps only
			// structs marked [Serializable].
			return t.IsSerializable || t.IsValueType;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			var o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || depth > 8) return v;
			if (t.IsArray)
			{
				var a = (Array)v;
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) r.Add(CopyValue(e, map, depth + 1));
				return r;
			}
			if (v is IDictionary && t.IsGenericType)
			{
				var r = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in (IDictionary)v) r[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
				return r;
			}
			// A struct comes back as it is, so an Object reference inside it still points into the
			// original hierarchy; Unity's serializer copies the struct's fields and re-points such
			// references to the copy.
			if (t.IsValueType || !Serializable(t) || t.Assembly == typeof(object).Assembly) return v;
			var copy = CreateInstance(t);
			CopyFields(v, copy, map);
			return copy;
		}
	}
}
