/*
 * Turns each registered ice terrain into an ice pillar effect: DealDamage reads the static
 * IceTerrainCell.IceCells list, spawns the pillar prefab on each ice cell and destroys the ice
 * object.
 */
using System;
using UnityEngine;

public class AbilityFrostcall : BaseSkill
{
    public AbilityFrostcall(BaseClass c) : base(c)
    {
        IdName = "Frostcall";
        Name = "Frostcall";
        mResourceSkillIcon = string.Empty;
        Description = " ";
        PreventMovement = true;
        mDamageType = DamageType.NONE;
        mResourceSkillAnimation = "Attack3";
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
        StatXP = CharacterEnums.CharacterStats.STR;
        mRange = 10;
        mToolTipInfo.name = Name;
        CanWeCrit = false;
    }

    protected override void DealDamage(float attackStrength)
    {
        // Walks from the end so that entries leaving IceCells through OnDisable cannot shift
        // indexes still to be visited.
        for (int i = IceTerrainCell.IceCells.Count - 1; i >= 0; i--)
        {
            IceTerrainCell ice = IceTerrainCell.IceCells[i];
            var pillarPrefab = Loader.Instance.LoadAsset("Prefabs/Combat/GeneralEffects/IcePillar/IcePillarEffect.prefab");
            // The pillar is parented to the ice's cell transform, so it stays with that cell after
            // the ice object is gone.
            GameObject.Instantiate<GameObject>(pillarPrefab, ice.transform.position, Quaternion.identity, ice.OurCell.transform);
            GameObject.Destroy(ice.gameObject);
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.Count, this.mLastUser.StageObject.transform.position);
    }
}
