/*
 * Defines a Fire spell that hits the cells around the caster. GetTargettedCells ignores the
 * clicked cell and returns the caster's neighbours. DealDamage plays the explosion sound once and
 * computes a single INT-based amount. For each neighbouring enemy, it then rolls block or dodge,
 * consumes Burn for a bonus, rolls a crit and applies the hit.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Pyrolancer bursts into flame, dealing Fire damage to every enemy around him. Burning enemies
/// are consumed by the blast: their Burn ends and they take half as much again.
/// </summary>
public class AbilityReturnToCinder : PlayerSkill
{
	private const float BURNING_BONUS = 0.5f;

	public AbilityReturnToCinder(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(2);
		IdName = "ReturnToCinder";
		Name = "Return to Cinder";
		mResourceSkillIcon = "ReturnToCinder";
		Description = "Deals [dmg] Fire damage to all adjacent enemies. Burning enemies have their Burn consumed and take 50% more damage.";
		mDefaultTargetEnemy = false;
		CanTargetSelf = true;
		ForUseOnAlly = true;
		mDamageType = DamageType.FIRE;
		mDamageStrength = 1.0f;
		mFocusCost = BaseSkill.FocusCostAmount[4];
		mCooldownRounds = 2;
		mResourceSkillAnimation = "Attack4";
		StatXP = CharacterEnums.CharacterStats.INT;
		mRange = 0;
		IsAOE = true;
		OnSkillHoverShowAoe = true;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "6";
		mToolTipInfo.range = "0";
		mToolTipInfo.hexPreviewAnim = "AllAdjacent";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;
		RequiresLineOfSight = LineOfSightType.LOS_NOT_REQUIRED;
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerReturnToCinderExplosion, mLastUser.StageObject.transform.position);
		// This is computed once, outside the loop, so every enemy starts from the same base.
		// Bonuses and crits for each target go into the copy, hitDamage.
		float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength, StatXP);
		List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.Cell);
		for (int i = 0; i < cells.Count; i++)
		{
			Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cells[i]);
			// Empty cells and units on the caster's side are skipped, so allies standing next to
			// the caster take nothing.
			if (unit == null || unit.CharacterClass.IsGoodGuy == mLastUser.IsGoodGuy)
			{
				continue;
			}
			BaseClass enemy = unit.CharacterClass;
			// mLastTarget is set to each enemy that reaches this line, before the block or dodge
			// roll. After the loop it holds the last such enemy.
			mLastTarget = unit;
			if (CheckForBlockOrDodge(enemy))
			{
				continue;
			}
			float hitDamage = dmgAmount;
			if (enemy.HasDebuff(ResistType.BURN))
			{
				// Burn is removed before the crit roll and the hit. A 20-point hit on a Burning
				// enemy becomes 30.
				enemy.RemoveDebuffByType(ResistType.BURN);
				hitDamage += hitDamage * BURNING_BONUS;
			}
			bool didWeCrit = _CheckForCrit(mLastUser, enemy);
			if (didWeCrit)
			{
				hitDamage = GetCritDamageAmount(hitDamage);
			}
			enemy.TakeDamage(this, mDamageType, hitDamage, mLastUser, didWeCrit);
		}
	}

	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
	{
		// targetCell is not used, so the area always follows the caster's own cell.
		return castingCell.GetNeighbours();
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.PyrolancerReturnToCinder, mLastUser.StageObject.transform.position);
	}
}
