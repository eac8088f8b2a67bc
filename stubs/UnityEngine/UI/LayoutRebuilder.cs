// Stand-in for Unity's UnityEngine.UI.LayoutRebuilder (no engine here): runs the layout groups under a rect at once, parents before children.
namespace UnityEngine.UI
{
	public class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if (layoutRoot == null || !layoutRoot.gameObject.activeInHierarchy)
				return;

			foreach (LayoutGroup group in layoutRoot.GetComponents<LayoutGroup>())
			{
				if (!group.IsActive())
					continue;
				group.SetLayoutHorizontal();
				group.SetLayoutVertical();
			}

			for (int i = 0; i < layoutRoot.childCount; i++)
				ForceRebuildLayoutImmediate(layoutRoot.GetChild(i) as RectTransform);
		}
	}
}
