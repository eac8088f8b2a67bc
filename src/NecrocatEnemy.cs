/*
 * An undead front-column melee enemy that cannot bleed and fights with one crushing bite scaled by
 * STR. Init names it and sets its starting HP after the base setup runs. SelectAbility looks
 * skills up by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class NecrocatEnemy : BaseEnemy {
	public NecrocatEnemy()
	{
		mIsGoodGuy = false;
		Type = EnemyType.MELEE;
		CanBleed = false;
		RemoveFromTurnOrderOnDeath = false;
		MainDamageType = ResistType.CRUSHING;
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>() { 1, 1, 0, 1, 1, 0, 1, 1, 0, 1, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>() { 0, 1, 0, 0, 1, 0, 0, 1, 0, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>() { 1, 0, 0, 1, 1, 0, 1, 1, 0, 0, 1, 0, 0 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>() { 0, 0, 1, 1, 0, 0, 0, 1, 0, 1, 1, 0, 1 };
        mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>() { 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1, 0, 1 };
		mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>() { 1, 0, 0, 1, 1, 1, 0, 1, 0, 0, 1, 1, 0 };

		WeaponAttack baseAttack = new WeaponAttack(this);
		// This is the only skill the enemy owns, so any ability lookup returns this skill or
		// nothing.
		baseAttack.InitWeaponAttack(DamageType.CRUSHING, CharacterEnums.CharacterStats.STR, "Nasty Bite", "I dunno", WeaponDamageAmount.MID, 1f);
		mSkills.Add(baseAttack);

		ClassName = "Necrocat";
		ClassDescription = "<elementdark>Dark</elementdark> Undead";
		PreferredCol = CombatPositionCol.FRONT;
	}

	public override void Init()
	{
		base.Init();
		CharacterInfo.FirstName = "Necro Cat";
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}

	public override FModEvents BasicWeaponSfx
	{
		get
		{
			return  FModEvents.GenericSwing;
		}
	}

	public override BaseSkill SelectAbility(string abilityName)
	{
		// The scan runs in list order, and the first skill whose Name equals the argument is
		// returned. When no name matches, the method returns null, so callers must handle a null
		// result.
		foreach (BaseSkill ab in mSkills)
		{
			if (abilityName == ab.Name)
				return ab;
		}
		return null;
	}
}
