/*
 * Holds a dungeon's size, floor count and a list of loot entries added from outside; NumLoot and
 * GetLoot read that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LootDetails
{
    public bool looted = false;
    public ShortGuid uniqueItemId = ShortGuid.Empty;
}

public class DungeonDetails
{
    public DungeonDetails(DungeonSize size, int numFloors)
    {
        mDungeonSize = size;
        mNumFloors = numFloors;
    }

    public DungeonSize Size
    {
        get
        {
            return mDungeonSize;
        }
    }

    public int NumLoot
    {
        // Counts only entries added through AddToLootTable.
        get
        {
            return mLootableObjects.Count;
        }
    }

    public int NumFloors
    {
        get
        {
            return mNumFloors;
        }
    }

    public void AddToLootTable(LootDetails loot)
    {
        mLootableObjects.Add(loot);
    }

    public void GenerateLoot()
    {
        int numLoot = 0;
        // Unity's integer Random.Range excludes its upper bound: SMALL gives 2 to 4, MEDIUM 4 to
        // 6, LARGE 6 to 8, HUMONGOUS 8 to 10; any unlisted size leaves 0.
        switch (mDungeonSize)
        {
            case DungeonSize.TINY:
                numLoot = 1000;
                break;
            case DungeonSize.SMALL:
                numLoot = UnityEngine.Random.Range(2, 5);
                break;
            case DungeonSize.MEDIUM:
                numLoot = UnityEngine.Random.Range(4, 7);
                break;
            case DungeonSize.LARGE:
                numLoot = UnityEngine.Random.Range(6, 9);
                break;
            case DungeonSize.HUMONGOUS:
                numLoot = UnityEngine.Random.Range(8, 11);
                break;
        }
    }

    public LootDetails GetLoot(int index)
    {
        // The index must lie from 0 to NumLoot - 1, or the list throws
        // ArgumentOutOfRangeException.
        return mLootableObjects[index];
    }

    private DungeonSize mDungeonSize;

    private int mNumFloors;

    private List<LootDetails> mLootableObjects = new List<LootDetails>();

}
