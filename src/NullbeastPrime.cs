/*
 * Sets up a melee Nullbeast enemy: the constructor gives it slashing damage, a level-up stat
 * table, one strength-based Null Tear attack that doubles as its attack of opportunity, and
 * front-row placement. The constructor and Init both read NullbeastType, so a subclass that
 * overrides it gets its own class name and display name while sharing everything else.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Nullbeast that tears at its targets. Its variants keep this behaviour and change only
/// NullbeastType, which names the class (1 Prime, 2 Disrupter) for its data and prefab.
/// </summary>
public class NullbeastPrime : BaseEnemy
{
	public NullbeastPrime()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.SLASHING;
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		WeaponAttack tear = new WeaponAttack("NullTear", this);
		tear.InitWeaponAttack(DamageType.SLASHING, CharacterEnums.CharacterStats.STR, "Null Tear", string.Empty, WeaponDamageAmount.MID, 1f, FModEvents.Count);
		mSkills.Add(tear);
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "NullTear");

		// C# dispatches this virtual call to the most-derived override even from a base
		// constructor, before the subclass constructor body runs, so an override must not depend
		// on subclass fields; any value other than 2 gives the Prime name.
		ClassName = NullbeastType == 2 ? "NullbeastDisrupter" : "NullbeastPrime";
		ClassDescription = "<elementdark></elementdark>Nullbeast";
		PreferredCol = CombatPositionCol.FRONT;
		BlockDodgeSoundEffect = FModEvents.DodgeSound;
		DeathCry = FModEvents.OutlawDeath;
	}

	public override FModEvents BasicWeaponSfx
	{
		get
		{
			return FModEvents.GenericSwing;
		}
	}

	public override void Init()
	{
		base.Init();
		CharacterInfo.FirstName = NullbeastType == 2 ? "Nullbeast Disrupter" : "Nullbeast Prime";
		// Written after base.Init, so this HP starting value is the last one Init sets.
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}

	protected virtual int NullbeastType
	{
		get
		{
			return 1;
		}
	}
}
