/*
 * Implements a two-cell piercing line attack: the caster strikes the two cells in a line toward
 * the chosen side, each later cell taking less damage, and hit units are shoved along that line.
 * GetTargettableCells offers up to two cells each way, GetTargettedCells turns the clicked cell
 * into the two-cell line, and DealDamage applies damage, knockback and obstacle damage per cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AbilitySkewer : PlayerSkill
{
	public AbilitySkewer(BaseClass c) : base(c)
	{
		this.UpgradeData.SetMaxUses(4);
		this.Name = "Skewer";
		this.mResourceSkillIcon = "Skewer";
		this.Description = "Deals [dmg] Piercing damage against 1 or 2 targets in a horizontal line.  Single targets will either be Pushed away, or Pulled forward depending on their position.";
		this.mDefaultTargetEnemy = true;
		this.CanTargetEmptyCell = false;
		this.mDamageType = DamageType.PIERCING;
		this.mDamageStrength = 1.35f;
		this.mFocusCost = BaseSkill.FocusCostAmount[2];
		this.mCooldownRounds = 0;
		this.mResourceSkillAnimation = "Attack1";
		this.StatXP = CharacterEnums.CharacterStats.STR;
		this.mRange = 1;
		this.mToolTipInfo.name = this.Name;
		this.mToolTipInfo.aoeDetails = "2";
		this.mToolTipInfo.range = "2";
		this.mToolTipInfo.hexPreviewAnim = "CenterPlusLeftOrRight";
		this.mToolTipInfo.castTimeInfo = "Instant";
		this.CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
		this.RequiresLineOfSight = LineOfSightType.LOS_ONLY_FULL_BLOCKED;
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		List<Cell> targettedCells = this.GetTargettedCells(this.mLastCellTargetted, this.mLastUser.StageObject.CharacterUnit.Cell);
		// Damage is computed once, scaled by attackStrength, then shrinks by a quarter after each
		// cell.
		float dmgAmount = this.GetDamageAmount(this.mLastUser, this.mDamageStrength * attackStrength, CharacterEnums.CharacterStats.STR);
		bool anyHit = false;
		for (int i = 0; i < targettedCells.Count; i++)
		{
			if (targettedCells[i].IsTaken)
			{
				Unit unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(targettedCells[i]);
				// mLastTarget ends up as the unit of the last occupied cell, or null when that
				// cell holds an obstacle.
				this.mLastTarget = unitOfCell;
				if (unitOfCell != null)
				{
					if (!base.CheckForBlockOrDodge(unitOfCell.CharacterClass))
					{
						anyHit = true;
						bool didWeCrit = false;
						if (this._CheckForCrit(this.mLastUser, unitOfCell.CharacterClass))
						{
							didWeCrit = true;
							dmgAmount = this.GetCritDamageAmount(dmgAmount);
						}
						unitOfCell.CharacterClass.TakeDamage(this, this.mDamageType, dmgAmount, this.mLastUser, didWeCrit);
						// The first cell's unit moves at once, the second one after 0.5 seconds.
						float moveDelay = (i != 0) ? 0.5f : 0f;
						if (this.mLastUser.StageObject.GetStagePosition().x < unitOfCell.CharacterClass.StageObject.GetStagePosition().x)
						{
							// With the caster on the left, the first unit is pushed right, away
							// from the caster, and the second is moved left, toward it; the else
							// branch mirrors the directions.
							HexDirection direction = (i != 0) ? HexDirection.LEFT : HexDirection.RIGHT;
							unitOfCell.AttemptMoveToNewCell(direction, i != 0, moveDelay);
						}
						else
						{
							HexDirection direction2 = (i != 0) ? HexDirection.RIGHT : HexDirection.LEFT;
							unitOfCell.AttemptMoveToNewCell(direction2, i != 0, moveDelay);
						}
					}
				}
				else
				{
					// A taken cell without a unit is treated as an obstacle and damaged instead.
					this.DealDamageToObstacles(targettedCells[i] as MyHexagon);
				}
			}
			// Runs for every cell, hit or not. Example: 100 on the first cell leaves 75 for the
			// second.
			dmgAmount -= dmgAmount * 0.25f;
		}
		if (anyHit)
		{
			FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieAttackHit, this.mLastUser.StageObject.transform.position);
		}
	}

	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
	{
		HexDirection hexDirectionSideOfCell = Cell.GetHexDirectionSideOfCell(targetCell, castingCell);
		return base.GetCellsInDirectionFromStart(castingCell, hexDirectionSideOfCell, 2, false);
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		// Built from mLastUser's cell rather than the unit argument, two cells each way.
		List<Cell> cellsInDirectionFromStart = base.GetCellsInDirectionFromStart(this.mLastUser.StageObject.Cell, HexDirection.LEFT, 2, true);
		cellsInDirectionFromStart.AddRange(base.GetCellsInDirectionFromStart(this.mLastUser.StageObject.Cell, HexDirection.RIGHT, 2, true));
		return cellsInDirectionFromStart;
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
	{
		base.DoSkill(user, cell, costsSpirit, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieSkewer, this.mLastUser.StageObject.transform.position);
	}
}
