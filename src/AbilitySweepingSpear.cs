/*
 * Defines an arc melee attack that hits the cells around a chosen adjacent target and disables
 * each unit it hits for one round. GetTargettableCells limits the choice to occupied, attackable
 * neighbours, GetTargettedCells expands the pick into an arc, and DealDamage runs the attack and
 * applies the debuffs.
 */
using System.Collections.Generic;

public class AbilitySweepingSpear : PlayerSkill
{
	public AbilitySweepingSpear(BaseClass c) : base(c)
	{
		this.UpgradeData.SetMaxUses(6);
		this.Name = "Sweeping Spear";
		this.mResourceSkillIcon = "SweepingSpear";
		this.Description = "Attack up to 3 targets in an arc, dealing [dmg] Piercing damage and inflicting Stun for 1 Round.";
		this.mDefaultTargetEnemy = true;
		this.mDamageType = DamageType.PIERCING;
		this.mDamageStrength = 0.5f;
		this.StatXP = CharacterEnums.CharacterStats.STR;
		this.mFocusCost = BaseSkill.FocusCostAmount[4];
		this.mCooldownRounds = 0;
		this.mResourceSkillAnimation = "Attack2";
		this.mToolTipInfo.name = this.Name;
		this.mToolTipInfo.aoeDetails = "3";
		this.mToolTipInfo.range = "1";
		this.mToolTipInfo.hexPreviewAnim = "AdjacentLeftOrRight";
		this.mToolTipInfo.castTimeInfo = "Instant";
		this.CurrentSkillTypeClassification = SkillTypeClassification.MELEE_DMG;
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		// Passes strength 1 and the SLASHING resist type; attackStrength reaches only
		// base.DealDamage.
		List<BaseClass> hitUnits = base.DoAttackAdjacentCells(this.mLastCellTargetted != null, 1f, ResistType.SLASHING, 0f);
		if (hitUnits.Count > 0)
		{
			foreach (BaseClass baseClass in hitUnits)
			{
				// Each hit unit gets its own one-round DebuffDisabled with no source unit; the
				// sound plays once for the whole attack.
				DebuffDisabled buff = new DebuffDisabled(baseClass, null, 1);
				baseClass.AddDebuff(buff);
			}
			FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieAttackHit, this.mLastUser.StageObject.transform.position);
		}
	}

	protected override List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
	{
		return base.GetNeighborCellsInArc(targetCell);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.ValkyrieSweepingSpear, this.mLastUser.StageObject.transform.position);
	}

	public override List<Cell> GetTargettableCells(Unit unit)
	{
		List<Cell> targettable = new List<Cell>();
		List<Cell> neighbours = unit.Cell.GetNeighbours();
		// Only occupied neighbours are kept, so an empty adjacent cell can never be picked;
		// CellGrid.IsAttackableCell filters them further.
		List<Cell> occupied = neighbours.FindAll((Cell c) => c.IsTaken);
		for (int i = 0; i < occupied.Count; i++)
		{
			if (CellGrid.IsAttackableCell(occupied[i]))
			{
				targettable.Add(occupied[i]);
			}
		}
		return targettable;
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
	{
		base.DoSkill(user, cell, costsSpirit, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}
}
