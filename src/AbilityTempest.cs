/*
 * Strikes up to MaxAttacksAtATime times, 0.35 seconds apart, first on the target cell and then on
 * random cells adjacent to it. DoSkill zeroes the strike counter and the struck list, and
 * DealDamage starts CastOnRandomSpot. That coroutine damages any unit on each struck cell, stuns a
 * character on its third strike of the cast, and calls CheckIfDone after the last strike.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbilityTempest : PlayerSkill
{
    /// <summary>
    /// Counts strikes taken in the current cast; it is zeroed in DoSkill and again after the strike
    /// loop.
    /// </summary>
    private int mNumCasts;

    /// <summary>
    /// Holds one UNIQUE_ID string per strike that hit a character, so repeated IDs give each
    /// character's hit count for this cast.
    /// </summary>
    private List<string> mTargetsStruck;

    public AbilityTempest(BaseClass c)
        : base(c)
    {
        UpgradeData.SetMaxUses(2);
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
        Name = "Tempest";
        mResourceSkillIcon = "Tempest";
        Description = "Lightning strikes 8 times within the targetted area for [dmg] lightning damage. Those who incur 3 strikes or more are stunned for 1 round.";
        mDefaultTargetEnemy = true;
        CanTargetEmptyCell = true;
        CanTargetAlly = true;
        RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;
        mDamageType = DamageType.LIGHTNING;
        mDamageStrength = 0.1f;
        mFocusCost = BaseSkill.FocusCostAmount[4];
        mCooldownRounds = 0;
        mRange = 3;
        MaxAttacksAtATime = 8;
        mResourceSkillAnimation = "Attack3";
        StatXP = CharacterEnums.CharacterStats.INT;
        mToolTipInfo.name = Name;
        mToolTipInfo.aoeDetails = "7";
        mToolTipInfo.range = mRange.ToString();
        mToolTipInfo.hexPreviewAnim = "Random";
        mToolTipInfo.castTimeInfo = "Instant";
    }

    private IEnumerator CastOnRandomSpot()
    {
        // The post-increment compares the old value: with MaxAttacksAtATime 8, values 0 to 7 pass
        // and the body sees 1 to 8, so strike 1 is the one aimed at the target cell.
        while (mNumCasts++ < MaxAttacksAtATime)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.StormcallerTempestStrike);
            Cell cell = null;
            // The loop retries until it finds an active cell; the strike is skipped if there is
            // no active cell to land on.
            bool hasActiveCell = (mNumCasts == 1) ? (mLastCellTargetted != null && mLastCellTargetted.gameObject.activeInHierarchy) : (mLastCellTargetted != null && mLastCellTargetted.GetNeighbours().Exists(n => n != null && n.ValidHexInCombat && n.gameObject.activeInHierarchy));
            while (hasActiveCell && (cell == null || !cell.gameObject.activeInHierarchy))
            {
                cell = ((mNumCasts == 1) ? mLastCellTargetted : CombatEngineTIO.Instance.CellGrid.GetRandomAdjacentCell(mLastCellTargetted));
            }
            // A strike with nowhere to land still uses up one of the strikes and its delay.
            if (!hasActiveCell)
            {
                yield return new WaitForSeconds(0.35f);
                continue;
            }
            GameObject effect = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Stormcaller/Tempest/tempest.prefab"), cell.transform.position, Quaternion.identity);
            effect.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;
            Unit unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
            if (unitOfCell != null)
            {
                FModSounds.Instance.PlayOneShot(FModEvents.StormcallerTempestHitLanded);
                BaseClass characterClass = unitOfCell.CharacterClass;
                float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength, StatXP);
                bool didWeCrit = false;
                if (_CheckForCrit(mLastUser, characterClass))
                {
                    didWeCrit = true;
                    dmgAmount = GetCritDamageAmount(dmgAmount);
                }
                characterClass.TakeDamage(this, mDamageType, dmgAmount, mLastUser, didWeCrit);
                // Starts at 1 for this strike and adds earlier entries. For example, the third
                // strike on a character finds two entries, reaches 3 and stuns, while a fourth
                // finds three entries and does not stun again.
                int timesStruck = 1;
                for (int i = 0; i < mTargetsStruck.Count; i++)
                {
                    if (mTargetsStruck[i] == characterClass.UNIQUE_ID.ToString())
                    {
                        timesStruck++;
                    }
                }
                if (timesStruck == 3)
                {
                    DebuffDisabled debuff = new DebuffDisabled(characterClass, null);
                    characterClass.AddDebuff(debuff);
                }
                // Recorded after the count so the current strike isn't counted twice.
                mTargetsStruck.Add(characterClass.UNIQUE_ID.ToString());
            }
            yield return new WaitForSeconds(0.35f);
        }
        yield return new WaitForSeconds(0.3f);
        CheckIfDone();
        // The counter is zeroed only after CheckIfDone, once every strike has run.
        mNumCasts = 0;
    }

    protected override void DealDamage(float attackStrength)
    {
        base.DealDamage(attackStrength);
        SystemsManager.Instance.StartChildCoroutine(CastOnRandomSpot());
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
    {
        List<Cell> list = new List<Cell>();
        if (targetCell != null)
        {
            // The target cell and its neighbours form the highlighted area, up to seven hexes.
            list = targetCell.GetNeighbours();
            list.Add(targetCell);
        }
        return list;
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.StormcallerTempest);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        // Zeroed before base.DoSkill, and the struck list is replaced after it, so stun counting
        // restarts with each cast.
        mNumCasts = 0;
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        mTargetsStruck = new List<string>();
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation");
    }
}
