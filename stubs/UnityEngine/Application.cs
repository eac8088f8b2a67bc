// Stand-in for Unity's UnityEngine.Application, Screen, Resolution, Cursor and GUI (no window here).
using System;
using System.IO;

namespace UnityEngine
{
	public enum CursorMode { Auto, ForceSoftware }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public static class Application
	{
		static string s_StreamingAssets, s_Persistent;

		/// <summary>
		/// Always true and isEditor always false, unlike Unity, where both depend on whether the
		/// game runs in the editor.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }

		// Assets/StreamingAssets of the repository: the first folder up from the working folder that has one.
		public static string streamingAssetsPath
		{
			get
			{
				if (s_StreamingAssets != null) return s_StreamingAssets;
				for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
				{
					var p = Path.Combine(d.FullName, "Assets", "StreamingAssets");
					if (Directory.Exists(p)) return s_StreamingAssets = p;
				}
				return Path.Combine(Directory.GetCurrentDirectory(), "Assets", "StreamingAssets");
			}
			set { s_StreamingAssets = value; }
		}
		public static string persistentDataPath
		{
			get
			{
				if (s_Persistent == null) s_Persistent = Path.Combine(Path.GetTempPath(), "unity-standin-persistent");
				Directory.CreateDirectory(s_Persistent);
				return s_Persistent;
			}
			set { s_Persistent = value; }
		}
		/// <summary>
		/// Only logs the address, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static Resolution[] resolutions
		{
			get
			{
				// A fixed list of three sizes, whatever the display.
				return new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1600, height = 900, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
			}
		}
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// The new size shows at once, unlike Unity, where it takes effect after the current
			// frame.
			Screen.width = width; Screen.height = height; fullScreen = fullscreen;
		}
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static Texture2D current { get; private set; }
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { current = texture; }
	}

	public sealed class GUIStyle
	{
		public TextAnchor alignment { get; set; }
	}

	public sealed class GUISkin : Object
	{
		readonly System.Collections.Generic.Dictionary<string, GUIStyle> m_Styles = new System.Collections.Generic.Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s;
			if (!m_Styles.TryGetValue(styleName, out s)) m_Styles[styleName] = s = new GUIStyle();
			return s;
		}
	}

	// Immediate-mode GUI: nothing is drawn here.
	public static class GUI
	{
		public static GUISkin skin { get; set; } = new GUISkin();
		public static void Label(Rect position, string text) { }
	}
}
