using UnityEngine;

/// <summary>
/// Klass to hold data about how long and what type of damage we force enemies
/// to focus on a certain character.
/// </summary>
public class DamageFocus
{
    public BaseClass Character;
    public int CurrentRounds = 0;
    public int TotalRounds = 1;
    public bool CanOverrideFocusCharacter = true;
    public SourceOfDamage Type = SourceOfDamage.BOTH;
}
