/*
 * Heals whoever stands on the target cell at each of the next three end-of-turn events. DealDamage
 * hooks EndOfTurn as an end-of-turn listener and also adds a combat-end handler. Each EndOfTurn
 * counts a use and starts DoHeal, which holds the round end with a blocker while it spawns the
 * rain effect, heals the occupant, casts water on the cell and waits. After the third use, or when
 * combat ends, the listeners are removed.
 */
using System.Collections;
using UnityEngine;

public class AbilityRainfall : PlayerSkill
{
    /// <summary>
    /// Counts end-of-turn ticks since the last cast; DoSkill and RemoveListeners treat a nonzero
    /// value as a sign that EndOfTurn may still be hooked.
    /// </summary>
    private int CurTimesUsed;

    private int TotalUses = 3;

    public AbilityRainfall(BaseClass c)
        : base(c)
    {
        UpgradeData.SetMaxUses(3);
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_BUFF;
        Name = "Rainfall";
        mResourceSkillIcon = "Rainfall";
        Description = "Restore [heal] health to the occupant of the target cell over the next 3 turns and removes all Burning effects.";
        CanTargetSelf = false;
        CanTargetEmptyCell = true;
        CanTargetAlly = true;
        ForUseOnAlly = true;
        CanWeCrit = false;
        mDamageType = DamageType.LIGHTNING;
        mDamageStrength = 1.2f;
        mRange = 3;
        RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;
        mFocusCost = BaseSkill.FocusCostAmount[1];
        mCooldownRounds = 0;
        mResourceSkillAnimation = "Attack6";
        StatXP = CharacterEnums.CharacterStats.INT;
        mToolTipInfo.name = Name;
        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.range = "3";
        mToolTipInfo.castTimeInfo = "Instant";
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.StormcallerRainfallCast, mLastUser.StageObject.transform.position);
    }

    protected override void DealDamage(float attackStrength)
    {
        base.DealDamage(attackStrength);
        EventManager.Instance.AddEndOfTurnCombatListener(EndOfTurn);
        EventManager.Instance.OnCombatEnd += OnCombatEnd;
    }

    private void OnCombatEnd(EndOfCombatReason r)
    {
        EventManager.Instance.RemoveEndOfTurnCombatListener(EndOfTurn);
        EventManager.Instance.OnCombatEnd -= OnCombatEnd;
    }

    private void RemoveListeners()
    {
        if (CurTimesUsed != 0)
        {
            EventManager.Instance.RemoveEndOfTurnCombatListener(EndOfTurn);
            EventManager.Instance.OnCombatEnd -= OnCombatEnd;
        }
    }

    private void EndOfTurn(BaseClass bc)
    {
        CurTimesUsed++;
        SystemsManager.Instance.StartChildCoroutine(DoHeal());
        // Example with TotalUses 3: ticks 1 and 2 heal, and tick 3 heals and unhooks, giving three
        // heals per cast.
        if (CurTimesUsed >= TotalUses)
        {
            RemoveListeners();
        }
    }

    private IEnumerator DoHeal()
    {
        // The blocker is taken before the first wait, so the round can't end until 0.9 seconds of
        // effects and healing are done.
        ShortGuid shortGuidblocker = CombatEngineTIO.Instance.AddEndOfRoundBlock("Rainfall DOT");
        yield return new WaitForSeconds(0.1f);
        FModSounds.Instance.PlayOneShot(FModEvents.StormcallerRainfallProc, mLastUser.StageObject.transform.position);
        GameObject effect = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Stormcaller/Rainfall/rainfall.prefab"), mLastCellTargetted.transform.position, Quaternion.identity);
        effect.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;
        ((MyHexagon)mLastCellTargetted).MarkAsAllyTargetAffected(false);
        Unit unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);
        // The occupant is looked up at each tick, so the heal goes to whoever stands on the cell
        // at that moment; an empty cell gets only the effect and the water.
        if (unitOfCell != null)
        {
            // Random.Range with int arguments excludes the upper bound, so each heal is 20 to 24.
            mLastUser.CastHeal(unitOfCell.CharacterClass, UnityEngine.Random.Range(20, 25));
        }
        EventManager.Instance.TriggerCastElementTypeOnCell(mLastCellTargetted, ElementType.WATER);
        yield return new WaitForSeconds(0.8f);
        CombatEngineTIO.Instance.RemoveEndOfRoundBlock(shortGuidblocker);
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        // Recasting unhooks the previous cast's tick listener and restarts the count, so ticks
        // from the two casts don't overlap.
        if (CurTimesUsed != 0)
        {
            EventManager.Instance.RemoveEndOfTurnCombatListener(EndOfTurn);
            CurTimesUsed = 0;
        }
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation");
    }
}
