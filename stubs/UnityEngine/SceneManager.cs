// Stand-in for Unity's UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode): a load destroys what is not
// kept with DontDestroyOnLoad, then runs the builder the host registered for that scene name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal string m_Name;
		internal int m_Handle;
		public string name { get { return m_Name; } }
		public override string ToString() { return m_Name; }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
		static readonly List<(string name, AsyncOperation op, int frame)> s_Pending = new List<(string, AsyncOperation, int)>();
		static Scene s_Active;
		static int s_NextHandle;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>Host: the builder that creates a scene's objects (their Awake/OnEnable wait until it returns).</summary>
		public static void RegisterSceneBuilder(string name, Action builder)
		{
			s_Builders[name] = builder;
		}

		public static Scene GetActiveScene() { return s_Active; }

		// As in Unity the load happens at the start of the next frame.
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, null); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			Queue(sceneName, op);
			return op;
		}
		static void Queue(string name, AsyncOperation op)
		{
			if (!s_Builders.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings."); if (op != null) op.Finish(); return; }
			s_Pending.Add((name, op, Time.frameCount));
		}

		/// <summary>Host: loads a scene now (used to start the first scene).</summary>
		public static void LoadSceneNow(string sceneName)
		{
			if (!s_Builders.ContainsKey(sceneName)) throw new ArgumentException("No builder registered for scene " + sceneName);
			Load(sceneName);
		}

		// Called by PlayerLoop at the start of each frame.
		internal static void Process()
		{
			foreach (var p in s_Pending.ToArray())
			{
				if (p.frame >= Time.frameCount) continue;
				if (p.op != null && !p.op.allowSceneActivation) { p.op.m_Progress = 0.9f; continue; }
				s_Pending.Remove(p);
				Load(p.name);
				if (p.op != null) p.op.Finish();
			}
		}

		static void Load(string name)
		{
			foreach (var go in PlayerLoop.SceneObjects())
				if (go.transform.parent == null && !go.m_KeepOnLoad && !go.m_Destroyed) Object.DestroyImmediate(go);
			s_Active = new Scene { m_Name = name, m_Handle = ++s_NextHandle };
			PlayerLoop.Build(s_Builders[name]);
			if (sceneLoaded != null) sceneLoaded(s_Active, LoadSceneMode.Single);
		}

		internal static void Reset()
		{
			s_Pending.Clear();
			s_Active = default(Scene);
		}
	}
}
