// Stand-in for Unity's UnityEngine.Mathf, Quaternion, Rect, Bounds and Ray (plain value math).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Plain float math built on System.Math: Mathf wraps its calls, and Quaternion builds
	/// rotations from half-angle axis terms and multiplies them. Rect, Bounds and Ray hold corners,
	/// extents and a normalized direction.
	/// </summary>
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int v) { return Math.Abs(v); }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Max(params float[] values) { float m = values.Length > 0 ? values[0] : 0; foreach (var v in values) if (v > m) m = v; return m; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static int Max(params int[] values) { int m = values.Length > 0 ? values[0] : 0; foreach (var v in values) if (v > m) m = v; return m; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Min(params float[] values) { float m = values.Length > 0 ? values[0] : 0; foreach (var v in values) if (v < m) m = v; return m; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static int Min(params int[] values) { int m = values.Length > 0 ? values[0] : 0; foreach (var v in values) if (v < m) m = v; return m; }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float MoveTowards(float current, float target, float maxDelta)
		{
			return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
		}
	}

	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		static Quaternion Axis(Vector3 axis, float degrees)
		{
			float h = degrees * Mathf.Deg2Rad * 0.5f, s = (float)Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}
		// Unity's order: around z, then x, then y.
		public static Quaternion Euler(float x, float y, float z)
		{
			return Axis(Vector3.up, y) * Axis(Vector3.right, x) * Axis(Vector3.forward, z);
		}
		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }
		public Vector3 eulerAngles
		{
			get
			{
				// inverse of Euler(): rotation matrix elements for the y-x-z product
				float sx = 2f * (w * x - y * z);
				sx = Mathf.Clamp(sx, -1f, 1f);
				float ex = (float)Math.Asin(sx);
				float ey, ez;
				if (Math.Abs(sx) < 0.9999f)
				{
					ey = (float)Math.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
					ez = (float)Math.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
				}
				else
				{
					ey = (float)Math.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
					ez = 0f;
				}
				return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
			}
			set { this = Euler(value); }
		}
		static float Wrap(float a) { a %= 360f; return a < 0 ? a + 360f : a; }

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			var f = forward.normalized;
			if (f == Vector3.zero) return identity;
			var r = Vector3.Cross(upwards, f).normalized;
			if (r == Vector3.zero) r = Vector3.right;
			var u = Vector3.Cross(f, r);
			float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
			float tr = m00 + m11 + m22;
			Quaternion q;
			if (tr > 0f) { float s = (float)Math.Sqrt(tr + 1f) * 2f; q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s); }
			else if (m00 > m11 && m00 > m22) { float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f; q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
			else if (m11 > m22) { float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f; q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s); }
			else { float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f; q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s); }
			return q;
		}
		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			var u = new Vector3(q.x, q.y, q.z);
			var t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}
		public static bool operator ==(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
		public bool Equals(Quaternion o) { return x == o.x && y == o.y && z == o.z && w == o.w; }
		public override bool Equals(object o) { return o is Quaternion && Equals((Quaternion)o); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}

	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		float m_X, m_Y, m_Width, m_Height;
		public Rect(float x, float y, float width, float height) { m_X = x; m_Y = y; m_Width = width; m_Height = height; }
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
		public float x { get { return m_X; } set { m_X = value; } }
		public float y { get { return m_Y; } set { m_Y = value; } }
		public float width { get { return m_Width; } set { m_Width = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public Vector2 position { get { return new Vector2(m_X, m_Y); } set { m_X = value.x; m_Y = value.y; } }
		public Vector2 size { get { return new Vector2(m_Width, m_Height); } set { m_Width = value.x; m_Height = value.y; } }
		public Vector2 center { get { return new Vector2(m_X + m_Width / 2f, m_Y + m_Height / 2f); } }
		public Vector2 min { get { return new Vector2(xMin, yMin); } }
		public Vector2 max { get { return new Vector2(xMax, yMax); } }
		public float xMin { get { return Math.Min(m_X, m_X + m_Width); } }
		public float xMax { get { return Math.Max(m_X, m_X + m_Width); } }
		public float yMin { get { return Math.Min(m_Y, m_Y + m_Height); } }
		public float yMax { get { return Math.Max(m_Y, m_Y + m_Height); } }
		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
		public bool Contains(Vector3 p) { return Contains((Vector2)p); }
		public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
		public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }
		public bool Equals(Rect o) { return m_X == o.m_X && m_Y == o.m_Y && m_Width == o.m_Width && m_Height == o.m_Height; }
		public override bool Equals(object o) { return o is Rect && Equals((Rect)o); }
		public override int GetHashCode() { return m_X.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_Y.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", m_X, m_Y, m_Width, m_Height); }
	}

	[Serializable]
	public struct Bounds
	{
		Vector3 m_Center, m_Extents;
		public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
		public Vector3 min { get { return m_Center - m_Extents; } }
		public Vector3 max { get { return m_Center + m_Extents; } }
		public bool Contains(Vector3 p)
		{
			var a = min; var b = max;
			return p.x >= a.x && p.x <= b.x && p.y >= a.y && p.y <= b.y && p.z >= a.z && p.z <= b.z;
		}
		public override string ToString() { return "Center: " + m_Center + ", Extents: " + m_Extents; }
	}

	public struct Ray
	{
		Vector3 m_Origin, m_Direction;
		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
	}
}
