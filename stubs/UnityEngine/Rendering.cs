// Stand-in for Unity's rendering components (Renderer, SpriteRenderer, MeshRenderer, LineRenderer, Camera, Light,
// ParticleSystem): holders of their settings; nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Renderer : Component
	{
		bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public Material material { get; set; }
		/// <summary>
		/// The ID and the name are kept apart here, whereas in Unity setting one changes the other.
		/// </summary>
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		/// <summary>
		/// Always a zero-size box at the transform's position, whereas Unity's bounds cover the
		/// drawn geometry.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public SpriteMaskInteraction maskInteraction { get; set; }
		public Vector2 size { get; set; }
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];
		public int positionCount { get { return m_Positions.Length; } set { Array.Resize(ref m_Positions, Math.Max(0, value)); } }
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public Vector3 GetPosition(int index) { return m_Positions[index]; }
		public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < m_Positions.Length; i++) m_Positions[i] = positions[i]; }
	}

	// An orthographic or perspective view; the main camera is the enabled one tagged MainCamera.
	public sealed class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					var c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public Color backgroundColor { get; set; } = Color.black;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		/// <summary>
		/// The viewport rect is ignored here, whereas Unity's pixel size is scaled by it.
		/// </summary>
		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }
		/// <summary>
		/// Draws nothing and leaves targetTexture untouched, whereas Unity renders into it.
		/// </summary>
		public void Render() { }

		// Half extents of the view at a distance along the view direction.
		Vector2 HalfView(float distance)
		{
			float h = orthographic ? orthographicSize : Mathf.Abs(distance) * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			var half = HalfView(local.z);
			return new Vector3(half.x == 0 ? 0.5f : local.x / (2f * half.x) + 0.5f, half.y == 0 ? 0.5f : local.y / (2f * half.y) + 0.5f, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			var half = HalfView(position.z);
			var local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			var near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			var far = ScreenToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(near, far - near);
		}
	}

	public sealed class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
		public float range { get; set; } = 10f;
	}

	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public int particleCount { get; private set; }
		public void Play() { Play(true); }
		/// <summary>
		/// Nothing is emitted, so particleCount stays zero, whereas Unity spawns particles while
		/// playing.
		/// </summary>
		public void Play(bool withChildren) { isPlaying = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { particleCount = 0; }
	}
}
