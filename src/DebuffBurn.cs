using UnityEngine;
using CharacterEnums;

public class DebuffBurn : DebuffBase
{
    /// <summary>
    /// Share of the burning character's maximum health lost at the start of each of its turns.
    /// </summary>
    public const float DAMAGE_PER_TURN = 0.08f;

    public DebuffBurn(BaseClass character, BaseClass secondaryCharacter, int roundsTolast)
        : base(character, secondaryCharacter, roundsTolast, ResistType.BURN)
    {
        mResourceIcon = "burning";
        mName = "Burn";
        mDescription = "Takes Fire damage at the start of every turn.";
        IconClassName = "debuffburn";
    }

    /// <summary>
    /// Fire damage of DAMAGE_PER_TURN of maximum health, at least 1, dealt by whoever set the
    /// fire.
    /// </summary>
    public override bool ProcessNextTurn(BaseClass character)
    {
        bool res = base.ProcessNextTurn(character);
        AddStatusText();
        float dmg = Mathf.Max(1f, Mathf.Round(character.GetMaxSubStat(CharacterSubStats.HP) * DAMAGE_PER_TURN));
        character.TakeDamage(this, DamageType.BURN, dmg, mSecondaryCharacter, false, true);
        return res;
    }
}
