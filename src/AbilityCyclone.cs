/*
 * An area Force spell on any cell up to three away, including empty ones. GetTargettedCells
 * returns the aimed cell followed by its neighbours. DealDamage computes base damage once. Each
 * unit found there, other than the caster, gets a block/dodge check and its own crit roll. An
 * impact sound plays only if at least one unit was damaged.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls a cyclone down on a cell within range: Force damage to the unit there and to every unit
/// caught around it.
/// </summary>
public class AbilityCyclone : PlayerSkill
{
	public AbilityCyclone(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(3);
		IdName = "Cyclone";
		Name = "Cyclone";
		mResourceSkillIcon = "Cyclone";
		Description = "Deals [dmg] Force damage to all units in and around the target cell.";
		mDefaultTargetEnemy = true;
		CanTargetEmptyCell = true;
		mDamageType = DamageType.FORCE;
		mDamageStrength = 0.8f;
		mFocusCost = BaseSkill.FocusCostAmount[4];
		mCooldownRounds = 1;
		mResourceSkillAnimation = "Attack2";
		StatXP = CharacterEnums.CharacterStats.INT;
		mRange = 3;
		IsAOE = true;
		DamageSource = SourceOfDamage.BOTH;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "7";
		mToolTipInfo.range = "3";
		mToolTipInfo.hexPreviewAnim = "CenterPlusAllAdjacent";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
		RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		// Shared base for every unit. With a base of 20 and a crit on one unit, the other units
		// still take 20.
		float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength, StatXP);
		List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.Cell);
		bool anyHit = false;
		for (int i = 0; i < cells.Count; i++)
		{
			Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cells[i]);
			// The caster is skipped even when standing next to the aimed cell. Cells with no unit
			// are passed over, so obstacles here take nothing.
			if (unit == null || unit.CharacterClass == mLastUser)
			{
				continue;
			}
			// This is set before the dodge check, so it refers to the last unit reached even if
			// that unit dodged.
			mLastTarget = unit;
			if (CheckForBlockOrDodge(unit.CharacterClass))
			{
				continue;
			}
			float hitDamage = dmgAmount;
			bool didWeCrit = _CheckForCrit(mLastUser, unit.CharacterClass);
			if (didWeCrit)
			{
				hitDamage = GetCritDamageAmount(hitDamage);
			}
			unit.CharacterClass.TakeDamage(this, mDamageType, hitDamage, mLastUser, didWeCrit);
			// Set only after damage is applied, so a cast in which every unit dodged, or which
			// found no unit, plays no impact sound.
			anyHit = true;
		}
		if (anyHit)
		{
			FModSounds.Instance.PlayOneShot(FModEvents.StormcallerCycloneImpact, mLastCellTargetted.transform.position);
		}
	}

	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
	{
		List<Cell> cells = new List<Cell>();
		// The aimed cell goes first; every cell takes the same damage, so the order only decides
		// which unit mLastTarget ends on.
		cells.Add(targetCell);
		cells.AddRange(targetCell.GetNeighbours());
		return cells;
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.StormcallerCyclone, mLastUser.StageObject.transform.position);
	}
}
