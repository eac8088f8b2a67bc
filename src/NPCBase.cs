/*
 * Holds an NPC's display name, sex and portrait. On Awake, an unnamed NPC gets a default name
 * chosen by whether Sex is "m" in any letter case.
 */
using System;
using UnityEngine;

public class NpcBase : MonoBehaviour
{
    public string CharacterName;
    public string Sex;
    public Sprite Portrait;

    public void Awake()
    {
        if (CharacterName == string.Empty)
        {
            if (Sex.ToLowerInvariant() == "m")
            {
                CharacterName = "Bob";
            }
            else
            {
                CharacterName = "Jan";
            }
        }
    }
}
