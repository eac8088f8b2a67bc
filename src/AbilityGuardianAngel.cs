/*
 * Moves an ally to a neighbour of the caster's cell chosen by GetNeighbourFarthestFromEnemy, in
 * two stages. PrepareDamage spawns wings at the ally's cell, and DelaySecondWings spawns mirrored
 * wings at the destination; each wings effect is linked back to this skill through
 * AbilityArtPrefabBase.Skill. AdditionalDamageCallback uses hasCharacterMoved as a toggle. The
 * first call hides the ally off-board and starts the second wings. The second call moves the ally,
 * updates cell occupancy, raises the exit and enter cell events and, half a second later, calls
 * CheckIfDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbilityGuardianAngel : PlayerSkill
{
    /// <summary>
    /// False between casts and before the first callback; true only between the first and second
    /// callback of a cast.
    /// </summary>
    private bool hasCharacterMoved;

    public AbilityGuardianAngel(BaseClass c) : base(c)
    {
        UpgradeData.SetMaxUses(3);
        Name = "Guardian Angel";
        mResourceSkillIcon = "GuardianAngel";
        Description = "Teleports an ally to the safest spot behind the Valkyrie.";
        CanWeCrit = false;
        mDefaultTargetEnemy = false;
        RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;
        mDamageType = DamageType.HOLY;
        mDamageStrength = 0f;
        mStatEffect = -1;
        mStatEffectNumRounds = 0;
        mNumRoundsToChangeHP = 0;
        mHPChangePerRound = 0;
        mFocusCost = BaseSkill.FocusCostAmount[2];
        mCooldownRounds = 0;
        mResourceSkillAnimation = "Attack4";
        CanTargetEmptyCell = false;
        ForUseOnAlly = true;
        CanTargetSelf = false;
        mRange = 0;
        mToolTipInfo.name = Name;
        mToolTipInfo.aoeDetails = "1";
        mToolTipInfo.castTimeInfo = "Instant";
        CanBeRedirected = false;
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
    }

    public override void DoAnimation()
    {
        base.DoAnimation();
        GameObject gameObject = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Valkyrie/GuardianAngelWings/GuardianAngelShout.prefab"), mLastUser.StageObject.transform.position + new Vector3(0, 0f), Quaternion.identity);
        // Mirrors the shout effect spawned on the caster when the target, not the caster, is
        // facing left.
        if(!mLastTarget.CharacterClass.StageObject.IsFacingRight)
        {
            gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
        }
    }

    public override void PrepareDamage()
    {
        GameObject effect = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Valkyrie/GuardianAngelWings/GuardianAngelWings.prefab"), mLastTarget.Cell.transform.position + new Vector3(0, -65), Quaternion.identity);
        effect.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        // Cleared on every cast so the first callback of this cast takes the hiding branch, even
        // if an earlier cast stopped between its two callbacks.
        hasCharacterMoved = false;
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation");
    }

    protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
    {
        return new List<Cell>() { targetCell };
    }

    /// <summary>
    /// Ignores unit and range: every living party member except mLastUser is offered, wherever it
    /// stands.
    /// </summary>
    public override List<Cell> GetTargettableCells(Unit unit)
    {
        List<Cell> list = new List<Cell>();
        IList<BaseClass> currentAliveParty = PartyManager.Instance.GetCurrentAliveParty();
        for (int i = 0; i < currentAliveParty.Count; i++)
        {
            if (currentAliveParty[i] != mLastUser)
            {
                list.Add(currentAliveParty[i].StageObject.Cell);
            }
        }
        return list;
    }

    public override void AdditionalDamageCallback()
    {
        if (!hasCharacterMoved) //First cast
        {
            hasCharacterMoved = true;
            // Parking the unit far off-board hides it while it still occupies its old cell.
            mLastTarget.transform.position = new Vector3(-9999f, -9999f, -9999f);
            SystemsManager.Instance.StartChildCoroutine(DelaySecondWings());
        }
        else
        {
            hasCharacterMoved = false;
            EventManager.Instance.TriggerOnExitCombatCellEvent(mLastTarget.Cell, mLastTarget.CharacterClass);
            // This is the same expression used in DelaySecondWings, so the ally lands where the
            // second wings appeared unless the board changed in the 0.3 seconds between them; if
            // no neighbour is returned, the ally stays on its own cell.
            Cell destination = mLastUser.StageObject.Cell.GetNeighbourFarthestFromEnemy(mLastUser.IsGoodGuy) ?? mLastTarget.Cell;
            mLastTarget.transform.position = destination.transform.position;
            // The old cell is freed before the reference changes and the new one is marked taken
            // afterwards; if the destination is the ally's own cell, that cell ends up taken.
            mLastTarget.Cell.IsTaken = false;
            mLastTarget.Cell = destination;
            mLastTarget.Cell.IsTaken = true;
            SystemsManager.Instance.StartChildCoroutine(DelayEndofTurn());
            EventManager.Instance.TriggerOnEnterCombatCellEvent(mLastTarget.Cell, mLastTarget.CharacterClass);
        }
    }

    private IEnumerator DelaySecondWings()
    {
        yield return new WaitForSeconds(0.3f);
        Cell cell = mLastUser.StageObject.Cell.GetNeighbourFarthestFromEnemy(mLastUser.IsGoodGuy) ?? mLastTarget.Cell;
        GameObject effect = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/CharacterAbilities/Valkyrie/GuardianAngelWings/GuardianAngelWings.prefab"), cell.transform.position + new Vector3(0, -65), Quaternion.identity);
        effect.transform.localScale = new Vector3 (-1f, 1f, 1f);
        effect.transform.GetChild(0).GetComponent<AbilityArtPrefabBase>().Skill = this;
    }

    private IEnumerator DelayEndofTurn()
    {
        yield return new WaitForSeconds(0.5f);
        CheckIfDone();
    }

    public override void OnPlayAudio()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieGuardianAngel);
    }
}
