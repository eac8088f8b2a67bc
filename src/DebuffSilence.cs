/*
 * Silence prevents the use of unique abilities and shows a silence effect.
 */
using UnityEngine;


public class DebuffSilence : DebuffBase
{
    protected int mChanceToMissTurn;

    public DebuffSilence(BaseClass character, BaseClass secondaryCharacter, int roundsTolast)
        : base(character, secondaryCharacter, roundsTolast, ResistType.SILENCE)
    {
        mResourceIcon = "silenced";
        mName = "Silence";
        mDescription = "Prevents the use of all unique abilities.";
        // Set to 100 and not read anywhere in this class.
        mChanceToMissTurn = 100;
        ConditionEffectOnPlayerToLoadLoc = "Prefabs/Combat/SpriteEffects/ConditionEffects/silenceFX.prefab";
        this.IconClassName = "debuffsilence";
    }
}
