/*
 * Sets up a character class on BaseClass. The constructor gives fixed starting values to six core
 * stats, HP, crit chance and evasion, and adds one lightning-typed basic weapon attack under the
 * name "Attack". It also sets the display name. The class adds no resists, and Init adds nothing
 * to the base.
 */
using System.Collections.Generic;
public class Berserker : BaseClass
{
	public Berserker() : base()
	{
		mCoreStats[0].SetStartingValue(11); //STR
		mCoreStats[1].SetStartingValue(7); //AGI
		mCoreStats[2].SetStartingValue(5); //FOC
		mCoreStats[3].SetStartingValue(6); //INT
		mCoreStats[4].SetStartingValue(6); //PIE
		mCoreStats[5].SetStartingValue(5); //LUK

		// This comes after the core-stat assignments on purpose, so CalculateBaseHp runs once
		// every core stat already has this class's starting value.
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
		mSubStats[(int)CharacterEnums.CharacterSubStats.CRIT_CHANCE].SetStartingValue (100); //Crit chance
		mSubStats[(int)CharacterEnums.CharacterSubStats.EVA].SetStartingValue(5); //Evasion Chance

		WeaponAttack basicAttack = new WeaponAttack(this);
		basicAttack.InitWeaponAttack (DamageType.LIGHTNING, CharacterEnums.CharacterStats.STR, "Attack", "Default Weapon Attack", WeaponDamageAmount.MID);
		mSkills.Add(basicAttack);

		ClassName = "Berserker";
	}
	/// <summary>
	/// Returns a new empty list each time, so this class adds no resistances and callers never
	/// share one list instance.
	/// </summary>
	protected override List<ResistType> _GetClassResists()
	{
		List<ResistType> classResists = new List<ResistType>();
		return classResists;
	}
	public override void Init()
	{
		base.Init ();
	}
}
