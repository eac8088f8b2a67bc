/*
 * Defines a fire-damage offense class that blocks as its evasion type and wields a lance. It has
 * its own idle image, offset and size. Its skills are an INT-based "Fire Lance" weapon attack with
 * separate attack and hit sounds, followed by six abilities. It also has four preferred combat
 * positions. It overrides the preferred sex, text colour and dialogue portrait key. The default
 * portrait uses face type 3, randomizing apparel, base, eyebrows and eyes and fixing every other
 * layer. Init recomputes HP after the base Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class Pyrolancer : BaseClass
{
	public override SexEnum PreferredSex
	{
		get { return SexEnum.MALE; }
	}
	public override Color ClassTextColor
	{
		get { return Color.red; }
	}
	public override string DialoguePortrait
	{
		get { return "pyrolancer"; }
	}
	public Pyrolancer() : base()
	{
		EvasionType = global::EvasionType.BLOCK;
		Archetype = ClassArchetype.OFFENSE;
		MainDamageType = ResistType.FIRE;
		mCharacterIdleResourceName = "Art/Actors/CharacterClasses/Pyrolancer/pyrolancerImage";
		mCharacterIdlePosOffset = new UnityEngine.Vector2 (42, 0);
		mCharacterIdleSize = new UnityEngine.Vector2 (178, 134);
		WeaponAttack attack = new WeaponAttack(this);
		// The fire attack is passed INT as its stat, MID as its amount and PyrolancerBasicAttack
		// as its sound event, and the next line gives it a separate on-hit sound.
		attack.InitWeaponAttack (DamageType.FIRE, CharacterEnums.CharacterStats.INT, "Fire Lance", "Deal [dmg] Fire damage.", WeaponDamageAmount.MID, 0, FModEvents.PyrolancerBasicAttack);
		attack.OnHitLandedSound = FModEvents.SwordImpale;
		mSkills.Add (attack);
		mSkills.Add(new AbilityBlazingLance(this));
		mSkills.Add(new AbilityPyromania(this));
		mSkills.Add(new AbilityWildfire(this));
		mSkills.Add(new AbilityReturnToCinder(this));
		mSkills.Add(new AbilityCrossfire (this));
		mSkills.Add (new AbilityInfernalPillar(this));
		// The weapon type is set after the skills are added, and it is the only constructor step
		// here that sets mWeaponType.
		mWeaponType = WeaponType.Lance;

		// Front-top, front-bottom, middle-middle and front-middle are added in that order.
		mDesiredCombatPositions.Add (new DesiredCombatPos (CombatPositionCol.FRONT, CombatPositionRow.TOP));
		mDesiredCombatPositions.Add (new DesiredCombatPos (CombatPositionCol.FRONT, CombatPositionRow.BOTTOM));
		mDesiredCombatPositions.Add (new DesiredCombatPos (CombatPositionCol.MIDDLE, CombatPositionRow.MIDDLE));
		mDesiredCombatPositions.Add (new DesiredCombatPos (CombatPositionCol.FRONT, CombatPositionRow.MIDDLE));

		ClassName = "Pyrolancer";
	}

	protected override List<ResistType> _GetClassResists()
	{
		List<ResistType> classResists = new List<ResistType>();
		return classResists;
	}
	protected override void SetDefaultPortrait()
	{
		// With face type 3, only the apparel, base, eyebrows and eyes layers are drawn at random;
		// for example, 4 eyebrow images give an index from 0 to 3.
		int faceType = 3;
		PortraitFaceTypeIndex = faceType;
		PortraitDataObject portraitDataObject = DynamicDataManager.Instance.PortraitCustomizationImages[faceType];
		PortraitCustomizations [PortraitLayerEnum.Aging] = 0;
		PortraitCustomizations [PortraitLayerEnum.Apparel] = UnityEngine.Random.Range (0, portraitDataObject.Images[PortraitLayerEnum.Apparel].Count);
		PortraitCustomizations [PortraitLayerEnum.Base] = UnityEngine.Random.Range (0, portraitDataObject.Images[PortraitLayerEnum.Base].Count);
		PortraitCustomizations [PortraitLayerEnum.Eyebrows] = UnityEngine.Random.Range (0, portraitDataObject.Images[PortraitLayerEnum.Eyebrows].Count);
		PortraitCustomizations [PortraitLayerEnum.Eyes] = UnityEngine.Random.Range (0, portraitDataObject.Images[PortraitLayerEnum.Eyes].Count);
		// From here on, facial hair, hair, headwear, scars and tattoos get constant indexes, as
		// aging did above, so those layers look the same on every default Pyrolancer.
		PortraitCustomizations [PortraitLayerEnum.FacialHair] = 2;
		PortraitCustomizations [PortraitLayerEnum.Hair] = 0;
		PortraitCustomizations [PortraitLayerEnum.Headwear] = 0;
		PortraitCustomizations [PortraitLayerEnum.Scars] = 1;
		PortraitCustomizations [PortraitLayerEnum.Tattoos] = 1;
	}
	public override void Init()
	{
		base.Init ();
		// HP is recomputed after base.Init, so this is the HP starting value left when Init
		// finishes.
		mSubStats[0].SetStartingValue(CalculateBaseHp());
	}
}
