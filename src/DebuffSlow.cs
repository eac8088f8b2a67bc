/*
 * Slow halves a character's speed through a SPD sub-stat modifier and ends through its own round
 * counter.
 */
using UnityEngine;
using CharacterEnums;


public class DebuffSlow : DebuffBase
{
    StatMod statMod;

    public DebuffSlow( BaseClass character, BaseClass secondaryCharacter, int roundsTolast )
        : base(character, secondaryCharacter, roundsTolast, ResistType.SLOW)
    {
        mResourceIcon = "slowed";
        mName = "Slow";
        mDescription = "Speed is reduced by 50%.";
        ConditionEffectOnPlayerToLoadLoc = "Prefabs/Combat/SpriteEffects/ConditionEffects/slowFX.prefab";
        IconClassName = "debuffslow";

        // Set to last one round longer than the debuff; removing it explicitly on expiry ends its
        // effect.
        statMod = new StatMod( roundsTolast + 1, 0, 0.5f );
        character.AddSubStatMod( CharacterSubStats.SPD, statMod );
    }

    public override bool ProcessNextTurn( BaseClass character ) {
        bool res = base.ProcessNextTurn(character);

        // Counts rounds here: with roundsTolast 2, the first tick gives 1 (kept) and the second
        // gives 2, which removes the modifier and reports the debuff done.
        if ((++mCurrentRound) >= mRoundsToLast ) {
            character.RemoveSubStatMod( CharacterSubStats.SPD, statMod );
            return true;
        }

        return res;
    }

    public override bool ProcessEndOfTurn() {
        // Always false, so end-of-turn processing never ends Slow.
        return false;
    }

}
