/*
 * Lets the user drag the parent panel across its canvas. A press records where inside the panel
 * the pointer landed, and each drag moves the panel so that point stays under the pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragInventory : MonoBehaviour, IPointerDownHandler, IDragHandler, IEventSystemHandler
{
	private void Awake()
	{
		Canvas parentCanvas = base.GetComponentInParent<Canvas>();
		if (parentCanvas != null)
		{
			this.canvasRectTransform = (parentCanvas.transform as RectTransform);
			this.panelRectTransform = (base.transform.parent as RectTransform);
		}
	}

	public void OnPointerDown(PointerEventData data)
	{
		RectTransformUtility.ScreenPointToLocalPointInRectangle(this.panelRectTransform, data.position, data.pressEventCamera, out this.pointerOffset);
	}

	public void OnDrag(PointerEventData data)
	{
		if (this.panelRectTransform == null)
		{
			return;
		}
		Vector2 localPointerPosition;
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(this.canvasRectTransform, Input.mousePosition, data.pressEventCamera, out localPointerPosition))
		{
			// Subtracting the press offset keeps the grabbed point fixed; without it the panel's
			// pivot would jump to the pointer.
			this.panelRectTransform.localPosition = localPointerPosition - this.pointerOffset;
		}
	}

	private Vector2 pointerOffset;

	private RectTransform canvasRectTransform;

	private RectTransform panelRectTransform;
}
