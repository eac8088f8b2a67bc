/*
 * An area Fire spell on any cell up to three away. DealDamage plays the explosion sound at the
 * aimed cell, computes base damage once, and walks the aimed cell and then its neighbours from
 * GetTargettedCells. Each unit other than the caster gets a block/dodge check, full or half damage
 * depending on its cell, and its own crit roll.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Raises a pillar of fire on a cell within range: the unit there takes Fire damage, and the
/// explosion burns the units around it for half.
/// </summary>
public class AbilityInfernalPillar : PlayerSkill
{
	/// <summary>
	/// The share of base damage dealt on neighbouring cells. With a base of 30, neighbours take 15
	/// before any crit.
	/// </summary>
	private const float SPLASH_DAMAGE = 0.5f;

	public AbilityInfernalPillar(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(2);
		IdName = "InfernalPillar";
		Name = "Infernal Pillar";
		mResourceSkillIcon = "InfernalPillar";
		Description = "Deals [dmg] Fire damage to the target cell and half as much to every unit adjacent to it.";
		mDefaultTargetEnemy = true;
		CanTargetEmptyCell = true;
		mDamageType = DamageType.FIRE;
		mDamageStrength = 1.5f;
		mFocusCost = BaseSkill.FocusCostAmount[5];
		mCooldownRounds = 2;
		mResourceSkillAnimation = "Attack6";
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
		// The explosion sound plays before any checks, even when no unit is in the area.
		FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerPillarExplosion, mLastCellTargetted.transform.position);
		float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength, StatXP);
		List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.Cell);
		for (int i = 0; i < cells.Count; i++)
		{
			Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cells[i]);
			// The caster is exempt, and cells with no unit are skipped, so obstacles here take
			// nothing.
			if (unit == null || unit.CharacterClass == mLastUser)
			{
				continue;
			}
			// This is set before the dodge check, so it ends on the last unit reached in cell
			// order.
			mLastTarget = unit;
			if (CheckForBlockOrDodge(unit.CharacterClass))
			{
				continue;
			}
			// The first cell is the pillar's own; the rest take the splash.
			float hitDamage = i == 0 ? dmgAmount : dmgAmount * SPLASH_DAMAGE;
			bool didWeCrit = _CheckForCrit(mLastUser, unit.CharacterClass);
			if (didWeCrit)
			{
				// The crit scales the amount already split by position, so a splash crit in the
				// example starts from 15, not 30.
				hitDamage = GetCritDamageAmount(hitDamage);
			}
			unit.CharacterClass.TakeDamage(this, mDamageType, hitDamage, mLastUser, didWeCrit);
		}
	}

	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
	{
		List<Cell> cells = new List<Cell>();
		// The target cell must stay first, because DealDamage gives full damage only at index 0.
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
		FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerPillar, mLastUser.StageObject.transform.position);
	}
}
