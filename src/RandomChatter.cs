/*
 * Pairs a line of dialogue with the NPC type that says it.
 */
using UnityEngine;

public class RandomChatter
{
    public NpcType NPC;
    public string Dialogue;
}
