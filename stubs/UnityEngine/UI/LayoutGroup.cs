// Stand-in for Unity's UnityEngine.UI.LayoutGroup (no engine here): places the active children of its rect, when enabled and before each frame ends.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		// The children it places: the active ones, in sibling order.
		protected List<RectTransform> rectChildren
		{
			get
			{
				List<RectTransform> children = new List<RectTransform>();
				for (int i = 0; i < transform.childCount; i++)
				{
					RectTransform child = transform.GetChild(i) as RectTransform;
					if (child != null && child.gameObject.activeInHierarchy)
						children.Add(child);
				}
				return children;
			}
		}

		public abstract void SetLayoutHorizontal();
		public abstract void SetLayoutVertical();

		// Puts a child at pos from the group's top left along one axis (0 = x, 1 = y) with the given size,
		// anchored to the top left as Unity's layout groups do.
		protected void SetChildAlongAxis(RectTransform child, int axis, float pos, float size)
		{
			child.anchorMin = new Vector2(0f, 1f);
			child.anchorMax = new Vector2(0f, 1f);
			Vector2 sizeDelta = child.sizeDelta;
			Vector2 anchored = child.anchoredPosition;
			if (axis == 0)
			{
				sizeDelta.x = size;
				anchored.x = pos + size * child.pivot.x;
			}
			else
			{
				sizeDelta.y = size;
				anchored.y = -pos - size * (1f - child.pivot.y);
			}
			child.sizeDelta = sizeDelta;
			child.anchoredPosition = anchored;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetLayoutHorizontal();
			SetLayoutVertical();
		}

		protected virtual void LateUpdate()
		{
			SetLayoutHorizontal();
			SetLayoutVertical();
		}
	}
}
