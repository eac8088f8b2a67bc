// Stand-in for Unity's UnityEngine.Color (plain values).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Color : IEquatable<Color>
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color blue { get { return new Color(0, 0, 1, 1); } }
		public static Color yellow { get { return new Color(1, 0.921568632f, 0.0156862754f, 1); } }
		public static Color cyan { get { return new Color(0, 1, 1, 1); } }
		public static Color clear { get { return new Color(0, 0, 0, 0); } }
		public static Color operator *(Color c, float d) { return new Color(c.r * d, c.g * d, c.b * d, c.a * d); }
		public static Color operator *(Color x, Color y) { return new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a); }
		public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
		public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
		/// <summary>
		/// The comparison is exact here; Unity's == also counts colors as equal when their
		/// difference is below a small epsilon, and only Equals is exact there.
		/// </summary>
		public static bool operator ==(Color x, Color y) { return x.Equals(y); }
		public static bool operator !=(Color x, Color y) { return !x.Equals(y); }
		public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
		public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }
		public bool Equals(Color o) { return r == o.r && g == o.g && b == o.b && a == o.a; }
		public override bool Equals(object o) { return o is Color && Equals((Color)o); }
		public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}
}
