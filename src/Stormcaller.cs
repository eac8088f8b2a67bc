/*
 * Defines a character class whose main damage type is lightning. The constructor sets the
 * archetype, the sprite sheet path and idle size, and then builds the skill list: one basic weapon
 * attack followed by six abilities. It also adds four preferred combat positions in order. The
 * basic attack carries OnElectricute as a callback, which plays the target's hurt sound after a
 * short delay. Init sets the HP starting value after base.Init, and SetDefaultPortrait picks
 * portrait face type 3 with partly random layers.
 */
using System.Collections.Generic;
using UnityEngine;
using TIO;

public class Stormcaller : BaseClass {

    public override Color ClassTextColor { get { return Color.cyan; } }
    public override string DialoguePortrait { get { return "stormcaller"; } }

    public Stormcaller():base() {
        Archetype = ClassArchetype.OFFENSE;
		MainDamageType = ResistType.LIGHTNING;

        mCharacterIdleResourceName = "Art/Actors/CharacterClasses/Stormcaller/stormcallerSpriteSheet";
        mCharacterIdlePosOffset = new Vector2(0f, 0f);
        mCharacterIdleSize = new Vector2(62f, 142f);

		WeaponAttack attackButton = new WeaponAttack(this);
        attackButton.InitWeaponAttack(DamageType.LIGHTNING, CharacterEnums.CharacterStats.INT, "Electrocute", "Deal [dmg] Lightning damage.", WeaponDamageAmount.MID, 0f, FModEvents.StormcallerStaticCharge, "Prefabs/Combat/CharacterAbilities/Stormcaller/BasicAttack/basicAttack.prefab", 3, string.Empty, OnElectricute, null);
        // This is set on the same attack whose OnElectricute callback plays the target's
        // take-damage sound.
        attackButton.HandleTargetTakingDamageSoundOverride = true;
        mSkills.Add(attackButton);
        mSkills.Add(new AbilityCyclone(this));
        mSkills.Add(new AbilityRainfall(this));
        mSkills.Add(new AbilityLightningRod(this));
        mSkills.Add(new AbilityArcLightning(this));
        mSkills.Add(new AbilityTempest(this));
        mSkills.Add(new AbilityConduit(this));

        // The positions are added in order, starting with back-middle and then the top, bottom and
        // middle rows of the middle column.
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.BACK, CombatPositionRow.MIDDLE));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.MIDDLE, CombatPositionRow.TOP));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.MIDDLE, CombatPositionRow.BOTTOM));
        mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.MIDDLE, CombatPositionRow.MIDDLE));

        ClassName = "Stormcaller";
        BlockDodgeSoundEffect = FModEvents.DodgeSound;

    }

	/// <summary>
	/// Returns 0 and starts the delayed hurt sound through
	/// SystemsManager.Instance.StartChildCoroutine.
	/// </summary>
	private float OnElectricute(BaseClass target, bool didWeCrit, float damageDealt)
	{
        SystemsManager.Instance.StartChildCoroutine(_delayHurtSound(target));
		return 0f;
	}

    private System.Collections.IEnumerator _delayHurtSound(BaseClass bc)
    {
        // Waits 0.075 seconds before playing the target's hurt sound.
        yield return new WaitForSeconds(.075f);
        bc.PlayTakeDamageSound();
    }

	protected override List<ResistType> _GetClassResists()
	{
		// An empty list, so this class adds no resists.
		List<ResistType> types = new List<ResistType>();
        return types;
	}

	public override void Init()
	{
		base.Init();

		// The HP starting value comes from CalculateBaseHp and is set only after base.Init has
		// run.
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}

	protected override void SetDefaultPortrait()
	{
        PortraitFaceTypeIndex = 3;
        // Face type index 3 selects the portrait data, whose per-layer image counts set the upper
        // bounds of the random picks below.
        PortraitDataObject pObject = DynamicDataManager.Instance.PortraitCustomizationImages[PortraitFaceTypeIndex];

	    // Aging and Scars are fixed at 0 and FacialHair and Headwear at 1; every other layer is
	    // random.
	    PortraitCustomizations[PortraitLayerEnum.Aging] = 0;
        // The integer Random.Range excludes its maximum, so a layer with Count 4 gets an index
        // from 0 to 3.
        PortraitCustomizations[PortraitLayerEnum.Apparel] = UnityEngine.Random.Range(0, pObject.Images[PortraitLayerEnum.Apparel].Count);
	    PortraitCustomizations[PortraitLayerEnum.Base] = UnityEngine.Random.Range(0, pObject.Images[PortraitLayerEnum.Base].Count);
	    PortraitCustomizations[PortraitLayerEnum.Eyebrows] = UnityEngine.Random.Range(0, pObject.Images[PortraitLayerEnum.Eyebrows].Count);
        PortraitCustomizations[PortraitLayerEnum.Eyes] = UnityEngine.Random.Range(0, pObject.Images[PortraitLayerEnum.Eyes].Count);
	    PortraitCustomizations[PortraitLayerEnum.FacialHair] = 1;
	    PortraitCustomizations[PortraitLayerEnum.Hair] = UnityEngine.Random.Range(0, pObject.Images[PortraitLayerEnum.Hair].Count);
	    PortraitCustomizations[PortraitLayerEnum.Headwear] = 1;
	    PortraitCustomizations[PortraitLayerEnum.Scars] = 0;
	    PortraitCustomizations[PortraitLayerEnum.Tattoos] = UnityEngine.Random.Range(0, pObject.Images[PortraitLayerEnum.Tattoos].Count);
	}

}
