/*
 * Fires a lance along a two-cell line from the caster. The constructor sets the skill's stats and
 * tooltip data. DoSkill runs the base cast and schedules DoAnimation 0.1 seconds later. DealDamage
 * walks the cells that GetTargettedCells picks from the caster's cell on the aimed side. An
 * obstacle in a cell takes damage; a unit that does not block or dodge takes Fire damage and a
 * two-round Burn.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the burning lance through up to two cells in a horizontal line; every unit hit takes
/// Fire damage and is set Burning.
/// </summary>
public class AbilityBlazingLance : PlayerSkill
{
	public AbilityBlazingLance(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(4);
		IdName = "BlazingLance";
		Name = "Blazing Lance";
		mResourceSkillIcon = "BlazingLance";
		Description = "Deals [dmg] Fire damage to up to 2 targets in a horizontal line and inflicts Burn for 2 Rounds.";
		mDefaultTargetEnemy = true;
		CanTargetEmptyCell = false;
		mDamageType = DamageType.FIRE;
		mDamageStrength = 1.2f;
		mFocusCost = BaseSkill.FocusCostAmount[2];
		mCooldownRounds = 0;
		mResourceSkillAnimation = "Attack1";
		StatXP = CharacterEnums.CharacterStats.INT;
		mRange = 2;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "2";
		mToolTipInfo.range = "2";
		mToolTipInfo.hexPreviewAnim = "CenterPlusLeftOrRight";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
		RequiresLineOfSight = LineOfSightType.LOS_ONLY_FULL_BLOCKED;
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		// The line is rebuilt from the stored target cell and the caster's current cell, so it
		// starts from the caster and not from the clicked cell.
		List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.CharacterUnit.Cell);
		// Base damage is computed once for the whole lance, and each unit then rolls its own crit.
		// With a base of 10, one unit may take the crit amount while the other takes 10.
		float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength, StatXP);
		for (int i = 0; i < cells.Count; i++)
		{
			// Free cells have no effect and are skipped.
			if (!cells[i].IsTaken)
			{
				continue;
			}
			Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cells[i]);
			// A taken cell with no unit holds an obstacle, which takes the lance's damage instead.
			if (unit == null)
			{
				DealDamageToObstacles(cells[i] as MyHexagon);
				continue;
			}
			// This is overwritten for each unit reached, so after the loop it refers to the last
			// unit in the line.
			mLastTarget = unit;
			// A block or dodge cancels both the damage and the Burn for that unit only, and the
			// loop moves on to the next cell.
			if (!CheckForBlockOrDodge(unit.CharacterClass))
			{
				float hitDamage = dmgAmount;
				bool didWeCrit = _CheckForCrit(mLastUser, unit.CharacterClass);
				if (didWeCrit)
				{
					hitDamage = GetCritDamageAmount(hitDamage);
				}
				unit.CharacterClass.TakeDamage(this, mDamageType, hitDamage, mLastUser, didWeCrit);
				unit.CharacterClass.AddDebuff(new DebuffBurn(unit.CharacterClass, mLastUser, 2));
			}
		}
	}

	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
	{
		// The side comes from where the target lies relative to the caster, and two cells are then
		// counted outward from the caster in that direction.
		HexDirection direction = Cell.GetHexDirectionSideOfCell(targetCell, castingCell);
		return GetCellsInDirectionFromStart(castingCell, direction, 2, false);
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		// Two cells to either side of the caster can be aimed at.
		List<Cell> cells = GetCellsInDirectionFromStart(mLastUser.StageObject.Cell, HexDirection.LEFT, 2, true);
		cells.AddRange(GetCellsInDirectionFromStart(mLastUser.StageObject.Cell, HexDirection.RIGHT, 2, true));
		return cells;
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerBlazingLance, mLastUser.StageObject.transform.position);
	}
}
