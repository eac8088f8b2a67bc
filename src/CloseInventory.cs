/*
 * On a left-button press, plays the close sound, then closes the parent's Inventory and empties
 * its slots; that Inventory is looked up once in Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CloseInventory : MonoBehaviour, IPointerDownHandler, IEventSystemHandler
{
	private void Start()
	{
		this.inv = base.transform.parent.GetComponent<Inventory>();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left)
		{
			FModSounds.Instance.PlayOneShot(FModEvents.CloseInventory);
			this.inv.closeInventory();
			this.inv.RemoveAllFromSlots();
		}
	}

	private Inventory inv;
}
