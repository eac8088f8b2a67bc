// Stand-in for Unity's image and material types (Texture, Texture2D, RenderTexture, Sprite, Material, Shader, Graphics,
// TextAsset): blank images that keep their size and pixels set by code; nothing is drawn.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Textures only hold sizes and any pixels set by code. Graphics.Blit records its source on a
	/// render texture, so a later ReadPixels from RenderTexture.active copies that source's pixels.
	/// LoadImage takes just the width and height from an image header.
	/// </summary>
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }
	public enum RenderTextureReadWrite { Default, Linear, sRGB }
	public enum SpriteMeshType { FullRect, Tight }

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;   // kept only once code sets pixels (a blank image needs no memory)
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// The mipChain argument is ignored; Unity uses it to decide whether mipmap levels are
		/// created.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = width; m_Height = height; format = textureFormat;
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0) return Color.clear;
			if (m_Pixels == null) return Color.clear;
			x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1);
			return m_Pixels[y * m_Width + x];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
			if (m_Pixels == null) m_Pixels = new Color[m_Width * m_Height];
			m_Pixels[y * m_Width + x] = color;
		}
		public void SetPixels(Color[] colors)
		{
			if (m_Pixels == null) m_Pixels = new Color[m_Width * m_Height];
			Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length));
		}
		/// <summary>
		/// Does nothing here; Unity uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public bool Resize(int width, int height)
		{
			m_Width = width; m_Height = height; m_Pixels = null;
			return true;
		}
		// Copies from the active render texture (blank here) into this texture.
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			var rt = RenderTexture.active;
			if ((rt == null || !(rt.m_Source is Texture2D)) && m_Pixels == null) return;
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					SetPixel(destX + i, destY + j, rt == null ? Color.clear : rt.GetPixel((int)source.x + i, (int)source.y + j));
		}
		// The image keeps its size (read from a PNG or JPEG header); the pixels stay blank.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize.TryRead(data, out w, out h)) return false;
			Resize(w, h);
			return true;
		}
	}

	internal static class ImageSize
	{
		public static bool TryRead(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte marker = d[i + 1];
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}
		public static Texture2D Load(string path)
		{
			var tex = new Texture2D(0, 0);
			tex.name = Path.GetFileNameWithoutExtension(path);
			if (File.Exists(path)) tex.LoadImage(File.ReadAllBytes(path));
			return tex;
		}
	}

	public sealed class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTextureFormat format { get; set; }
		public int depth { get; set; }
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width; m_Height = height; this.depth = depth; this.format = format;
		}
		internal Texture m_Source;
		internal Color GetPixel(int x, int y) { var t = m_Source as Texture2D; return t == null ? Color.clear : t.GetPixel(x, y); }
		/// <summary>
		/// Each call makes a new render texture and ReleaseTemporary does nothing, where Unity
		/// reuses pooled ones.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) { return new RenderTexture(width, height, depthBuffer, format); }
		public static void ReleaseTemporary(RenderTexture temp) { }
		public bool Create() { return true; }
	}

	public static class Graphics
	{
		// Copies the source image into the destination render texture (or the screen when null).
		public static void Blit(Texture source, RenderTexture dest) { if (dest != null) dest.m_Source = source; }
		/// <summary>
		/// The material is ignored: the destination gets the source unchanged, where Unity draws
		/// through the material's shader.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest); }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		/// <summary>
		/// Centered on zero whatever the pivot, where Unity offsets the bounds by the pivot.
		/// </summary>
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
		{
			return Create(texture, rect, pivot, pixelsPerUnit);
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here; Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly System.Collections.Generic.Dictionary<string, object> m_Props = new System.Collections.Generic.Dictionary<string, object>();
		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
		public Material(Material source) { shader = source.shader; name = source.name; foreach (var p in source.m_Props) m_Props[p.Key] = p.Value; }
		T Get<T>(string n) { object v; return m_Props.TryGetValue(n, out v) && v is T ? (T)v : default(T); }
		public void SetFloat(string name, float value) { m_Props[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetInt(string name, int value) { m_Props[name] = value; }
		public int GetInt(string name) { return Get<int>(name); }
		public void SetColor(string name, Color value) { m_Props[name] = value; }
		public Color GetColor(string name) { return Get<Color>(name); }
		public void SetTexture(string name, Texture value) { m_Props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name); }
		public void SetTextureOffset(string name, Vector2 value) { m_Props[name + "_ST_offset"] = value; }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}
}
