/*
 * Plain data holder pairing a quest name with its description text.
 */
using TIO.Quests;
using UnityEngine;

public class OptionalDungeonQuest
{
    public string Name;
    public string Description;
}
