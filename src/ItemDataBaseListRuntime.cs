/*
 * Builds an in-memory catalogue of item templates in code, looks them up by id or name, and writes
 * or reads the whole list through ES2. Init must run after DynamicDataManager.Instance has its
 * ItemArt entries, since every item takes its sprite from there. Lookups hand back getCopy() of a
 * stored entry. LoadData replaces the catalogue with whatever SaveData wrote.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemDataBaseListRuntime
{

    /// <summary>
    /// Set true only at the very end of Init, so it stays false if building any item throws
    /// partway.
    /// </summary>
    public bool ItemsLoaded = false;
    public List<Item> itemList = new List<Item>();

    /// <summary>
    /// Appends each item to itemList in a fixed order without clearing it first; a lookup that
    /// matches more than one entry returns the earliest of them.
    /// </summary>
    public void Init()
    {
        // Weapons and armour get an itemValue as well as a cost; the accessories and consumables
        // below set only cost, leaving itemValue at whatever the Item constructor gives.
        Item pitchfork = new Item("Pitchfork", "More of a tool than a weapon, nevertheless, it can get the job done.", DynamicDataManager.Instance.ItemArt["pitchfork"].Art, 1, ItemType.Weapon, string.Empty, new List<ItemAttribute>(), "tioPitchFork", RarityTier.Common);
        pitchfork.itemValue = 10;
        pitchfork.cost = 10;
        itemList.Add(pitchfork);
        Item spear = new Item("Spear", "A simple but effective weapon used by many skilled warriors.",  DynamicDataManager.Instance.ItemArt["spear"].Art, 1, ItemType.Weapon, string.Empty, new List<ItemAttribute>(), "tioSpear", RarityTier.Common);
        spear.itemValue = 14;
        spear.cost = 25;
        itemList.Add(spear);
        Item militarySpear = new Item("Military Spear", "An expertly crafted weapon.",  DynamicDataManager.Instance.ItemArt["militarySpear"].Art, 1, ItemType.Weapon, string.Empty, new List<ItemAttribute>(), "tioMilitarySpear", RarityTier.Rare);
        militarySpear.itemValue = 16;
        militarySpear.cost = 35;
        itemList.Add(militarySpear);
        Item wornLeather = new Item("Worn Boiled Leather", "An old, previously used, leather chest piece.",  DynamicDataManager.Instance.ItemArt["wornBoiledLeather"].Art, 1, ItemType.Armor, string.Empty, new List<ItemAttribute>(), "tioWornBoiledLeather", RarityTier.Common);
        wornLeather.itemValue = 7;
        wornLeather.cost = 25;
        itemList.Add(wornLeather);
        Item reinforcedCuirass = new Item("Reinforced Cuirass", "A finely crafted breastplate offering adequate protection.",  DynamicDataManager.Instance.ItemArt["reinforcedCuirass"].Art, 1, ItemType.Armor, string.Empty, new List<ItemAttribute>(), "tioReinforcedCuirass", RarityTier.Rare);
        reinforcedCuirass.itemValue = 15;
        reinforcedCuirass.cost = 50;
        itemList.Add(reinforcedCuirass);
        Item crystalAmulet = new Item("Crystal Amulet", "A mysterious amulet, worn to protect against the undead.",  DynamicDataManager.Instance.ItemArt["crystalAmulet"].Art, 1, ItemType.Accessory, string.Empty, new List<ItemAttribute>(), "tioCrystalAmulet", RarityTier.Rare);
        crystalAmulet.cost = 100;
        itemList.Add(crystalAmulet);
        Item gemRing = new Item("Silver Ring", "It is unclear what benefits this ring contains.",  DynamicDataManager.Instance.ItemArt["gemRing"].Art, 1, ItemType.Accessory, string.Empty, new List<ItemAttribute>(), "tiogemRing", RarityTier.Common);
        gemRing.cost = 30;
        itemList.Add(gemRing);
        // Consumables carry their effect as attributes, e.g. RestoreHP with value 150 here and
        // UseBandage with 1 for the bandage below.
        Item health = new Item("Health Potion", "Restores a moderate amount of health.",  DynamicDataManager.Instance.ItemArt["smallHealth"].Art, 10, ItemType.Consumable, string.Empty, new List<ItemAttribute>(), "tioHealthPotion", RarityTier.Common);
        health.cost = 50;
        health.itemAttributes.Add(new ItemAttribute("RestoreHP", 150));
        itemList.Add(health);
        Item bandage = new Item("Bandage", "Stops bleeding and stabalizes injuries.",  DynamicDataManager.Instance.ItemArt["bandage"].Art, 10, ItemType.Consumable, string.Empty, new List<ItemAttribute>(), "tioBandage", RarityTier.Common);
        bandage.cost = 20;
        bandage.itemAttributes.Add(new ItemAttribute("UseBandage", 1));
        itemList.Add(bandage);
        // Gold reuses the small health potion art but has no effect when used; its stack limit of
        // 99999999 still fits in an int.
        Item gold = new Item("Gold", "The currency used in Caleum.",  DynamicDataManager.Instance.ItemArt["smallHealth"].Art, 99999999, ItemType.Consumable, string.Empty, new List<ItemAttribute>(), "tioGold", RarityTier.Common);
        itemList.Add(gold);

        ItemsLoaded = true;
    }

    //is for getting the item by his id
    public Item getItemByID(string id)
    {
        
        // An empty id returns null at once, so unlike getItemByGUID this never matches an item
        // whose uniqueID is empty.
        if(id == string.Empty)
        {
            return null;
        }
        for (int i = 0; i < itemList.Count; i++)
        {
            
            // Plain ordinal string equality, so ids that differ only in case do not match.
            if (itemList[i].uniqueID == id)
            {
                return itemList[i].getCopy();
            }
        }
        return null;
    }

    /// <summary>
    /// Same linear search as getItemByID but without the empty-id check; returns null when nothing
    /// matches, including on an empty list.
    /// </summary>
    public Item getItemByGUID(string id)
    {
        for (int i = 0; i < itemList.Count; i++)
        {
             if(itemList[i].uniqueID == id) {
                return itemList[i].getCopy();
            }
        }
        return null;
    }

    //is for getting the item by his name
    public Item getItemByName(string name)
    {
        for (int i = 0; i < itemList.Count; i++)
        {
            // Both sides are lowered with the invariant culture, so "gold" finds "Gold"; a null
            // name throws here unless the list is empty.
            if (itemList[i].itemName.ToLowerInvariant().Equals(name.ToLowerInvariant()))
            {
                return itemList[i].getCopy();
            }
        }
        return null;
    }

    public void SaveData(ES2Writer writer)
    {
        // The format is the item count followed by each item's own data in list order, which
        // LoadData reads back in the same order.
        writer.Write(itemList.Count);
        for (var i = 0; i < itemList.Count; i++)
        {
            itemList[i].SaveData(writer);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        // Replaces rather than extends the current list, so any items added by Init are dropped.
        itemList = new List<Item>();

        int items = reader.Read<int>();
        for (var i = 0; i < items; i++)
        {
            // Each item starts with ShortGuid.Empty and is filled by its own LoadData, which must
            // consume exactly what Item.SaveData wrote or every later item reads shifted data.
            Item loadedItem = new Item(ShortGuid.Empty);
            loadedItem.LoadData(reader);
            itemList.Add(loadedItem);
        }
    }

}
