using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The spear-maiden: a tank who pierces lines of enemies, shields and taunts, and carries allies
/// to safety.
/// </summary>
public class Valkyrie : BaseClass
{
	public override SexEnum PreferredSex
	{
		get { return SexEnum.FEMALE; }
	}
	public override Color ClassTextColor
	{
		get { return Color.white; }
	}
	public override string DialoguePortrait
	{
		get { return "valkyrie"; }
	}
	public Valkyrie() : base()
	{
		// Like the Guardian, she blocks rather than dodges.
		EvasionType = global::EvasionType.BLOCK;
		Archetype = ClassArchetype.TANK;
		MainDamageType = ResistType.PIERCING;
		mCharacterIdleResourceName = "Art/Actors/CharacterClasses/Valkyrie/valkyrieSpriteSheet";
		mCharacterIdlePosOffset = new UnityEngine.Vector2(0, 0);
		mCharacterIdleSize = new UnityEngine.Vector2(90, 130);
		WeaponAttack attack = new WeaponAttack(this);
		attack.InitWeaponAttack(DamageType.PIERCING, CharacterEnums.CharacterStats.STR, "Spear Thrust", "Deal [dmg] Piercing damage.", WeaponDamageAmount.MID, 0);
		attack.OnHitLandedSound = FModEvents.ValkyrieAttackHit;
		mSkills.Add(attack);
		mSkills.Add(new AbilitySkewer(this));
		mSkills.Add(new AbilitySweepingSpear(this));
		mSkills.Add(new AbilityAegis(this));
		mSkills.Add(new AbilityTakeFlight(this));
		mSkills.Add(new AbilityGuardianAngel(this));
		mSkills.Add(new AbilityChampionsOrder(this));

		// She holds the front line, centre first.
		mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.MIDDLE));
		mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.TOP));
		mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.FRONT, CombatPositionRow.BOTTOM));
		mDesiredCombatPositions.Add(new DesiredCombatPos(CombatPositionCol.MIDDLE, CombatPositionRow.MIDDLE));

		ClassName = "Valkyrie";
	}

	protected override List<ResistType> _GetClassResists()
	{
		List<ResistType> classResists = new List<ResistType>();
		return classResists;
	}

	public override void Init()
	{
		// HP is recomputed after base.Init, so it reflects the core stats from the config.
		base.Init();
		mSubStats[(int)CharacterEnums.CharacterSubStats.HP].SetStartingValue(CalculateBaseHp());
	}
}
