// Stand-in for Unity's UnityEngine.AssetBundle and AssetBundleCreateRequest: a bundle file that exists opens (the files
// are blank placeholders); LoadAsset gives the asset the host registered for that path, else a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}


	public sealed class AssetBundle : Object
	{
		static readonly Dictionary<string, (Object asset, string bundle)> s_Registered = new Dictionary<string, (Object, string)>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, AssetBundle> s_Open = new Dictionary<string, AssetBundle>();
		readonly Dictionary<string, Object> m_Placeholders = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		string m_Path;

		AssetBundle() { }

		/// <summary>Host: the asset (a prefab made with PlayerLoop.CreatePrefab, a Sprite, ...) that LoadAsset returns for
		/// this path (case-insensitive; the path as the game asks for it, or its file name). A GameObject is moved out of
		/// the scene. bundleName (the bundle file's name) makes it part of that bundle's LoadAllAssets.</summary>
		public static void RegisterPrefab(string path, Object prefab, string bundleName = null)
		{
			var go = prefab as GameObject;
			if (go != null && !go.m_IsPrefab) PlayerLoop.MakePrefab(go);
			s_Registered[path] = (prefab, bundleName);
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			var req = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
			req.Finish();
			return req;
		}
		public static AssetBundle LoadFromFile(string path)
		{
			string full = Path.GetFullPath(path);
			if (!File.Exists(full)) { Debug.LogError("Unable to open archive file: " + path); return null; }
			if (s_Open.ContainsKey(full)) { Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded."); return null; }
			var b = new AssetBundle { m_Path = full, name = Path.GetFileName(path) };
			s_Open[full] = b;
			return b;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			s_Open.Remove(m_Path);
			if (unloadAllLoadedObjects) foreach (var o in m_Placeholders.Values) DestroyImmediate(o);
			m_Placeholders.Clear();
			m_Destroyed = true;
		}

		public Object LoadAsset(string name) { return LoadAsset(name, TypeFromPath(name)); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		public Object LoadAsset(string name, Type type)
		{
			(Object asset, string bundle) reg;
			if (s_Registered.TryGetValue(name, out reg) || s_Registered.TryGetValue(Path.GetFileName(name), out reg))
				return type.IsInstanceOfType(reg.asset) ? reg.asset : null;
			Object p;
			if (!m_Placeholders.TryGetValue(name, out p) || !p)
				m_Placeholders[name] = p = Placeholder(type, Path.GetFileNameWithoutExtension(name));
			return p;
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			return s_Registered.Values.Where(r => r.bundle != null && string.Equals(r.bundle, name, StringComparison.OrdinalIgnoreCase) && r.asset is T)
				.Select(r => (T)r.asset).ToArray();
		}
		public Object[] LoadAllAssets() { return LoadAllAssets<Object>(); }

		static Type TypeFromPath(string path)
		{
			switch (Path.GetExtension(path).ToLowerInvariant())
			{
				case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": return typeof(Texture2D);
				case ".txt": case ".json": case ".bytes": case ".xml": case ".csv": return typeof(TextAsset);
				default: return typeof(GameObject);
			}
		}

		// Blank stand-ins for art that is not in the repository.
		static Object Placeholder(Type type, string name)
		{
			Object o;
			if (type == typeof(GameObject) || type == typeof(Object)) o = PlayerLoop.CreatePrefab(name);
			else if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
			else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(1, 1);
			else if (type == typeof(TextAsset)) o = new TextAsset("");
			else if (type == typeof(Material)) o = new Material((Shader)null);
			else if (typeof(Component).IsAssignableFrom(type)) o = PlayerLoop.CreatePrefab(name).AddComponent(type);
			else o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		internal static void Reset() { s_Open.Clear(); s_Registered.Clear(); }
	}
}
