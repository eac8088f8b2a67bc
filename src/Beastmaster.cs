/*
 * Sets up a playable character class on top of BaseClass. The constructor sets starting values for
 * the six core stats, then for HP, crit chance and evasion. It also adds one lightning-typed basic
 * weapon attack and the display name. The class adds no resists, and Init only runs the base Init.
 */
using System.Collections.Generic;
public class Beastmaster : BaseClass
{
	public Beastmaster() : base()
	{
		mCoreStats[0].SetStartingValue(6); //STR
		mCoreStats[1].SetStartingValue(7); //AGI
		mCoreStats[2].SetStartingValue(5); //FOC
		mCoreStats[3].SetStartingValue(10); //INT
		mCoreStats[4].SetStartingValue(7); //PIE
		mCoreStats[5].SetStartingValue(5); //LUK
		
		// HP is taken from CalculateBaseHp only after all six core stats have their starting
		// values, so moving this line above them would run the calculation before those values are
		// set.
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
		mSubStats[(int)CharacterEnums.CharacterSubStats.CRIT_CHANCE].SetStartingValue (100); //Crit chance
		mSubStats[(int)CharacterEnums.CharacterSubStats.EVA].SetStartingValue(5); //Evasion Chance

		WeaponAttack basicAttack = new WeaponAttack(this);
		basicAttack.InitWeaponAttack (DamageType.LIGHTNING, CharacterEnums.CharacterStats.STR, "Attack", "Default Weapon Attack", WeaponDamageAmount.MID);
		mSkills.Add(basicAttack);

		ClassName = "Beastmaster";
	}
	/// <summary>
	/// Builds a new empty list on every call, so the class contributes no resist types and a caller
	/// that edits the result cannot affect later calls.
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
