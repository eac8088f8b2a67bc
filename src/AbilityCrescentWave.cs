/*
 * A melee sweep across an arc. GetTargettableCells allows any occupied, attackable neighbour as
 * the aim. GetTargettedCells expands that aim into the arc of neighbouring cells. DealDamage hands
 * the attack to the shared DoAttackAdjacentCells helper and plays a hit sound only if the helper
 * reports a unit struck.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sweeping kick: Crushing damage to every unit in the arc on the chosen side, the hits landing
/// one after another.
/// </summary>
public class AbilityCrescentWave : PlayerSkill
{
	public AbilityCrescentWave(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(4);
		IdName = "CrescentWave";
		Name = "Crescent Wave";
		mResourceSkillIcon = "CrescentWave";
		Description = "Attack up to 3 targets in an arc, dealing [dmg] Crushing damage.";
		mDefaultTargetEnemy = true;
		mDamageType = DamageType.CRUSHING;
		mDamageStrength = 0.8f;
		mFocusCost = BaseSkill.FocusCostAmount[3];
		mCooldownRounds = 0;
		mResourceSkillAnimation = "Attack2";
		StatXP = CharacterEnums.CharacterStats.STR;
		mRange = 1;
		mToolTipInfo.name = Name;
		mToolTipInfo.aoeDetails = "3";
		mToolTipInfo.range = "1";
		mToolTipInfo.hexPreviewAnim = "AdjacentLeftOrRight";
		mToolTipInfo.castTimeInfo = "Instant";
		CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		// The first argument is true whenever a target cell was stored. ResistType.CRUSHING and
		// 0.1 are passed straight to the helper, whose meaning for them is set there.
		List<BaseClass> hit = DoAttackAdjacentCells(mLastCellTargetted != null, attackStrength, ResistType.CRUSHING, 0.1f);
		// An empty list plays no hit sound; any number of struck units plays it once, at the
		// caster.
		if (hit.Count > 0)
		{
			FModSounds.Instance.PlayOneShot(FModEvents.GrapplerCrescentWaveHit, mLastUser.StageObject.transform.position);
		}
	}

	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
	{
		// The arc depends only on the aimed cell; the caster's cell is not used.
		return GetNeighborCellsInArc(targetCell);
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		return unit.Cell.GetNeighbours().FindAll(c => c.IsTaken && CellGrid.IsAttackableCell(c));
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.GrapplerCrescentWave, mLastUser.StageObject.transform.position);
	}
}
