/*
 * Defines a crushing-damage offense class with a kick as its basic attack, six abilities and four
 * preferred combat positions. Its display name is "Pugilist". It keeps a public
 * BattleInstinctActivated flag. StartNewCombatEncounter clears that flag and hides the "Instinct"
 * child object on its stage character before the base encounter setup runs. Init recomputes HP
 * after the base Init, and the default portrait uses face type 4 with a fixed value for every
 * layer.
 */
using System.Collections.Generic;
using UnityEngine;
public class Grappler : BaseClass
{
	public override SexEnum PreferredSex
	{
		get { return SexEnum.MALE; }
	}
	/// <summary>
	/// This flag is public and is cleared at the start of every combat encounter; nothing in this
	/// class sets it to true.
	/// </summary>
	public bool BattleInstinctActivated = false;
	public Grappler() : base()
	{
		Archetype = ClassArchetype.OFFENSE;
		MainDamageType = ResistType.CRUSHING;
		mCoreStats[0].SetStartingValue(7); //STR
		mCoreStats[1].SetStartingValue(9); //AGI
		mCoreStats[2].SetStartingValue(5); //FOC
		mCoreStats[3].SetStartingValue(5); //INT
		mCoreStats[4].SetStartingValue(7); //PIE
		mCoreStats[5].SetStartingValue(7); //LUK

		mSubStats[0].SetStartingValue(CalculateBaseHp());
		mSubStats[5].SetStartingValue (100); //Crit chance

		WeaponAttack weaponAttack = new WeaponAttack(this);
		// The kick deals crushing damage, is passed STR as its stat, and uses the MID damage
		// amount with 0f in the next slot and GrapplerKick as its sound event.
		weaponAttack.InitWeaponAttack(DamageType.CRUSHING, CharacterEnums.CharacterStats.STR, "Kick", "Strike an enemy for [dmg] Crushing Damage.", WeaponDamageAmount.MID, 0f, FModEvents.GrapplerKick);
		mSkills.Add(weaponAttack);

		mSkills.Add (new AbilityCripplingForce (this));
		mSkills.Add (new AbilityCrescentWave (this));
		mSkills.Add (new AbilityFistsOfFury (this));
		mSkills.Add (new AbilityBodyMindSoul(this));
		mSkills.Add (new AbilityHealingTrance (this));
		mSkills.Add (new AbilityBattleInstinct (this));

		// These four positions are added to the list in this order, starting with front-top and
		// ending with front-middle.
		mDesiredCombatPositions.Add (new DesiredCombatPos (CombatPositionCol.FRONT, CombatPositionRow.TOP));
		mDesiredCombatPositions.Add (new DesiredCombatPos (CombatPositionCol.FRONT, CombatPositionRow.BOTTOM));
		mDesiredCombatPositions.Add (new DesiredCombatPos (CombatPositionCol.MIDDLE, CombatPositionRow.MIDDLE));
		mDesiredCombatPositions.Add (new DesiredCombatPos (CombatPositionCol.FRONT, CombatPositionRow.MIDDLE));

		// The display name differs from the type name, so anything matching on ClassName will see
		// "Pugilist", not "Grappler".
		ClassName = "Pugilist";
	}
	protected override List<ResistType> _GetClassResists()
	{
		List<ResistType> classResists = new List<ResistType>();
		return classResists;
	}
	public override void Init()
	{
		base.Init ();
		// HP is recomputed after base.Init returns, so this value is not replaced by anything
		// base.Init sets on sub-stat 0.
		mSubStats[0].SetStartingValue(CalculateBaseHp());
	}
	public override void StartNewCombatEncounter()
	{
		BattleInstinctActivated = false;
		// transform.Find returns null when no child is named "Instinct", and reading gameObject
		// from that null then throws, so the stage character must have that child and StageObject
		// must be set.
		StageObject.CharacterObject.transform.Find ("Instinct").gameObject.SetActive (false);
		base.StartNewCombatEncounter ();
	}
	protected override void SetDefaultPortrait()
	{
		// Face type 4 is fixed, and every layer gets a constant index, so this class's default
		// portrait comes out the same every time.
		int faceType = 4;
		PortraitFaceTypeIndex = faceType;
		PortraitDataObject portraitDataObject = DynamicDataManager.Instance.PortraitCustomizationImages[faceType];
		PortraitCustomizations [PortraitLayerEnum.Aging] = 0;
		PortraitCustomizations [PortraitLayerEnum.Apparel] = 1;
		PortraitCustomizations [PortraitLayerEnum.Base] = 0;
		PortraitCustomizations [PortraitLayerEnum.Eyebrows] = 0;
		PortraitCustomizations [PortraitLayerEnum.Eyes] = 0;
		PortraitCustomizations [PortraitLayerEnum.FacialHair] = 0;
		PortraitCustomizations [PortraitLayerEnum.Hair] = 3;
		PortraitCustomizations [PortraitLayerEnum.Headwear] = 0;
		PortraitCustomizations [PortraitLayerEnum.Scars] = 0;
		PortraitCustomizations [PortraitLayerEnum.Tattoos] = 0;
	}
}
