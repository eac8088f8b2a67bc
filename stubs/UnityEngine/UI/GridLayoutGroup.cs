// Stand-in for Unity's UnityEngine.UI.GridLayoutGroup (no engine here): puts the children in rows of cells from the top left.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint
		{
			Flexible = 0,
			FixedColumnCount = 1,
			FixedRowCount = 2
		}

		private int m_ConstraintCount = 2;

		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing = Vector2.zero;
		public Constraint constraint = Constraint.Flexible;

		public int constraintCount
		{
			get { return m_ConstraintCount; }
			set { m_ConstraintCount = Mathf.Max(1, value); }
		}

		// Cells per row: fixed, from a fixed row count, or as many as fit the group's width.
		private int Columns(int childCount)
		{
			if (constraint == Constraint.FixedColumnCount)
				return m_ConstraintCount;
			if (constraint == Constraint.FixedRowCount)
				return Mathf.Max(1, Mathf.CeilToInt(childCount / (float)m_ConstraintCount));
			float width = rectTransform != null ? rectTransform.rect.width : 0f;
			return Mathf.Max(1, Mathf.FloorToInt((width + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
		}

		public override void SetLayoutHorizontal()
		{
			List<RectTransform> children = rectChildren;
			int columns = Columns(children.Count);
			for (int i = 0; i < children.Count; i++)
				SetChildAlongAxis(children[i], 0, (i % columns) * (cellSize.x + spacing.x), cellSize.x);
		}

		public override void SetLayoutVertical()
		{
			List<RectTransform> children = rectChildren;
			int columns = Columns(children.Count);
			for (int i = 0; i < children.Count; i++)
				SetChildAlongAxis(children[i], 1, (i / columns) * (cellSize.y + spacing.y), cellSize.y);
		}
	}
}
