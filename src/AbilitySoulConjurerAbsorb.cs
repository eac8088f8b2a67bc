/*
 * Dark spell that damages the unit on the targeted cell, gives the caster a soul fragment and
 * applies a decay debuff. DoSkill runs the base skill and schedules DoAnimation 0.1 seconds later.
 * DealDamage spawns a hit-effect prefab on the target, links it back to this skill, then resolves
 * the hit. With no unit on the cell, only obstacles are damaged.
 */
using UnityEngine;
public class AbilitySoulConjurerAbsorb : BaseSkill
{
    /// <summary>
    /// Event played by OnPlayAudio; it is public, so another sound can be assigned per instance.
    /// </summary>
    public FModEvents Sound = FModEvents.SoulConjurerAbsorb;

    public AbilitySoulConjurerAbsorb(BaseClass c, int range
        )
        : base(c)
    {
        Name = "Soul Reave";
        mResourceSkillIcon = string.Empty;
        Description = " ";
        mDefaultTargetEnemy = true;
        mDamageType = DamageType.DARK;
        mDamageStrength = 2f;
        mDamageOnKnockbackCollision = false;
        // Focus cost comes from the base table at index 1, and range comes from the constructor
        // argument.
        mFocusCost = FocusCostAmount[1];
        mCooldownRounds = 0;
        mResourceSkillAnimation = "Attack0";
        ExtraRowsEffected = 0;
        ExtraColsEffected = 0;
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
        mRange = range;
        StatXP = CharacterEnums.CharacterStats.INT;
        mToolTipInfo.name = this.Name;
    }

    protected override void DealDamage(float attackStrength)
    {
        // The effect is spawned before any hit check, so it appears even on a block, a dodge or an
        // empty cell, and it reads mLastTarget, which must be set.
        var animPrefab = Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Enemies/SoulConjurer/Attack0/SoulConjurerHitEffect.prefab");
        var pAnim = GameObject.Instantiate(animPrefab, mLastTarget.CharacterClass.StageObject.GetCenterOfCharacter().position,
            Quaternion.identity, mLastTarget.CharacterClass.StageObject.transform);
        // The prefab's first child carries AbilityArtPrefabBase, and it is given this skill as its
        // Skill.
        pAnim.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;
        // Mirrors the effect horizontally: scale is -1 when the caster stands to the right of the
        // targeted cell, otherwise 1.
        float scale = (mLastUser.StageObject.CharacterUnit.Cell.transform.position.x > mLastCellTargetted.transform.position.x) ? (-1) : (1);
        pAnim.transform.localScale = new Vector3(scale, 1, 1);

        Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);

        if (unit != null)
        {
            BaseClass opponent = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted).CharacterClass;
            // On a block or dodge nothing further happens here: no damage, fragment or debuff.
            if (!CheckForBlockOrDodge(opponent))
            {
                float damageAmount = GetDamageAmount(mLastUser, mDamageStrength, CharacterEnums.CharacterStats.INT);

                bool criticalHit = false;
                if (_CheckForCrit(mLastUser, opponent))
                {
                    criticalHit = true;
                    damageAmount = GetCritDamageAmount(damageAmount);
                }
                // The cast that follows requires the user of this skill to be a SoulFragmentUser;
                // each hit that lands adds one fragment.
                opponent.TakeDamage(this, mDamageType, damageAmount, mLastUser, criticalHit);
                ((SoulFragmentUser)mLastUser).GainFragment(1);

                // Each successful hit adds a new DebuffDecay from the caster to the opponent.
                DebuffDecay damageDebuff = new DebuffDecay(opponent, mLastUser, 99);
                opponent.AddDebuff(damageDebuff);

            }
        }
        else
        {
            // damage objects in the scene
            DealDamageToObstacles(mLastCellTargetted as MyHexagon); ;
        }
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(this.Sound);
    }

}
