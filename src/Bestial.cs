/*
 * Sets up a character class on BaseClass with starting values for six core stats, HP, crit chance
 * and evasion. It adds one default lightning-typed weapon attack and sets its display name. Its
 * resist list is always empty, and Init just forwards to the base.
 */
using System.Collections.Generic;
public class Bestial : BaseClass
{
	public Bestial() : base()
	{
		mCoreStats[0].SetStartingValue(9); //STR
		mCoreStats[1].SetStartingValue(6); //AGI
		mCoreStats[2].SetStartingValue(5); //FOC
		mCoreStats[3].SetStartingValue(6); //INT
		mCoreStats[4].SetStartingValue(9); //PIE
		mCoreStats[5].SetStartingValue(5); //LUK

		// HP is seeded from CalculateBaseHp after the six core stat values above are set, so
		// reordering these steps changes the state that call runs against.
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
		mSubStats[(int)CharacterEnums.CharacterSubStats.CRIT_CHANCE].SetStartingValue (100); //Crit chance
		mSubStats[(int)CharacterEnums.CharacterSubStats.EVA].SetStartingValue(5); //Evasion Chance

		WeaponAttack basicAttack = new WeaponAttack(this);
		basicAttack.InitWeaponAttack (DamageType.LIGHTNING, CharacterEnums.CharacterStats.STR, "Attack", "Default Weapon Attack", WeaponDamageAmount.MID);
		mSkills.Add(basicAttack);

		ClassName = "Bestial";
	}
	/// <summary>
	/// A fresh, empty list on each call means the class grants no resist types and no caller can
	/// change what later calls return.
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
