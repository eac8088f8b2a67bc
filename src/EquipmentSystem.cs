/*
 * Registers itself in ConsumeItem's static field at Start; getSlotsInTotal sets slotsInTotal to
 * the sibling Inventory's width times height.
 */
using UnityEngine;

public class EquipmentSystem : MonoBehaviour
{
	private void Start()
	{
		ConsumeItem.eS = base.GetComponent<EquipmentSystem>();
	}

	public void getSlotsInTotal()
	{
		Inventory component = base.GetComponent<Inventory>();
		this.slotsInTotal = component.width * component.height;
	}

	[SerializeField]
	public int slotsInTotal;

	[SerializeField]
	public ItemType[] itemTypeOfSlots = new ItemType[999];
}
