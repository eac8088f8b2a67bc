/*
 * Steps the active party character by the serialized direction when clicked, then reloads the
 * Inventory screen above it. The button grows to 110% scale on hover and returns to normal size on
 * exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChangeCurrentPlayerBtn : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	public int direction = 0;

	public void OnPointerEnter(PointerEventData eventData)
	{
		GetComponent<RectTransform>().localScale = new Vector3(1.1f, 1.1f, 1.0f);
	}
	public void OnPointerDown(PointerEventData eventData)
	{

	}
	public void OnPointerUp(PointerEventData eventData)
	{

	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// The Inventory is looked up among the parents, so this button must sit inside an
		// Inventory hierarchy.
		PartyManager.Instance.NextCurrentActiveCharacter(direction);
		GetComponentInParent<Inventory>().ReloadInventoryScreen();
	}
	public void OnPointerExit(PointerEventData eventData)
	{
		GetComponent<RectTransform>().localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}
}
