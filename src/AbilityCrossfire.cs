/*
 * Fires left and right along the caster's row at once. GetTargettableCells offers cells up to
 * mRange on each side, and GetTargettedCells picks the first taken cell on each side. DealDamage
 * hits each pick from one shared base amount, with a crit roll per unit. If the picked cell holds
 * no unit, the obstacle there takes the damage instead.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hurls fire to both sides at once: the first unit in each direction along the caster's row,
/// within range, takes Fire damage.
/// </summary>
public class AbilityCrossfire : PlayerSkill
{
	public AbilityCrossfire(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(4);
		IdName = "Crossfire";
		Name = "Crossfire";
		mResourceSkillIcon = "Crossfire";
		Description = "Deals [dmg] Fire damage to the first unit to the left and to the right within 3 cells.";
		mDefaultTargetEnemy = true;
		CanTargetEmptyCell = true;
		mDamageType = DamageType.FIRE;
		mDamageStrength = 0.9f;
		mFocusCost = BaseSkill.FocusCostAmount[2];
		mCooldownRounds = 0;
		mResourceSkillAnimation = "Attack5";
		StatXP = CharacterEnums.CharacterStats.INT;
		mRange = 3;
		DamageSource = SourceOfDamage.BOTH;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "2";
		mToolTipInfo.range = "3";
		mToolTipInfo.hexPreviewAnim = "LeftAndRight";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.RANGE_DMG;
		RequiresLineOfSight = LineOfSightType.LOS_ONLY_FULL_BLOCKED;
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		// Computed once before the loop, so both sides start from the same base.
		float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength, StatXP);
		// Cells are found from the caster's current cell, so the list has zero, one or two entries
		// depending on what lies within range.
		List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.Cell);
		for (int i = 0; i < cells.Count; i++)
		{
			Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cells[i]);
			// A taken cell without a unit counts as an obstacle and takes damage.
			if (unit == null)
			{
				DealDamageToObstacles(cells[i] as MyHexagon);
				continue;
			}
			// Left is added before right, so when both sides hold units this ends on the
			// right-hand one.
			mLastTarget = unit;
			if (!CheckForBlockOrDodge(unit.CharacterClass))
			{
				float hitDamage = dmgAmount;
				bool didWeCrit = _CheckForCrit(mLastUser, unit.CharacterClass);
				if (didWeCrit)
				{
					hitDamage = GetCritDamageAmount(hitDamage);
				}
				unit.CharacterClass.TakeDamage(this, mDamageType, hitDamage, mLastUser, didWeCrit);
			}
		}
	}

	/// <summary>
	/// The first taken cell on each side, whichever side was aimed at.
	/// </summary>
	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
	{
		List<Cell> cells = new List<Cell>();
		// Find returns the first taken cell in the list's order, or null when no cell within
		// mRange on that side is taken.
		Cell first = GetCellsInDirectionFromStart(castingCell, HexDirection.LEFT, mRange, false).Find(c => c.IsTaken);
		if (first != null)
		{
			// A side with no taken cell adds nothing, so a cast into an empty row deals no damage
			// at all.
			cells.Add(first);
		}
		first = GetCellsInDirectionFromStart(castingCell, HexDirection.RIGHT, mRange, false).Find(c => c.IsTaken);
		if (first != null)
		{
			cells.Add(first);
		}
		return cells;
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		// Both sides are offered so the player can click either one; which cells are hit is
		// decided later, from the caster's position alone.
		List<Cell> cells = GetCellsInDirectionFromStart(unit.Cell, HexDirection.LEFT, mRange, true);
		cells.AddRange(GetCellsInDirectionFromStart(unit.Cell, HexDirection.RIGHT, mRange, true));
		return cells;
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerCrossfire, mLastUser.StageObject.transform.position);
	}
}
