/*
 * Taskbar skill labelled Flee. Selecting it shows a general popup with a single Confirm button
 * bound to Cancel, which cancels the current ability and closes the popup. Flee closes the popup
 * and calls the combat engine's flee routine.
 */
using UnityEngine;

public class FleeFight : PlayerSkill
{
    GenPop mPopup;

    public FleeFight(BaseClass c)
        : base(c)
    {
        Name = "Flee";
        mResourceSkillIcon = string.Empty;
        Description = "Attempt to flee. Even if successful, you may sustain heavy damage and injury.";
        mDefaultTargetEnemy = true;
        CanTargetEmptyCell = true;
        CanBeDisabled = false;
        mDamageType = DamageType.NONE;
        mDamageStrength = 0f;
        mStatEffect = -1;
        mStatEffectNumRounds = 0;
        mNumRoundsToChangeHP = 0;
        mHPChangePerRound = 0;
        mRange = 0;
        mFocusCost = 0;
        mCooldownRounds = 0;
        mResourceSkillAnimation = string.Empty;
        mToolTipInfo.name = Name;
        mToolTipInfo.minimalDetails = true;
        CurrentSkillTypeClassification = SkillTypeClassification.NONE;
    }

    public override bool OnSelectedOnTaskBar(BaseClass user)
    {
        // Returns true after showing the popup; nothing else happens until the button is pressed.
        base.OnSelectedOnTaskBar(user);
        GenPop popup = PopupManager.Instance.SpawnGenPop("DEMO BUILD", "This functionality not available in the demo");
        popup.AddButton("Confirm", Cancel);
        popup.Show();

        return true;
    }

    private void Flee()
    {
        PopupManager.Instance.ShutdownCurrentPop();
        CombatEngineTIO.Instance.FleeFromCombat();

    }

    private void Cancel()
    {
        // The ability is cancelled before the popup is closed.
        CombatEngineTIO.Instance.CancelAbility();
        PopupManager.Instance.ShutdownCurrentPop();
    }
}
