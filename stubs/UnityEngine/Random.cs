// Stand-in for Unity's UnityEngine.Random: one seedable generator (Random.InitState makes runs repeat).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random(0);

		public static void InitState(int seed) { s_Rng = new System.Random(seed); }
		public static float value { get { return (float)s_Rng.NextDouble(); } }
		// Float range includes max; int range excludes max (as Unity).
		public static float Range(float min, float max) { return min + (float)s_Rng.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }
		public static Vector2 insideUnitCircle
		{
			get
			{
				float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
			}
		}
		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}
}
