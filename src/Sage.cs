/*
 * Sets up a character class on BaseClass with six core-stat starting values, then HP, crit and
 * evasion. It adds one default lightning-typed basic attack and sets its display name. The class
 * adds no resists, and Init adds nothing to the base.
 */
using System.Collections.Generic;
public class Sage : BaseClass
{
	public Sage() : base()
	{
		mCoreStats[0].SetStartingValue(5); //STR
		mCoreStats[1].SetStartingValue(5); //AGI
		mCoreStats[2].SetStartingValue(8); //FOC
		mCoreStats[3].SetStartingValue(5); //INT
		mCoreStats[4].SetStartingValue(6); //PIE
		mCoreStats[5].SetStartingValue(11); //LUK

		// HP is seeded from CalculateBaseHp only after all six core stats are set, so reordering
		// would run that call before these values are in place.
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
		mSubStats[(int)CharacterEnums.CharacterSubStats.CRIT_CHANCE].SetStartingValue (100); //Crit chance
		mSubStats[(int)CharacterEnums.CharacterSubStats.EVA].SetStartingValue(5); //Evasion Chance
		WeaponAttack basicAttack = new WeaponAttack(this);
		basicAttack.InitWeaponAttack (DamageType.LIGHTNING, CharacterEnums.CharacterStats.STR, "Attack", "Default Weapon Attack", WeaponDamageAmount.MID);
		mSkills.Add(basicAttack);

		ClassName = "Sage";
	}
	/// <summary>
	/// A new empty list per call means no class resists and no shared list between callers.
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
