/*
 * When cast, this hooks into the start-of-combat-turn and combat-end events. Each time an enemy
 * starts its turn on a cell adjacent to the caster, it shows a shield over that enemy and adds a
 * one-round taunt record, pointing at the caster, to the enemy's TauntedBy list. The records are
 * also kept in Taunts so Reset can take every one back off. A counter of applied taunts ends the
 * effect on the third qualifying turn, and ending combat or recasting after a taunt has landed
 * also calls Reset.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilityAegis : PlayerSkill
{
    /// <summary>
    /// Counts enemy turns that started next to the caster since the last Reset; it is zero after
    /// construction and after each Reset.
    /// </summary>
    private int CurRoundTaunting;
    /// <summary>
    /// Holds every record this skill added to an enemy's TauntedBy list, so Reset can remove
    /// exactly those and no others.
    /// </summary>
    private List<TauntedData> Taunts = new List<TauntedData>();

    public AbilityAegis(BaseClass c)
        : base(c)
    {
        UpgradeData.SetMaxUses(3);
        IdName = "Aegis";
        Name = "Aegis";
        mResourceSkillIcon = "Aegis";
        Description = "Gain 20% increased Defense and Taunt all adjacent enemies for the next 2 Rounds.\n\nRange: 2";
        mDefaultTargetEnemy = false;
        CanWeCrit = false;
        mDamageType = DamageType.HOLY;
        mDamageStrength = 0f;
        mStatEffect = -1;
        mStatEffectNumRounds = 0;
        mNumRoundsToChangeHP = 0;
        mHPChangePerRound = 0;
        mFocusCost = BaseSkill.FocusCostAmount[2];
        mCooldownRounds = 0;
        mResourceSkillAnimation = "Attack3";
        CanTargetEmptyCell = false;
        ForUseOnAlly = true;
        CanTargetSelf = true;
        mRange = 0;
        mToolTipInfo.name = Name;
        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.castTimeInfo = "Instant";
        mToolTipInfo.hexPreviewAnim = "AllAdjacent";
        CanBeRedirected = false;
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
    }

    public override void DoAnimation()
    {
        base.DoAnimation();
    }

    public override void PrepareDamage()
    {
        ShowShield(mLastTarget.CharacterClass.StageObject.GetHeadOfCharacter());
    }

    private void ShowShield(Transform t)
    {
        GameObject gameObject = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Valkyrie/Aegis/AegisShield.prefab"), t.position, Quaternion.identity);
    }

    private void Reset()
    {
        CurRoundTaunting = 0;
        EventManager.Instance.OnStartCombatTurnEvent -= CheckForTargets;
        EventManager.Instance.OnCombatEnd -= EndOfCombat;
        for (int i = 0; i < Taunts.Count; i++)
        {
            // Removing each record from the taunted enemy's own list is what ends the taunt on
            // that enemy.
            Taunts[i].Taunted.TauntedBy.Remove(Taunts[i]);
        }
        Taunts = new List<TauntedData>();
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        // A nonzero counter means taunts from a previous cast may still be active, so they are
        // cleared before this cast starts counting again.
        if (CurRoundTaunting != 0)
        {
            Reset();
        }
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation");
        // Unhooking before hooking keeps a single subscription per handler; removing a C# delegate
        // that isn't attached does nothing, so a recast never makes CheckForTargets run twice per
        // turn.
        EventManager.Instance.OnStartCombatTurnEvent -= CheckForTargets;
        EventManager.Instance.OnCombatEnd -= EndOfCombat;
        EventManager.Instance.OnStartCombatTurnEvent += CheckForTargets;
        EventManager.Instance.OnCombatEnd += EndOfCombat;
    }

    public void EndOfCombat(EndOfCombatReason r)
    {
        Reset();
    }

    public void CheckForTargets(BaseClass user)
    {
        if (!user.IsGoodGuy && user.StageObject.Cell.GetNeighbours().Contains(mLastUser.StageObject.Cell))
        {
            CurRoundTaunting++;
            // Example: the first two qualifying enemy turns raise the counter to 1 and 2 and apply
            // taunts; the third raises it to 3, which resets everything and applies no taunt.
            if (CurRoundTaunting > 2)
            {
                Reset();
                return;
            }
            ShowShield(user.StageObject.GetHeadOfCharacter());
            TauntedData tauntedData = new TauntedData();
            tauntedData.Range = 1;
            tauntedData.NumRoundsToLast = 1;
            tauntedData.Type = TauntType.ANY;
            tauntedData.TauntedBy = mLastUser;
            tauntedData.Taunted = user;
            user.TauntedBy.Add(tauntedData);
            Taunts.Add(tauntedData);
        }
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieAegis);
    }
}
