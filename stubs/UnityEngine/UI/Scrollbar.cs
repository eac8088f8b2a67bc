// Stand-in for Unity's UnityEngine.UI.Scrollbar (no engine here): a value in [0, 1] that dragging moves and that fires onValueChanged.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler
	{
		public enum Direction
		{
			LeftToRight,
			RightToLeft,
			BottomToTop,
			TopToBottom
		}

		public class ScrollEvent : UnityEvent<float>
		{
		}

		private float m_Value;
		private float m_Size = 0.2f;

		public Direction direction = Direction.LeftToRight;

		public ScrollEvent onValueChanged = new ScrollEvent();

		public float value
		{
			get { return m_Value; }
			set { Set(value, true); }
		}

		// The handle's share of the bar, in [0, 1].
		public float size
		{
			get { return m_Size; }
			set { m_Size = Mathf.Clamp01(value); }
		}

		// Used by ScrollRect to follow its content without calling back into itself.
		internal void SetValueWithoutNotify(float input)
		{
			Set(input, false);
		}

		private void Set(float input, bool sendCallback)
		{
			float newValue = Mathf.Clamp01(input);
			if (m_Value == newValue)
				return;
			m_Value = newValue;
			if (sendCallback)
				onValueChanged.Invoke(m_Value);
		}

		private bool MayDrag(PointerEventData eventData)
		{
			return IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
		}

		// The handle follows the pointer: a drag across the free length of the bar moves value from 0 to 1.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!MayDrag(eventData) || barRect == null)
				return;

			bool vertical = direction == Direction.BottomToTop || direction == Direction.TopToBottom;
			Rect bar = barRect.rect;
			float freeLength = (vertical ? bar.height : bar.width) * (1f - size);
			if (freeLength <= 0f)
				return;

			float moved = vertical ? eventData.delta.y : eventData.delta.x;
			if (direction == Direction.RightToLeft || direction == Direction.TopToBottom)
				moved = -moved;
			value = m_Value + moved / freeLength;
		}

		private RectTransform barRect
		{
			get { return transform as RectTransform; }
		}
	}
}
