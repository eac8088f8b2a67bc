/*
 * Wait action. The first use grants +10 evasion through a StatMod and calls AddToFrontOfTurnOrder
 * for the user; later uses skip that step. Every use disables the taskbar, ends the user's action
 * and adds a one-round BuffWait.
 */
using UnityEngine;

public class PassTurn : PlayerSkill
{

    /// <summary>
    /// Cleared on first use and never set back to true in this class, so a second Wait only passes
    /// the turn.
    /// </summary>
    public bool CanDelayTurn = true;

    public PassTurn(BaseClass c)
        : base(c)
    {
        Name = "Wait";
        mResourceSkillIcon = string.Empty;
        Description = "Delay your turn until the end of the current Round. Waiting a second time will pass your turn.";
        mDefaultTargetEnemy = true;
        CanTargetEmptyCell = true;
        CanBeDisabled = false;
        mDamageType = DamageType.NONE;
        mDamageStrength = 0f;
        mStatEffect = -1;
        mStatEffectNumRounds = 0;
        mNumRoundsToChangeHP = 0;
        mHPChangePerRound = 0;
        mFocusCost = 0;
        mCooldownRounds = 0;
        mRange = 0;
        mResourceSkillAnimation = string.Empty;
        mToolTipInfo.name = Name;
        mToolTipInfo.minimalDetails = true;
        CurrentSkillTypeClassification = SkillTypeClassification.NONE;
    }

    public override bool OnSelectedOnTaskBar(BaseClass user)
    {
        base.OnSelectedOnTaskBar(user);
        if (CanDelayTurn)
        {
            StatMod eMod = new StatMod(1, 10, 0);
            mLastUser.AddSubStatMod(CharacterEnums.CharacterSubStats.EVA, eMod);
            CombatEngineTIO.Instance.AddToFrontOfTurnOrder(user);
        }
        CanDelayTurn = false;
        CombatEngineTIO.Instance.DisableAllAbilitiesOnTaskBar();
        mLastUser.AbilityFinished();
        Caster.AddBuff(new BuffWait(Caster, null, 1));
        return true;
    }
}
