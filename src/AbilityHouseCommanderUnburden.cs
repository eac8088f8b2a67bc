/*
 * Clears conditions from units standing next to the caster. DealDamage reads the caster's
 * neighbouring cells and calls ClearConditions on each unit from GetEnemies that is not the caster
 * and stands on one of those cells. The targeted cell plays no part.
 */
using UnityEngine;

public class AbilityHouseCommanderUnburden : BaseSkill
{
    public AbilityHouseCommanderUnburden(BaseClass c)
        : base(c)
    {
        Name = "Unburden";
        mResourceSkillIcon = string.Empty;
        Description = " ";
        PreventMovement = false;
        mDamageType = DamageType.NONE;
        mResourceSkillAnimation = "Attack2";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
        StatXP = CharacterEnums.CharacterStats.CHA;
        mRange = 1;
        CanWeCrit = false;

        mToolTipInfo.name = Name;
    }

    protected override void DealDamage(float attackStrength)
    {
        // Clear Nearby Bad Conditions
        var neighbours = mLastUser.StageObject.Cell.GetNeighbours();
        foreach (var enemy in CombatEngineTIO.Instance.GetEnemies())
        {
            // The caster is excluded explicitly, so only adjacent units are cleared and the caster
            // itself never is.
            if(enemy != mLastUser && neighbours.Contains(enemy.StageObject.Cell))
            {
                enemy.ClearConditions(false, true);
            }
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
		FModSounds.Instance.PlayOneShot(FModEvents.Count, mLastUser.StageObject.transform.position);
    }
}
