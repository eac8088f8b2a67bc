// Stand-in for Unity's UnityEngine.UI.ScrollRect (no engine here): drags and the wheel move the content inside the viewport, kept in bounds, in step with the vertical scrollbar.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	// The content is taken as anchored at the viewport's top left: anchoredPosition (0, 0) shows its top,
	// y grows as it scrolls down and x falls as it scrolls right.
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		private RectTransform m_Content;
		private Scrollbar m_VerticalScrollbar;
		[System.NonSerialized] private bool m_Dragging;
		// The scrollbar whose changes move the content now (set while enabled).
		[System.NonSerialized] private Scrollbar m_HookedScrollbar;

		public bool horizontal = true;
		public bool vertical = true;
		public float scrollSensitivity = 1f;
		public RectTransform viewport;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public Scrollbar verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
			set
			{
				m_VerticalScrollbar = value;
				if (isActiveAndEnabled)
					HookScrollbar();
				else
					UnhookScrollbar();
				UpdateScrollbar();
			}
		}

		private RectTransform viewRect
		{
			get { return viewport != null ? viewport : transform as RectTransform; }
		}

		// How far the content reaches past the viewport on each axis (0 when it fits).
		private Vector2 Hidden()
		{
			if (m_Content == null || viewRect == null)
				return Vector2.zero;
			Rect contentRect = m_Content.rect;
			Rect view = viewRect.rect;
			return new Vector2(Mathf.Max(0f, contentRect.width - view.width), Mathf.Max(0f, contentRect.height - view.height));
		}

		// 1 shows the top of the content, 0 its bottom.
		public float verticalNormalizedPosition
		{
			get
			{
				float hidden = Hidden().y;
				if (m_Content == null || hidden <= 0f)
					return 0f;
				return 1f - m_Content.anchoredPosition.y / hidden;
			}
			set { SetVerticalNormalizedPosition(value); }
		}

		private void SetVerticalNormalizedPosition(float value)
		{
			if (m_Content == null)
				return;
			float hidden = Hidden().y;
			m_Content.anchoredPosition = new Vector2(m_Content.anchoredPosition.x, (1f - Mathf.Clamp01(value)) * hidden);
			UpdateScrollbar();
		}

		private void MoveContent(Vector2 by)
		{
			if (m_Content == null)
				return;
			Vector2 hidden = Hidden();
			Vector2 position = m_Content.anchoredPosition;
			if (horizontal)
				position.x = Mathf.Clamp(position.x + by.x, -hidden.x, 0f);
			if (vertical)
				position.y = Mathf.Clamp(position.y + by.y, 0f, hidden.y);
			m_Content.anchoredPosition = position;
			UpdateScrollbar();
		}

		private void UpdateScrollbar()
		{
			if (m_VerticalScrollbar == null || m_Content == null || viewRect == null)
				return;
			float contentHeight = m_Content.rect.height;
			m_VerticalScrollbar.size = contentHeight > 0f ? Mathf.Clamp01(viewRect.rect.height / contentHeight) : 1f;
			m_VerticalScrollbar.SetValueWithoutNotify(verticalNormalizedPosition);
		}

		private void HookScrollbar()
		{
			if (m_HookedScrollbar == m_VerticalScrollbar)
				return;
			UnhookScrollbar();
			if (m_VerticalScrollbar != null)
				m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
			m_HookedScrollbar = m_VerticalScrollbar;
		}

		private void UnhookScrollbar()
		{
			if (m_HookedScrollbar != null)
				m_HookedScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
			m_HookedScrollbar = null;
		}

		// The scrollbar moves the content while this is enabled.
		protected override void OnEnable()
		{
			base.OnEnable();
			HookScrollbar();
			UpdateScrollbar();
		}

		protected override void OnDisable()
		{
			UnhookScrollbar();
			m_Dragging = false;
			base.OnDisable();
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive())
				return;
			m_Dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
				return;
			MoveContent(eventData.delta);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			m_Dragging = false;
		}

		// A wheel turned up (positive y) shows more of the top, turned right more of the right; scrollSensitivity units per step.
		public virtual void OnScroll(PointerEventData eventData)
		{
			if (!IsActive())
				return;
			MoveContent(new Vector2(-eventData.scrollDelta.x, -eventData.scrollDelta.y) * scrollSensitivity);
		}
	}
}
