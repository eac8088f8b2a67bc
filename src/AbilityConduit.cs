/*
 * A ranged Lightning attack with a splash that cannot be avoided. DoSkill starts the base cast and
 * queues DoAnimation after 0.1 seconds. DealDamage hits the stored target with a block/dodge check
 * and a crit roll, and plays the explosion sound at the targeted cell. It then deals half the
 * uncritted base damage to every living unit on the neighbouring cells except the caster.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns an enemy into a conduit: the charge builds in it and explodes, dealing Lightning damage to
/// the target and half as much to every unit around it.
/// </summary>
public class AbilityConduit : PlayerSkill
{
	/// <summary>
	/// The share of the base, pre-crit damage dealt to neighbours. A base of 20 gives 10 to each
	/// neighbour even when the main hit crit.
	/// </summary>
	private const float EXPLOSION_DAMAGE = 0.5f;

	public AbilityConduit(BaseClass c) : base(c)
	{
		UpgradeData.SetMaxUses(2);
		IdName = "Conduit";
		Name = "Conduit";
		mResourceSkillIcon = "Conduit";
		Description = "Deals [dmg] Lightning damage to the target. The charge explodes, dealing half as much to all units adjacent to it.";
		mDefaultTargetEnemy = true;
		CanTargetEmptyCell = false;
		mDamageType = DamageType.LIGHTNING;
		mDamageStrength = 1.4f;
		mFocusCost = BaseSkill.FocusCostAmount[5];
		mCooldownRounds = 2;
		mResourceSkillAnimation = "Attack5";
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
		RequiresLineOfSight = LineOfSightType.LOS_REQUIRED;
	}

	protected override void DealDamage(float attackStrength)
	{
		base.DealDamage(attackStrength);
		// With no stored target, the explosion is skipped as well.
		if (mLastTarget == null)
		{
			return;
		}
		// Computed once and shared: the main hit may crit from this value, while the splash always
		// uses the plain value.
		float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength, StatXP);
		BaseClass conduit = mLastTarget.CharacterClass;
		// A blocked or dodged main hit still triggers the explosion below.
		if (!CheckForBlockOrDodge(conduit))
		{
			float hitDamage = dmgAmount;
			bool didWeCrit = _CheckForCrit(mLastUser, conduit);
			if (didWeCrit)
			{
				hitDamage = GetCritDamageAmount(hitDamage);
			}
			conduit.TakeDamage(this, mDamageType, hitDamage, mLastUser, didWeCrit);
		}

		// The explosion cannot be dodged, but never reaches the caster.
		FModSounds.Instance.PlayOneShot(FModEvents.StormcallerConduitExplosion, mLastCellTargetted.transform.position);
		List<Cell> neighbours = mLastCellTargetted.GetNeighbours();
		for (int i = 0; i < neighbours.Count; i++)
		{
			Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(neighbours[i]);
			if (unit != null && unit.CharacterClass != mLastUser && unit.CharacterClass.IsAlive)
			{
				// Splash damage passes false for crit and never rolls a block or dodge.
				unit.CharacterClass.TakeDamage(this, mDamageType, dmgAmount * EXPLOSION_DAMAGE, mLastUser, false);
			}
		}
	}

	public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
	{
		base.DoSkill(user, cell, costsFocus, attackStrength);
		SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
	}

	public override void OnPlayAudio()
	{
		FModSounds.Instance.PlayOneShot(FModEvents.StormcallerConduitCharge, mLastUser.StageObject.transform.position);
	}
}
