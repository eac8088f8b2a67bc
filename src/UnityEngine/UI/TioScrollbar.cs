/*
 * Scrollbar that snaps its TioScrollRect's content to a whole grid row when a drag ends. Awake
 * takes the scroll rect from the parent and sets wheel sensitivity to one row step. It also
 * precomputes one snap offset per full row. SnapTo rebuilds the offsets when the row count has
 * changed, then moves content to the nearest one.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class TioScrollbar : Scrollbar, IEndDragHandler, IEventSystemHandler
	{
        private TioScrollRect Tsr;
        private GridLayoutGroup Grid;
        private int numRows;
        private List<Vector3> _positions = new List<Vector3>();
        protected override void Awake()
        {
            base.Awake();
            Tsr = transform.parent.GetComponent<TioScrollRect>();
            Grid = Tsr.content.GetComponent<GridLayoutGroup>();
            if(Grid != null)
            {
                Tsr.scrollSensitivity = Grid.cellSize.y + Grid.spacing.y;
            }
            UpdatePositions();
        }

        private void UpdatePositions()
        {
            if(Grid != null)
            {
                _positions.Clear();
                // Integer division counts only full rows. For example, 7 children with 3 per row
                // give 2 rows, with snap offsets at y 0 and y 110 for a 110 row step; the partial
                // row gets no snap point.
                numRows = Tsr.content.childCount / Grid.constraintCount;
                for(int i=0; i<numRows; ++i)
                {
                    _positions.Add(new Vector3(0, ((Grid.cellSize.y + Grid.spacing.y) * i), 0));
                }
            }
        }

        public void OnScrollbarChangeSnapContents()
        {
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            base.OnDrag(eventData);
        }

        /// <summary>
        /// The empty override makes pressing on the bar do nothing.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            SnapTo();
        }

        private void SnapTo()
        {
            if(Grid == null)
            {
                return;
            }
            // Children may be added or removed after Awake, so the offsets are rebuilt when the
            // full-row count differs.
            if(numRows != Tsr.content.childCount / Grid.constraintCount)
            {
                UpdatePositions();
            }
            if(_positions.Count > 0)
            {
                float minDistance = 9999;
                int savedIndex = 0;
                for(int i=0; i<_positions.Count; ++i)
                {
                    // The distance includes x, but every snap target has x 0, so snapping also
                    // resets content x to 0.
                    float distance = Vector3.Distance(_positions[i], Tsr.content.anchoredPosition);
                    if(distance < minDistance)
                    {
                        minDistance = distance;
                        savedIndex = i;
                    }
                }
                Tsr.content.anchoredPosition = _positions[savedIndex];
            }
        }
	}
}
