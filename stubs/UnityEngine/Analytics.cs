// Stand-in for Unity's UnityEngine.Analytics: events are only logged, nothing is sent.
namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, InvalidData }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName)
		{
			if (string.IsNullOrEmpty(customEventName)) return AnalyticsResult.InvalidData;
			Debug.Log("Analytics event: " + customEventName);
			return AnalyticsResult.Ok;
		}
	}
}
