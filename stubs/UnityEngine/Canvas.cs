// Stand-in for Unity's UnityEngine.Canvas (no engine here: nothing is drawn; forcing an update runs the UI layout).
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public float scaleFactor { get; set; } = 1f;

		// Unity brings every canvas's layout up to date before it is read; here that is the layout pass of each canvas.
		public static void ForceUpdateCanvases()
		{
			foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
			{
				RectTransform rect = canvas.transform as RectTransform;
				if (rect != null)
					UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
			}
		}
	}
}
