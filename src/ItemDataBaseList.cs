using System.Collections.Generic;
using UnityEngine;

public class ItemDataBaseList : ScriptableObject
{

    [SerializeField]
    public List<Item> itemList = new List<Item>();



    //is for getting the item by his id
    public Item getItemByID(ShortGuid id)
    {
        for (int i = 0; i < itemList.Count; i++)
        {

           
            if ((ShortGuid)itemList[i].uniqueID == id)
            {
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
            if (itemList[i].itemName.ToLowerInvariant().Equals(name.ToLowerInvariant()))
            {
                return itemList[i].getCopy();
            }
        }
        return null;
    }

}
