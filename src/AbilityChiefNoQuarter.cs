/*
 * Defines a self-buff skill with PreventMovement set and crits disabled. DoSkill runs the base
 * setup and schedules DoAnimation after 0.1 s. OnPlayAudio plays its sound at the caster's
 * position.
 */
using UnityEngine;

public class AbilityChiefNoQuarter : BaseSkill
{
    public AbilityChiefNoQuarter(BaseClass c)
        : base(c)
    {
        Name = "No Quarter";
        mResourceSkillIcon = string.Empty;

        Description = " ";
        PreventMovement = true;
        mDamageType = DamageType.NONE;
        mResourceSkillAnimation = "Attack2";
        CurrentSkillTypeClassification = SkillTypeClassification.BUFF_SELF;
        StatXP = CharacterEnums.CharacterStats.STR;
        CanWeCrit = false;

        mToolTipInfo.name = Name;
    }

    protected override void DealDamage(float attackStrength)
    {
        foreach (var enemy in CombatEngineTIO.Instance.GetEnemies())
        {
        }
    }

    public override void MiscCallback()
    {
        base.MiscCallback();
    }

    /// <summary>
    /// Every use goes through the base setup first. DoAnimation is then requested by name through
    /// SystemsManager after 0.1 s.
    /// </summary>
    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
		FModSounds.Instance.PlayOneShot(FModEvents.OutlawChiefNoQuarter, mLastUser.StageObject.transform.position);
    }
}
