using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An inventory slot holding a consumable: clicking it asks the inventory's listeners to use the
/// item, and ItemEffectsActivated spends one of the stack once its effects are applied.
/// </summary>
public class ConsumeItem : MonoBehaviour, IPointerClickHandler
{
	/// <summary>
	/// The character equipment panel; set by EquipmentSystem.Start.
	/// </summary>
	public static EquipmentSystem eS;

	public Item item;

	public void OnPointerClick(PointerEventData eventData)
	{
		if (item != null && item.IsConsumable)
		{
			Inventory.ConsumeItem(this);
		}
	}

	/// <summary>
	/// One of the stack is used up; an emptied slot goes away.
	/// </summary>
	public void ItemEffectsActivated()
	{
		GuildManager.Instance.RemoveItemFromGuildInventory(item);
		if (item.itenCount <= 0)
		{
			Destroy(gameObject);
		}
	}
}
