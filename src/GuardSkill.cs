/*
 * Guard action. Selecting it immediately raises the user's evasion and defense by a quarter of
 * their current values, ends the user's turn and adds a one-round BuffGuard carrying the skill
 * description.
 */
using UnityEngine;

public class GuardSkill : PlayerSkill
{
    public GuardSkill(BaseClass c)
        : base(c)

    {
        Name = "Guard";
        mResourceSkillIcon = string.Empty;
        Description = "Increase Defense and Evasion by 25% for 1 Round. This will end your turn.";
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
        // The bonus is RoundToInt of 25% of the current value, which rounds halves to even:
        // evasion 30 gives 7.5 and a bonus of 8, and defense 42 gives 10.5 and a bonus of 10.
        StatMod eMod = new StatMod(1, Mathf.RoundToInt(user.GetCurrentSubStat(CharacterEnums.CharacterSubStats.EVA) * 0.25f), 0);
        mLastUser.AddSubStatMod(CharacterEnums.CharacterSubStats.EVA, eMod);

        StatMod defMod = new StatMod(1, Mathf.RoundToInt(user.GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF) * 0.25f), 0);
        mLastUser.AddSubStatMod(CharacterEnums.CharacterSubStats.DEF, defMod);

        // The taskbar is disabled before AbilityFinished so that no second action can be picked.
        CombatEngineTIO.Instance.DisableAllAbilitiesOnTaskBar();

        mLastUser.AbilityFinished();

        Caster.AddBuff(new BuffGuard(Caster, null, 1, Description));

        return true;
    }
}
