/*
 * Sleep stops a character from acting: it disables attacks, skips the character's next combat turn
 * on every tick, and shows a sleep effect over its head.
 */
using UnityEngine;


public class DebuffSleep : DebuffBase
{
    public DebuffSleep(BaseClass character, BaseClass secondaryCharacter, int roundsTolast)
        : base(character, secondaryCharacter, roundsTolast, ResistType.SLEEP)
    {
        mResourceIcon = "sleeping";
        mName = Resist.Name[(int)ResistType.SLEEP];
        mDescription = "Unable to act. Any damage incurred will dispel the condition.";
        this.IconClassName = "debuffsleep";
        ConditionEffectOnPlayerToLoadLoc = "Prefabs/Combat/GeneralEffects/Sleep/Sleep.prefab";
        ConditionEffectOnPlayer = GameObject.Instantiate(Loader.Instance.LoadAsset(ConditionEffectOnPlayerToLoadLoc), Vector3.zero, Quaternion.identity );

        // Passing false keeps the local transform values, so the effect sits in the stage render
        // space at the character's center plus 60 up and 1 in depth.
        ConditionEffectOnPlayer.transform.SetParent(character.StageObject.GetStageRenderTransform(), false);
        ConditionEffectOnPlayer.transform.localPosition = character.StageObject.GetCenterOfCharacter().localPosition + new Vector3(0, 60, 1);
        AttackDisabled = true;
    }

    public override bool ProcessNextTurn( BaseClass character ) {
        bool res = base.ProcessNextTurn( character );

        AddStatusText();

        character.SkipNextCombatTurn = true;

        return res;
    }

    /// <summary>
    /// Returns true where the base returns false; the description says damage dispels the
    /// condition.
    /// </summary>
    public override bool OnDamageReceived()
    {
        return true;
    }
}
