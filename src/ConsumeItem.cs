using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An inventory slot: clicking one in the loot window (tagged LootOverlay) takes its item into the
/// party's packs; clicking a consumable asks the inventory's listeners to use the item, and
/// ItemEffectsActivated spends one of the stack once its effects are applied; clicking gear
/// equips it from the packs, or unequips it from the character panel (EquipmentSystem).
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
		Inventory inventory = GetComponentInParent<Inventory>();
		if (item != null && inventory != null && inventory.tag == "LootOverlay")
		{
			PartyManager.Instance.AddItemToInventory(item);
			inventory.ItemsInInventory.Remove(item);
			Destroy(gameObject);
		}
		else if (item != null && item.IsConsumable)
		{
			Inventory.ConsumeItem(this);
		}
		else if (item != null && GetComponentInParent<EquipmentSystem>() != null)
		{
			Inventory.UnequipItem(item);
		}
		else if (item != null)
		{
			Inventory.EquipItem(item);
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
