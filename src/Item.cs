using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item: its catalogue data (name, art, type, rarity, attributes such as RestoreHP) and, for a
/// stack, how many it holds (itenCount, up to maxStack).
/// </summary>
[System.Serializable]
public class Item
{
	public string itemName;
	public string uniqueID;
	public string itemDesc;
	public Sprite itemIcon;
	/// <summary>
	/// The name of a model or prefab shown for the item; empty when it has none.
	/// </summary>
	public string itemModel;
	public ItemType itemType;
	public RarityTier rarity;
	public int maxStack = 1;
	public int itenCount = 1;
	public int itemValue;
	public int cost;
	public List<ItemAttribute> itemAttributes = new List<ItemAttribute>();

	public Item(ShortGuid id)
	{
		uniqueID = id;
		itemName = string.Empty;
		itemDesc = string.Empty;
		itemModel = string.Empty;
	}

	public Item(string name, string desc, Sprite icon, int maxStack, ItemType type, string model, List<ItemAttribute> attributes, string id, RarityTier rarity)
	{
		itemName = name;
		itemDesc = desc;
		itemIcon = icon;
		this.maxStack = maxStack;
		itemType = type;
		itemModel = model;
		itemAttributes = attributes;
		uniqueID = id;
		this.rarity = rarity;
	}

	public string DisplayName
	{
		get { return itemName; }
	}

	public bool IsConsumable
	{
		get { return itemType == ItemType.Consumable; }
	}

	/// <summary>
	/// Items that go into one of a character's gear slots (see BaseClass.EquipItem).
	/// </summary>
	public bool IsEquippable
	{
		get { return itemType == ItemType.Weapon || itemType == ItemType.Armor || itemType == ItemType.Accessory || itemType == ItemType.Head; }
	}

	public string ItemNameWithColors
	{
		get { return "<color=#" + RarityColor + ">" + itemName + "</color>"; }
	}

	public string ItemRarityWithColors
	{
		get { return "<color=#" + RarityColor + ">" + rarity.ToString() + "</color>"; }
	}

	private string RarityColor
	{
		get { return rarity == RarityTier.Rare ? "5B8FE1" : "E0DBCA"; }
	}

	public int GetCost()
	{
		return cost;
	}

	/// <summary>
	/// A separate item with the same data and its own attribute list and count.
	/// </summary>
	public Item getCopy()
	{
		Item copy = (Item)MemberwiseClone();
		copy.itemAttributes = new List<ItemAttribute>();
		for (int i = 0; i < itemAttributes.Count; i++)
		{
			copy.itemAttributes.Add(new ItemAttribute(itemAttributes[i].attributeName, itemAttributes[i].attributeValue));
		}
		return copy;
	}

	/// <summary>
	/// Everything but the art (itemIcon) is saved.
	/// </summary>
	public void SaveData(ES2Writer writer)
	{
		// The write order here must match the read order in LoadData.
		writer.Write(uniqueID);
		writer.Write(itemName);
		writer.Write(itemDesc);
		writer.Write(itemModel);
		writer.Write(itemType);
		writer.Write(rarity);
		writer.Write(maxStack);
		writer.Write(itenCount);
		writer.Write(itemValue);
		writer.Write(cost);
		writer.Write(itemAttributes.Count);
		for (int i = 0; i < itemAttributes.Count; i++)
		{
			writer.Write(itemAttributes[i].attributeName);
			writer.Write(itemAttributes[i].attributeValue);
		}
	}

	public void LoadData(ES2Reader reader)
	{
		uniqueID = reader.Read<string>();
		itemName = reader.Read<string>();
		itemDesc = reader.Read<string>();
		itemModel = reader.Read<string>();
		itemType = reader.Read<ItemType>();
		rarity = reader.Read<RarityTier>();
		maxStack = reader.Read<int>();
		itenCount = reader.Read<int>();
		itemValue = reader.Read<int>();
		cost = reader.Read<int>();
		int numAttributes = reader.Read<int>();
		itemAttributes = new List<ItemAttribute>();
		for (int i = 0; i < numAttributes; i++)
		{
			string attributeName = reader.Read<string>();
			int attributeValue = reader.Read<int>();
			itemAttributes.Add(new ItemAttribute(attributeName, attributeValue));
		}
	}
}
