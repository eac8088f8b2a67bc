/*
 * Implements a flying dash: the caster flies along its row to an empty cell two to four cells away
 * and damages units in the cells it crosses. DoSkill queues the animation and starts DoDamage,
 * which after a short wait starts DoFlightAnim and then checks each crossed cell every 0.09
 * seconds. DoFlightAnim moves the caster frame by frame, hands its occupancy over to the
 * destination cell on arrival and then calls OnAttackAnimComplete. Both coroutines read mLastUser
 * and mLastCellTargetted instead of taking arguments.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbilityTakeFlight : PlayerSkill
{
	public AbilityTakeFlight(BaseClass c) : base(c)
	{
		this.UpgradeData.SetMaxUses(3);
		this.Name = "Take Flight";
		this.mResourceSkillIcon = "TakeFlight";
		this.Description = "Fly to an empty cell along a horizontal path, dealing [dmg] Piercing damage to all targets she passes through.";
		this.mDefaultTargetEnemy = true;
		this.CanTargetEmptyCell = true;
		this.mCanOnlyTargetEmptyCell = true;
		this.CanWeCrit = false;
		this.RequiresLineOfSight = LineOfSightType.LOS_ONLY_FULL_BLOCKED;
		this.mDamageType = DamageType.PIERCING;
		this.mDamageStrength = 2.7f;
		this.mStatEffect = -1;
		this.mStatEffectNumRounds = 0;
		this.mNumRoundsToChangeHP = 0;
		this.mHPChangePerRound = 0;
		this.mFocusCost = BaseSkill.FocusCostAmount[4];
		this.mCooldownRounds = 0;
		this.mResourceSkillAnimation = "Attack5";
		this.IsMovementTypeAbility = true;
		this.ExtraRowsEffected = 0;
		this.ExtraColsEffected = 0;
		this.StatXP = CharacterEnums.CharacterStats.STR;
		this.mToolTipInfo.name = this.Name;
		this.mToolTipInfo.aoeDetails = "4";
		this.mToolTipInfo.range = "4";
		this.mToolTipInfo.hexPreviewAnim = "MiddleRow";
		this.mToolTipInfo.castTimeInfo = "Instant";
	}

	private IEnumerator DoDamage()
	{
		// Path and damage are computed before the 0.45-second wait, while the caster still stands
		// on its starting cell.
		List<Cell> cells = this.GetTargettedCells(this.mLastCellTargetted, this.mLastUser.StageObject.CharacterUnit.Cell);
		float dmgAmount = this.GetDamageAmount(this.mLastUser, this.mDamageStrength, CharacterEnums.CharacterStats.STR);
		yield return new WaitForSeconds(0.45f);
		SystemsManager.Instance.StartChildCoroutine(this.DoFlightAnim());
		if (this.mLastCellTargetted.transform.position.x > this.mLastUser.StageObject.Cell.transform.position.x)
		{
			// GetTargettedCells returns the path from the target back toward the caster, so the
			// caster's own neighbour is put first. Example: a target three cells right gives [c3,
			// c2, c1], which becomes [c1, c3, c2, c1].
			cells.Insert(0, this.mLastUser.StageObject.CharacterUnit.Cell.GetCelInDirection(HexDirection.RIGHT));
		}
		else
		{
			cells.Insert(0, this.mLastUser.StageObject.CharacterUnit.Cell.GetCelInDirection(HexDirection.LEFT));
		}
		// Stopping before the last entry skips the repeated neighbour, so c1, c3 and c2 are each
		// checked once.
		for (int i = 0; i < cells.Count - 1; i++)
		{
			yield return new WaitForSeconds(0.09f);
			// Every cell is checked whether or not an earlier one was occupied; a cell the caster
			// now stands on is skipped.
			if (cells[i].IsTaken && this.mLastUser.StageObject.Cell != cells[i])
			{
				Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cells[i]);
				this.mLastTarget = unit;
				if (unit != null)
				{
					if (!base.CheckForBlockOrDodge(unit.CharacterClass))
					{
						bool didWeCrit = false;
						if (this._CheckForCrit(this.mLastUser, unit.CharacterClass))
						{
							didWeCrit = true;
							dmgAmount = this.GetCritDamageAmount(dmgAmount);
						}
						unit.CharacterClass.TakeDamage(this, this.mDamageType, dmgAmount, this.mLastUser, didWeCrit);
						FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieTakeFlightHitLanded);
					}
				}
				else
				{
					this.DealDamageToObstacles(cells[i] as MyHexagon);
				}
			}
		}
		yield break;
	}

	private IEnumerator DoFlightAnim()
	{
		Vector3 destination = this.mLastCellTargetted.transform.position;
		bool movingRight = destination.x > this.mLastUser.StageObject.Cell.transform.position.x;
		this.mLastUser.StageObject.SetFacing(movingRight);
		bool hasPlayedLanding = false;
		for (;;)
		{
			float newX = 0f;
			if (movingRight)
			{
				if (destination.x - this.mLastUser.StageObject.transform.position.x <= 0f)
				{
					break;
				}
				// Moves 900 units per second along x; the loop ends once the caster reaches or
				// passes destination.x.
				newX = this.mLastUser.StageObject.transform.position.x + 900f * Time.deltaTime;
			}
			else
			{
				if (destination.x - this.mLastUser.StageObject.transform.position.x >= 0f)
				{
					break;
				}
				newX = this.mLastUser.StageObject.transform.position.x - 900f * Time.deltaTime;
			}
			if (!hasPlayedLanding)
			{
				// The landing animation trigger fires once, when the caster is within 200 units of
				// the destination.
				if (Mathf.Abs(destination.x - this.mLastUser.StageObject.transform.position.x) < 200f)
				{
					hasPlayedLanding = true;
					this.mLastUser.SetTriggerAnim("PlayExtraAnim0");
				}
			}
			// z is lowered by 100 every frame; the snap to the cell position after the loop
			// restores it.
			this.mLastUser.StageObject.transform.position = new Vector3(newX, this.mLastUser.StageObject.transform.position.y, this.mLastUser.StageObject.transform.position.z - 100f);
			yield return null;
		}
		(this.mLastUser.StageObject.Cell as MyHexagon).MarkAsTurnover();
		this.mLastUser.StageObject.Cell.IsTaken = false;
		this.mLastUser.StageObject.Cell = this.mLastCellTargetted;
		this.mLastUser.StageObject.Cell.IsTaken = true;
		this.mLastUser.StageObject.transform.position = this.mLastUser.StageObject.Cell.transform.position;
		yield return new WaitForSeconds(0.5f);
		this.OnAttackAnimComplete();
		yield break;
	}

	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
	{
		List<Cell> list = new List<Cell>();
		if (targetCell != null)
		{
			HexDirection hexDirection = Hexagon.GetHexDirection(castingCell, targetCell);
			// Only straight left or right directions produce a path; any other direction, or a
			// null target, returns an empty list.
			if (hexDirection == HexDirection.RIGHT)
			{
				while (targetCell != castingCell && targetCell != null)
				{
					list.Add(targetCell);
					targetCell = targetCell.GetCelInDirection(HexDirection.LEFT);
				}
			}
			else if (hexDirection == HexDirection.LEFT)
			{
				while (targetCell != castingCell && targetCell != null)
				{
					list.Add(targetCell);
					targetCell = targetCell.GetCelInDirection(HexDirection.RIGHT);
				}
			}
		}
		return list;
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		List<Cell> list = new List<Cell>();
		Cell cell = unit.Cell;
		// Looks up to FLY_RANGE cells right, stops at the grid edge, skips the first neighbour and
		// keeps only free cells; the loop below does the same leftwards. Example: with FLY_RANGE
		// 4, free cells at distances 2, 3 and 4 qualify.
		for (int i = 0; i < AbilityTakeFlight.FLY_RANGE; i++)
		{
			cell = cell.GetCelInDirection(HexDirection.RIGHT);
			if (cell == null)
			{
				break;
			}
			if (i != 0 && !cell.IsTaken)
			{
				list.Add(cell);
			}
		}
		cell = unit.Cell;
		for (int j = 0; j < AbilityTakeFlight.FLY_RANGE; j++)
		{
			cell = cell.GetCelInDirection(HexDirection.LEFT);
			if (cell == null)
			{
				break;
			}
			if (j != 0 && !cell.IsTaken)
			{
				list.Add(cell);
			}
		}
		return list;
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
	{
		base.DoSkill(user, cell, costsSpirit, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
		SystemsManager.Instance.StartChildCoroutine(this.DoDamage());
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieTakeFlight);
	}

	private static int FLY_RANGE = 4;
}
