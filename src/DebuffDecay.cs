using UnityEngine;
using CharacterEnums;

public class DebuffDecay : DebuffBase
{
    /// <summary>
    /// Share of the decaying character's maximum health lost at the start of each of its turns.
    /// </summary>
    public const float DAMAGE_PER_TURN = 0.03f;

    public DebuffDecay(BaseClass character, BaseClass secondaryCharacter, int roundsTolast)
        : base(character, secondaryCharacter, roundsTolast, ResistType.DECAY)
    {
        mResourceIcon = "genericDebuff";
        mName = "Decay";
        mDescription = "The body withers, losing health at the start of every turn.";
        IconClassName = "debuffdecay";
    }

    /// <summary>
    /// Decay damage of DAMAGE_PER_TURN of maximum health, at least 1.
    /// </summary>
    public override bool ProcessNextTurn(BaseClass character)
    {
        bool res = base.ProcessNextTurn(character);
        AddStatusText();
        float dmg = Mathf.Max(1f, Mathf.Round(character.GetMaxSubStat(CharacterSubStats.HP) * DAMAGE_PER_TURN));
        character.TakeDamage(this, DamageType.DECAY, dmg, mSecondaryCharacter, false, true);
        return res;
    }
}
