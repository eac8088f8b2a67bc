/*
 * Summons an enemy of a fixed EnemyId instead of dealing damage: its DealDamage override adds that
 * enemy to the current encounter at the last targeted cell and registers it as a summon of the
 * last user.
 */
using UnityEngine;
using Newtonsoft.Json;


public class AbilitySimpleSummon : SimpleSkillWithCallback
{
    public EnemyIds EnemyId;

    public AbilitySimpleSummon(EnemyIds id, BaseClass character) : base("Summon", character)
    {
       
        EnemyId = id;
    }

    public void InitWeaponAttack(CharacterEnums.CharacterStats dmgStat, string name, string description, float delayBeforeAnimating, FModEvents soundEvent, string effectPrefab, int range, string anim, SimpleSkillWithCallback.OnHitCallback augmentDamageCallback)
    {
        // Passes DamageType.NONE and the SUMMON_UNIT classification, so callers supply only the
        // stat and presentation fields.
        base.InitWeaponAttack(global::DamageType.NONE, dmgStat, name, description, delayBeforeAnimating, soundEvent, effectPrefab, range, anim, augmentDamageCallback, SkillTypeClassification.SUMMON_UNIT);
    }

    protected override void DealDamage(float attackStrength)
    {
        var summon = CombatEngineTIO.Instance.AddEnemyToCurrentEncounter(EnemyId, mLastCellTargetted);
        mLastUser.AddSummon(summon);
    }
}
