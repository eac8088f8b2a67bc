// Stand-in for Unity's UnityEngine.GameObject (no engine here): name, tag, layer, active state, components, lookup.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_Components = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal bool m_KeepOnLoad;
		[NonSerialized] internal bool m_IsPrefab;    // kept out of the scene: no messages, not found
		bool m_ActiveSelf = true;

		/// <summary>
		/// A plain field here, so any string may be set; Unity throws for a tag not defined in the
		/// project's tag list.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			m_IsPrefab = prefab;
			// Every object gets a RectTransform here; in Unity a new GameObject gets a plain
			// Transform.
			m_Transform = new RectTransform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!prefab) PlayerLoop.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || m_IsPrefab) return false;
				for (var t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (was != now) PlayerLoop.OnActiveChanged(this, now);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform) || componentType == typeof(RectTransform)) return m_Transform;
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			PlayerLoop.OnComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(m_Transform, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			var go = t.m_GameObject;
			if (!includeInactive && !go.m_ActiveSelf) return;
			foreach (var c in go.m_Components) if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
			foreach (var child in t.m_Children.ToArray()) Collect(child, includeInactive, list);
		}
		public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (var t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.m_GameObject.activeInHierarchy && !m_IsPrefab) continue;
				foreach (var c in t.m_GameObject.m_Components) if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		// ---- lookup among the scene's objects ----
		// Find("name") or Find("a/b/c"): active objects only, as in Unity; "/a" matches a root only.
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			bool rootOnly = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			foreach (var go in PlayerLoop.SceneObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				var t = go.m_Transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.m_Parent;
					ok = t != null && t.m_GameObject.name == parts[i];
				}
				if (ok && rootOnly && t.m_Parent != null) ok = false;
				if (ok) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		/// <summary>
		/// A tag that is not defined just finds nothing here (null here, an empty array below);
		/// Unity throws for such a tag in both lookups.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return PlayerLoop.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.tag == tag);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return PlayerLoop.SceneObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
		}

		internal override void DestroyNow() { PlayerLoop.DestroyGameObject(this); }
	}
}
