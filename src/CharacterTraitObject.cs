/*
 * Pairs a personality trait with an expiry value and keeps the static trait tables: which
 * personality traits clash, the full personality list, and the traits a battlemaster can teach.
 * GetConflictingTraits builds a new list on every call, so callers may change it freely.
 * PlayerRelationship's constructor uses it to take affection away when the other character holds a
 * trait that opposes one of ours.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterTraitObject {

    //personality traits:
    public CharacterTrait TraitEnum;

    /// <summary>
    /// Starts at -1 when no expiry is assigned.
    /// </summary>
    public int ExpireDate = -1;

    /// <summary>
    /// Every clash is recorded from both sides. For example, Honorable lists Treacherous and
    /// SelfPreserving, and each of those lists Honorable back. Extravagant clashes with both
    /// Thrifty and Greedy in the same way.
    /// </summary>
    public static List<CharacterTrait> GetConflictingTraits(CharacterTrait trait) {
        List<CharacterTrait> conflicts = new List<CharacterTrait>();
        switch (trait) {
            case CharacterTrait.Treacherous:
                conflicts.Add(CharacterTrait.Honorable);
                break;
            case CharacterTrait.Honorable:
                conflicts.Add(CharacterTrait.Treacherous);
                conflicts.Add(CharacterTrait.SelfPreserving);
                break;
            case CharacterTrait.SelfPreserving:
                conflicts.Add(CharacterTrait.Honorable);
                break;
            case CharacterTrait.Submissive:
                conflicts.Add(CharacterTrait.Proud);
                break;
            case CharacterTrait.OpenMinded:
                conflicts.Add(CharacterTrait.Stubborn);
                break;
            case CharacterTrait.Stubborn:
                conflicts.Add(CharacterTrait.OpenMinded);
                break;
            case CharacterTrait.Cautious:
                conflicts.Add(CharacterTrait.Rash);
                break;
            case CharacterTrait.Rash:
                conflicts.Add(CharacterTrait.Cautious);
                break;
            case CharacterTrait.Ambitious:
                conflicts.Add(CharacterTrait.Content);
                break;
            case CharacterTrait.Content:
                conflicts.Add(CharacterTrait.Ambitious);
                break;
            case CharacterTrait.Thrifty:
                conflicts.Add(CharacterTrait.Extravagant);
                break;
            case CharacterTrait.Extravagant:
                conflicts.Add(CharacterTrait.Thrifty);
                conflicts.Add(CharacterTrait.Greedy);
                break;
            case CharacterTrait.Greedy:
                conflicts.Add(CharacterTrait.Extravagant);

                break;
            case CharacterTrait.Skeptic:
                conflicts.Add(CharacterTrait.Optimist);
                break;
            case CharacterTrait.Optimist:
                conflicts.Add(CharacterTrait.Skeptic);
                break;
            case CharacterTrait.Harsh:
                conflicts.Add(CharacterTrait.Merciful);
                break;
            case CharacterTrait.Merciful:
                conflicts.Add(CharacterTrait.Harsh);
                break;
            case CharacterTrait.Charismatic:
                conflicts.Add(CharacterTrait.Repulsive);
                break;
            case CharacterTrait.Repulsive:
                conflicts.Add(CharacterTrait.Charismatic);
                break;
            case CharacterTrait.Proud:
                conflicts.Add(CharacterTrait.Submissive);
                conflicts.Add(CharacterTrait.Modest);
                break;
            case CharacterTrait.Modest:
                conflicts.Add(CharacterTrait.Proud);
                break;
            // Returns an empty list, so Insane never costs affection through the conflict check;
            // PlayerRelationship's constructor adds its own Insane adjustment instead.
            case CharacterTrait.Insane:
            //conflicts with everyone except other insane, but this is handled betweeen both
                break;
        }
        // A trait with no case, such as Juggernaut or Swift, also gets an empty list.
        return conflicts;
    }

    /// <summary>
    /// Twenty-two traits, and each one has a case in GetConflictingTraits. The battlemaster traits
    /// are not in this array.
    /// </summary>
    public static CharacterTrait[] PersonalityTraits = new CharacterTrait[] {
        CharacterTrait.Treacherous,
        CharacterTrait.Honorable,
        CharacterTrait.SelfPreserving,
        CharacterTrait.Submissive,
        CharacterTrait.OpenMinded,
        CharacterTrait.Stubborn,
        CharacterTrait.Cautious,
        CharacterTrait.Rash,
        CharacterTrait.Ambitious,
        CharacterTrait.Content,
        CharacterTrait.Thrifty,
        CharacterTrait.Extravagant,
        CharacterTrait.Greedy,
        CharacterTrait.Skeptic,
        CharacterTrait.Optimist,
        CharacterTrait.Harsh,
        CharacterTrait.Merciful,
        CharacterTrait.Charismatic,
        CharacterTrait.Repulsive,
        CharacterTrait.Proud,
        CharacterTrait.Modest,
        CharacterTrait.Insane
    };

    //This list will exclude anything that the player can't teach, like exalted traits and others they already know
    public static CharacterTrait[] BattlemasterTeachableTraits = new CharacterTrait[] {
        CharacterTrait.Juggernaut,
        CharacterTrait.Vigilant,
        CharacterTrait.Swift,
        CharacterTrait.SecondWind,
        CharacterTrait.FitnessFreak
    };

}
