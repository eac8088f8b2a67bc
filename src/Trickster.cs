/*
 * Defines a class that, in its constructor, sets DEX and LCK to 10 and the other core stats to 5.
 * It then sets HP from CalculateBaseHp, evasion to 5, crit chance to 100 and a single lightning
 * weapon attack scaled on STR.
 */
using System.Collections.Generic;
using UnityEngine;
using TIO;

public class Trickster : BaseClass {
    public Trickster() {
        mCoreStats[(int)CharacterEnums.CharacterStats.STR].SetStartingValue(5);
        mCoreStats[(int)CharacterEnums.CharacterStats.DEX].SetStartingValue(10);
        mCoreStats[(int)CharacterEnums.CharacterStats.INT].SetStartingValue(5);
        mCoreStats[(int)CharacterEnums.CharacterStats.LCK].SetStartingValue(10);
        mCoreStats[(int)CharacterEnums.CharacterStats.CON].SetStartingValue(5);
        mCoreStats[(int)CharacterEnums.CharacterStats.PIS].SetStartingValue(5);

        // This comes after the core stats are assigned, so CalculateBaseHp runs once they hold
        // their starting values.
        mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
        mSubStats[(int)CharacterEnums.CharacterSubStats.EVA].SetStartingValue(5);
        mSubStats[(int)CharacterEnums.CharacterSubStats.CRIT_CHANCE].SetStartingValue(100);

        WeaponAttack basicAttack = new WeaponAttack(this); //LIGHTNING
        basicAttack.InitWeaponAttack(DamageType.LIGHTNING, CharacterEnums.CharacterStats.STR, "Attack", "Default Weapon Attack", WeaponDamageAmount.MID);
		mSkills.Add(basicAttack);

        ClassName = "Trickster";
    }

	protected override List<ResistType> _GetClassResists()
	{
		// No class resists.
		List<ResistType> types = new List<ResistType>();
        return types;
	}

	/// <summary>
	/// Only calls base.Init, so the HP starting value is set in the constructor alone.
	/// </summary>
	public override void Init()
	{
		base.Init();
	}
}
