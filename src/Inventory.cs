using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An inventory panel (the party's packs, the character panel, loot): a width by height grid of
/// slots, each slot an instance of the item prefab carrying ItemOnObject. The static events tell
/// the game when an item is equipped, unequipped or consumed from any panel.
/// </summary>
public class Inventory : MonoBehaviour
{
	public delegate void ItemDelegate(Item item);
	public delegate void ConsumeItemDelegate(ConsumeItem item);
	public delegate bool CanEquipItemDelegate(Item item);

	public static event ItemDelegate ItemEquip;
	public static event ItemDelegate UnEquipItem;
	public static event ConsumeItemDelegate ItemConsumed;
	public static event CanEquipItemDelegate CanWeEquipItem;

	public int width = 4;
	public int height = 5;
	public int slotSize = 50;
	public List<Item> ItemsInInventory = new List<Item>();

	[SerializeField] Transform SlotContainer;
	[SerializeField] GameObject prefabItem;

	/// <summary>
	/// Raised by a consumable slot when it is clicked.
	/// </summary>
	public static void ConsumeItem(ConsumeItem item)
	{
		if (ItemConsumed != null)
		{
			ItemConsumed(item);
		}
	}

	/// <summary>
	/// Raised by a gear slot of the packs when it is clicked: the item is equipped if every
	/// listener allows it.
	/// </summary>
	public static void EquipItem(Item item)
	{
		if (ItemEquip != null && (CanWeEquipItem == null || CanWeEquipItem(item)))
		{
			ItemEquip(item);
		}
	}

	/// <summary>
	/// Raised by a gear slot of the character panel when it is clicked.
	/// </summary>
	public static void UnequipItem(Item item)
	{
		if (UnEquipItem != null)
		{
			UnEquipItem(item);
		}
	}

	/// <summary>
	/// Shows the party's packs.
	/// </summary>
	public void openInventory()
	{
		gameObject.SetActive(true);
		ReloadInventoryScreen();
		FModSounds.Instance.PlayOneShot(FModEvents.OpenInventory);
	}

	/// <summary>
	/// Shows the loot that is not yet taken.
	/// </summary>
	public void openInventory(List<LootDetails> loot)
	{
		gameObject.SetActive(true);
		RemoveAllFromSlots();
		for (int i = 0; i < loot.Count; i++)
		{
			if (!loot[i].looted)
			{
				Item item = GuildManager.Instance.ItemDataBase.getItemByGUID(loot[i].uniqueItemId);
				if (item != null)
				{
					AddSlot(item);
				}
			}
		}
		FModSounds.Instance.PlayOneShot(FModEvents.OpenInventory);
	}

	public void closeInventory()
	{
		gameObject.SetActive(false);
		EventManager.Instance.TriggerInventoryClosed(this);
	}

	public void ReloadInventoryScreen()
	{
		RemoveAllFromSlots();
		IList<Item> items = PartyManager.Instance.InventoryItems;
		for (int i = 0; i < items.Count; i++)
		{
			AddSlot(items[i]);
		}
	}

	public void RemoveAllFromSlots()
	{
		foreach (Transform child in SlotContainer)
		{
			Destroy(child.gameObject);
		}
		ItemsInInventory = new List<Item>();
	}

	/// <summary>
	/// Disabled items are faded and cannot be used, e.g. while an item is being aimed at a
	/// character.
	/// </summary>
	public void SetItemsUsable(bool usable)
	{
		foreach (Transform child in SlotContainer)
		{
			child.GetComponent<ItemOnObject>().SetItemEnabled(usable);
		}
	}

	/// <summary>
	/// Adds count of the item from the item database to the party's pack, which the panel lists as it opens.
	/// </summary>
	public void addItemToInventory(ShortGuid id, int count)
	{
		Item item = GuildManager.Instance.ItemDataBase.getItemByGUID(id);
		item.itenCount = count;
		PartyManager.Instance.AddItemToInventory(item);
	}

	/// <summary>
	/// Adds count to a stack of the same item that has room; false when there is none.
	/// </summary>
	public bool checkIfItemAllreadyExist(ShortGuid id, int count)
	{
		for (int i = 0; i < ItemsInInventory.Count; i++)
		{
			Item item = ItemsInInventory[i];
			if ((ShortGuid)item.uniqueID == id && item.itenCount + count <= item.maxStack)
			{
				item.itenCount += count;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Splits any stack above its max into further slots.
	/// </summary>
	public void stackableSettings()
	{
		for (int i = 0; i < ItemsInInventory.Count; i++)
		{
			Item item = ItemsInInventory[i];
			while (item.itenCount > item.maxStack)
			{
				Item rest = item.getCopy();
				rest.itenCount = item.itenCount - item.maxStack;
				item.itenCount = item.maxStack;
				AddSlot(rest);
				item = rest;
			}
		}
	}

	/// <summary>
	/// Reads the items back from the slots, in slot order.
	/// </summary>
	public void updateItemList()
	{
		ItemsInInventory = new List<Item>();
		foreach (Transform child in SlotContainer)
		{
			ItemsInInventory.Add(child.GetComponent<ItemOnObject>().item);
		}
	}

	private void AddSlot(Item item)
	{
		GameObject slot = Instantiate(prefabItem, SlotContainer);
		slot.GetComponent<ItemOnObject>().item = item;
		ItemsInInventory.Add(item);
	}
}
