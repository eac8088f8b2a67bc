/*
 * Resolves a slashing melee strike that also bleeds its target when the caster's previous skill
 * was Vanish. DoSkill runs the base setup, records whether Vanish came just before, and starts a
 * coroutine. The coroutine first reveals a vanished caster and waits one second, then schedules
 * DoAnimation after 0.1 s. DealDamage hits the unit on the targeted cell, or damages obstacles
 * when the cell is empty. OnPlayAudio uses the flag set during the reveal to skip the strike sound
 * once.
 */
using System.Collections;
using UnityEngine;



public class AbilityBackstabberPuncture : BaseSkill
{
    /// <summary>
    /// Set on every DoSkill call and read in DealDamage to decide whether the Bleed debuff is
    /// added.
    /// </summary>
    bool makeThemBleed = false;
    bool UseVanishSound;
    public AbilityBackstabberPuncture(BaseClass c)
        : base(c)
    {
        Name = "Puncture";
        mResourceSkillIcon = string.Empty;

        Description = " ";
        mDefaultTargetEnemy = true;

        mDamageType = DamageType.SLASHING;
        mDamageStrength = 0.8f;

        mDamageOnKnockbackCollision = false;

        mFocusCost = FocusCostAmount[1];
        mCooldownRounds = 0;
        mResourceSkillAnimation = "Attack0";
        ExtraRowsEffected = 0;
        ExtraColsEffected = 0;
        CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;

        mRange = 1;
        StatXP = CharacterEnums.CharacterStats.DEX;

        mToolTipInfo.name = Name;

    }

    protected override void DealDamage(float attackStrength)
    {
        Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);
        if (unit != null)
        {
            BaseClass enemy = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted).CharacterClass;
            if (!CheckForBlockOrDodge(enemy))
            {
                float meleeDamageAmount = GetDamageAmount(mLastUser, mDamageStrength, CharacterEnums.CharacterStats.STR);
                bool wasCrit = false;
                if (_CheckForCrit(mLastUser, enemy))
                {
                    wasCrit = true;
                    meleeDamageAmount = GetCritDamageAmount(meleeDamageAmount);
                }

                if (makeThemBleed)
                {
                    DebuffBleed dee = new DebuffBleed(enemy, mLastUser, 2);
                    enemy.AddDebuff(dee);
                }

                enemy.TakeDamage(this, mDamageType, meleeDamageAmount, mLastUser, wasCrit);
            }
        }
        else
        {
            DealDamageToObstacles(mLastCellTargetted as MyHexagon);
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        makeThemBleed = mLastUser.LastSkillWeUsed is AbilityBackstabberVanish;
        SystemsManager.Instance.StartChildCoroutine(CheckForVanish());
    }

    IEnumerator CheckForVanish()
    {
        // The cast requires the caster to be an OutlawBackstabber, since both the check and the
        // reveal go through that type.
        if ((mLastUser as OutlawBackstabber).HasVanished)
        {
            UseVanishSound = true;
            (mLastUser as OutlawBackstabber).ShowHim();
            yield return new WaitForSeconds(1f);
        }

        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        // After a reveal the regular sound is skipped for this one playback and the flag is reset,
        // so the next Puncture plays it again.
        if (UseVanishSound)
        {
            UseVanishSound = false;
        }
        else
        {
			FModSounds.Instance.PlayOneShot(FModEvents.Count, mLastUser.StageObject.transform.position);
        }
    }
}
