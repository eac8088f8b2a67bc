/*
 * Defines a holy-damage tank class that blocks as its evasion type and uses a female voice pack.
 * It has its own idle sprite sheet, offset and size. Its skills are a WIS-based "Sword of Light"
 * weapon attack with its own hit sound, followed by six abilities. It also has four preferred
 * combat positions. It overrides the preferred sex, text colour and dialogue portrait key. The
 * default portrait uses face type 0: every layer except hair is randomized within that face type's
 * image counts, while hair is fixed. Init recomputes HP after the base Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class Guardian : BaseClass
{
	public override SexEnum PreferredSex
	{
		get { return SexEnum.FEMALE; }
	}
	public override Color ClassTextColor
	{
		get { return Color.yellow; }
	}
	public override string DialoguePortrait
	{
		get { return "guardian"; }
	}
	public Guardian() : base()
	{
		// Evasion is set to block, and the voice pack is fetched from the FModSounds singleton, so
		// that singleton must exist before a Guardian is constructed.
		EvasionType = global::EvasionType.BLOCK;
		Archetype = ClassArchetype.TANK;
		VoicePack = FModSounds.Instance.GetVoicePack (VoicePackName.FEMALE0);
		MainDamageType = ResistType.HOLY;
		mCharacterIdleResourceName = "Art/Actors/CharacterClasses/Paladin/paladinSpriteSheet";
		mCharacterIdlePosOffset = new UnityEngine.Vector2 (0, 0);
		mCharacterIdleSize = new UnityEngine.Vector2 (76, 120);
		WeaponAttack attack = new WeaponAttack (this);
		// The attack is holy-typed and is passed WIS as its stat, and the "[dmg]" token in its
		// description is left in place for later substitution.
		attack.InitWeaponAttack (DamageType.HOLY, CharacterEnums.CharacterStats.WIS, "Sword of Light", "Deal [dmg] Holy damage.", WeaponDamageAmount.MID, 0);
		attack.OnHitLandedSound = FModEvents.GuardianAttackHit;
		mSkills.Add (attack);
		mSkills.Add (new AbilityBlindingStrike (this));
		mSkills.Add (new AbilityCleansingLight (this));
		mSkills.Add (new AbilityDawn (this));
		mSkills.Add (new AbilitySafeguard(this));
		mSkills.Add(new AbilityRushOfLight(this));
		mSkills.Add (new AbilityJudgement (this));


		// Front-middle is added first, then middle-middle, and the two other front rows are added
		// last.
		mDesiredCombatPositions.Add (new DesiredCombatPos (CombatPositionCol.FRONT, CombatPositionRow.MIDDLE));
		mDesiredCombatPositions.Add (new DesiredCombatPos (CombatPositionCol.MIDDLE, CombatPositionRow.MIDDLE));
		mDesiredCombatPositions.Add (new DesiredCombatPos (CombatPositionCol.FRONT, CombatPositionRow.TOP));
		mDesiredCombatPositions.Add (new DesiredCombatPos (CombatPositionCol.FRONT, CombatPositionRow.BOTTOM));

		ClassName = "Guardian";
	}

	protected override List<ResistType> _GetClassResists()
	{
		List<ResistType> classResists = new List<ResistType>();
		return classResists;
	}
	protected override void SetDefaultPortrait()
	{
		int faceType = 0;
		PortraitFaceTypeIndex = faceType;
		PortraitDataObject portraitDataObject = DynamicDataManager.Instance.PortraitCustomizationImages[faceType];
		// Random.Range with int arguments never returns the upper bound, so a layer with 3 images
		// gets index 0, 1 or 2; a layer with 0 images gets 0.
		PortraitCustomizations [PortraitLayerEnum.Aging] = UnityEngine.Random.Range (0, portraitDataObject.Images[PortraitLayerEnum.Aging].Count);
		PortraitCustomizations [PortraitLayerEnum.Apparel] = UnityEngine.Random.Range (0, portraitDataObject.Images[PortraitLayerEnum.Apparel].Count);
		PortraitCustomizations [PortraitLayerEnum.Base] = UnityEngine.Random.Range (0, portraitDataObject.Images[PortraitLayerEnum.Base].Count);
		PortraitCustomizations [PortraitLayerEnum.Eyebrows] = UnityEngine.Random.Range (0, portraitDataObject.Images[PortraitLayerEnum.Eyebrows].Count);
		PortraitCustomizations [PortraitLayerEnum.Eyes] = UnityEngine.Random.Range (0, portraitDataObject.Images[PortraitLayerEnum.Eyes].Count);
		PortraitCustomizations [PortraitLayerEnum.FacialHair] = UnityEngine.Random.Range(0, portraitDataObject.Images[PortraitLayerEnum.FacialHair].Count);
		// Hair is the only layer given a constant here instead of a random index.
		PortraitCustomizations [PortraitLayerEnum.Hair] = 1;
		PortraitCustomizations [PortraitLayerEnum.Headwear] = UnityEngine.Random.Range (0, portraitDataObject.Images[PortraitLayerEnum.Headwear].Count);
		PortraitCustomizations [PortraitLayerEnum.Scars] = UnityEngine.Random.Range (0, portraitDataObject.Images[PortraitLayerEnum.Scars].Count);
		PortraitCustomizations [PortraitLayerEnum.Tattoos] = UnityEngine.Random.Range (0, portraitDataObject.Images[PortraitLayerEnum.Tattoos].Count);
	}
	public override void Init()
	{
		base.Init ();
		// HP is seeded again after base.Init, so this value stays in place when Init returns.
		mSubStats[0].SetStartingValue(CalculateBaseHp());
	}
}
