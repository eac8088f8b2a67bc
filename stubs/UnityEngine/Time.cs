// Stand-in for Unity's UnityEngine.Time: a clock that the player loop advances by a fixed step per frame.
namespace UnityEngine
{
	public static class Time
	{
		// Seconds of one frame; fixed so runs repeat.
		public static float frameStep = 1f / 60f;
		public static float timeScale = 1f;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float fixedTime { get { return time; } }
		public static int frameCount { get; internal set; }

		internal static void Advance()
		{
			unscaledDeltaTime = frameStep;
			deltaTime = frameStep * timeScale;
			unscaledTime += unscaledDeltaTime;
			time += deltaTime;
			frameCount++;
		}
		internal static void Reset()
		{
			deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
