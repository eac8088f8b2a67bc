/*
 * Builds the brightmane leader, a hostile beast melee enemy. Like the other brightmanes it gets
 * fixed traits, growth lists and one slashing attack. It also sets ShowDramaticDeath and
 * ResistKnockback and uses the long InitWeaponAttack overload with a HIGH damage amount.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Leader of the brightmanes, mauling with great force.
/// </summary>
public class BrightmaneKing : BaseEnemy
{
	public BrightmaneKing()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = true;
		// This flag and ResistKnockback below are what set the king apart from the cub and the
		// hunter, whose constructors leave both unset.
		ShowDramaticDeath = true;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.SLASHING;
		ResistKnockback = true;
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		WeaponAttack maul = new WeaponAttack("RoyalMaul", this);
		// Its sound is FModEvents.HeavyImpact where the other brightmanes pass FModEvents.Count.
		// After the sound come five more arguments: an empty string, 1, "Attack0" and two nulls.
		maul.InitWeaponAttack(DamageType.SLASHING, CharacterEnums.CharacterStats.STR, "Royal Maul", string.Empty, WeaponDamageAmount.HIGH, 1f, FModEvents.HeavyImpact, string.Empty, 1, "Attack0", null, null);
		mSkills.Add(maul);
		// Also used for attacks of opportunity; Find returns null if it is absent.
		AttackOfOpportunitySkill = mSkills.Find(f => f.IdName == "RoyalMaul");

		ClassName = "BrightmaneKing";
		ClassDescription = "<elementdark></elementdark>Beast";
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
		// Overrides the name and HP after base.Init has run, so these values win.
		CharacterInfo.FirstName = "Brightmane King";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
