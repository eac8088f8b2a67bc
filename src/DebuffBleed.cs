using UnityEngine;
using CharacterEnums;

public class DebuffBleed : DebuffBase
{
    /// <summary>
    /// Share of the bleeding character's maximum health lost at the start of each of its turns.
    /// </summary>
    public const float DAMAGE_PER_TURN = 0.05f;

    public DebuffBleed(BaseClass character, BaseClass secondaryCharacter, int roundsTolast)
        : base(character, secondaryCharacter, roundsTolast, ResistType.BLEED)
    {
        mResourceIcon = "bleeding";
        mName = "Bleed";
        mDescription = "Loses health at the start of every turn until the bleeding stops.";
        IconClassName = "debuffbleed";
    }

    /// <summary>
    /// Bleed damage of DAMAGE_PER_TURN of maximum health, at least 1.
    /// </summary>
    public override bool ProcessNextTurn(BaseClass character)
    {
        bool res = base.ProcessNextTurn(character);
        AddStatusText();
        float dmg = Mathf.Max(1f, Mathf.Round(character.GetMaxSubStat(CharacterSubStats.HP) * DAMAGE_PER_TURN));
        character.TakeDamage(this, DamageType.BLEED, dmg, mSecondaryCharacter, false, true);
        return res;
    }
}
