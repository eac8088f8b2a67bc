/*
 * Defines a frost wolf enemy that leaves slowing frozen ground where it steps, claws harder at
 * frozen targets, and from time to time summons wolves, crystalizes or calls frost. Init rolls
 * three cooldowns and subscribes OnMoveToCell to the combat-cell enter event. ShutdownStageObjects
 * removes that subscription, so the two must stay paired. DoCombatAi ticks the cooldowns on its
 * calls and builds the desire list, and within one call the summon and Crystalize branches exclude
 * each other. AddSlowEffectToCell and IceClawCallback are static and take everything they use as
 * arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DireHoarwulf : BaseEnemy
{
	public DireHoarwulf()
	{
		this.mIsGoodGuy = false;
		this.Type = EnemyType.MELEE;
		this.CanBleed = true;
		this.RemoveFromTurnOrderOnDeath = false;
		this.MainDamageType = ResistType.SLASHING;
		this.mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.STR] = new List<float>
		{
			1f,
			1f,
			0f,
			1f,
			1f,
			0f,
			1f,
			1f,
			0f,
			1f,
			1f,
			0f,
			1f
		};
		this.mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.DEX] = new List<float>
		{
			0f,
			1f,
			0f,
			0f,
			1f,
			0f,
			0f,
			1f,
			0f,
			0f,
			1f,
			0f,
			1f
		};
		this.mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.INT] = new List<float>
		{
			1f,
			0f,
			0f,
			1f,
			1f,
			0f,
			1f,
			1f,
			0f,
			0f,
			1f,
			0f,
			0f
		};
		this.mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CHA] = new List<float>
		{
			0f,
			0f,
			1f,
			1f,
			0f,
			0f,
			0f,
			1f,
			0f,
			1f,
			1f,
			0f,
			1f
		};
		this.mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.CON] = new List<float>
		{
			1f,
			0f,
			1f,
			0f,
			1f,
			0f,
			1f,
			0f,
			1f,
			0f,
			1f,
			0f,
			1f
		};
		this.mLevelUpTemplate.CoreStatLevelValues[CharacterEnums.CharacterStats.WIS] = new List<float>
		{
			1f,
			0f,
			0f,
			1f,
			1f,
			1f,
			0f,
			1f,
			0f,
			0f,
			1f,
			1f,
			0f
		};
		this.DataSubCategory = "Beasts/";
		WeaponAttack weaponAttack = new WeaponAttack("IceClaw", this);
		// The claw doubles as the attack of opportunity, and IceClawCallback adjusts its damage on
		// hit.
		this.AttackOfOpportunitySkill = weaponAttack;
		weaponAttack.InitWeaponAttack(DamageType.SLASHING, CharacterEnums.CharacterStats.STR, "Ice Claw", string.Empty, WeaponDamageAmount.LOW, 0f, FModEvents.Count, string.Empty, 1, "Attack0", null, new WeaponAttack.OnHitCallback(DireHoarwulf.IceClawCallback));
		this.mSkills.Add(weaponAttack);
		this.mSkills.Add(new AbilityHoarwulfFrostBreath(this));
		SimpleSkillWithCallback simpleSkillWithCallback = new SimpleSkillWithCallback("Crystalize", this);
		simpleSkillWithCallback.InitWeaponAttack(DamageType.NONE, CharacterEnums.CharacterStats.DEX, "Crystalize", string.Empty, 0f, FModEvents.ArrowReleased, string.Empty, 1, "Attack2", new SimpleSkillWithCallback.OnHitCallback(DireHoarwulf.CrystalizeCallback), SkillTypeClassification.BUFF_SELF);
		simpleSkillWithCallback.CanWeCrit = false;
		this.mSkills.Add(simpleSkillWithCallback);
		// DoCombatAi rewrites the summon's EnemyId before each use, so YoungHoarwulf here is only
		// the starting value.
		AbilitySimpleSummon abilitySimpleSummon = new AbilitySimpleSummon(EnemyIds.YoungHoarwulf, this);
		abilitySimpleSummon.InitWeaponAttack(CharacterEnums.CharacterStats.DEX, "Pack Hunt", string.Empty, 0f, FModEvents.GenericSwing, string.Empty, 1, "Attack3", null);
		abilitySimpleSummon.CanWeCrit = false;
		this.mSkills.Add(abilitySimpleSummon);
		this.mSkills.Add(new AbilityFrostcall(this));
		this.ClassName = "DireHoarwulf";
		this.ClassDescription = "<elementdark></elementdark>Human";
		this.PreferredCol = CombatPositionCol.FRONT;
		this.BlockDodgeSoundEffect = FModEvents.DodgeSound;
		this.DeathCry = FModEvents.OutlawDeath;
	}

	public override FModEvents BasicWeaponSfx
	{
		get
		{
			return FModEvents.GenericSwing;
		}
	}

	private void OnMoveToCell(Cell cell, BaseClass obj)
	{
		// The event fires for any unit entering a cell, but only this wolf's own moves leave
		// frozen ground.
		if (obj == this)
		{
			DireHoarwulf.AddSlowEffectToCell(cell, obj);
		}
	}

	public static void AddSlowEffectToCell(Cell cell, BaseClass obj)
	{
		// Skips a null cell or one already listed in IceTerrainCell.IceCells, so ground is not
		// frozen twice. It also skips cells held by a unit that is not a good guy.
		if (cell != null && IceTerrainCell.IceCells.Find((IceTerrainCell c) => c.OurCell == cell) == null)
		{
			Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
			if (unit == null || unit.CharacterClass.IsGoodGuy)
			{
				// The prefab is spawned 15 units below the cell's position and parented to the
				// cell.
				GameObject frozenTerrain = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/Combat/GeneralEffects/FrozenTerrain.prefab"), cell.transform.position - new Vector3(0f, 15f, 0f), Quaternion.identity, cell.transform);
				AvoidCell avoidCell = frozenTerrain.GetComponent<AvoidCell>();
				// Units entering the patch get a 3-turn SLOW. The patch dispels after 3 turns,
				// spares enemies, and is destroyed along with the owner's stage object.
				avoidCell.AddDebuffOnEnter(ResistType.SLOW, 3);
				avoidCell.AutoDispellInNumTurns = 3;
				avoidCell.CellEffectsEnemies = false;
				obj.DestroyWhenStageObjDestroyed.Add(frozenTerrain);
			}
		}
	}

	public static float IceClawCallback(BaseClass target, bool didWeCrit, float damageTotal)
	{
		// Doubles the damage against FREEZE-debuffed targets, so 40 becomes 80; otherwise the
		// total passes through unchanged.
		if (target.HasDebuff(ResistType.FREEZE))
		{
			damageTotal *= 2f;
		}
		return damageTotal;
	}

	public static void CrystalizeCallback(BaseSkill skill, BaseClass caster, BaseClass target)
	{
	}

	public override void Init()
	{
		base.Init();
		// Unity's int Range excludes the max value. Crystalize therefore starts at 1 to 3, Summon
		// at 4 or 5, and FrostCall at exactly 3, which replaces the field's initial 2.
		this.CrystalizeCooldown = UnityEngine.Random.Range(1, 4);
		this.SummonCooldown = UnityEngine.Random.Range(4, 6);
		this.FrostCallCooldown = UnityEngine.Random.Range(3, 4);
		this.CharacterInfo.FirstName = "Dire Hoarwulf";
		// Sets sub-stat index 0 from CalculateBaseHp.
		this.mSubStats[0].SetStartingValue(this.CalculateBaseHp());
		// Must be undone in ShutdownStageObjects, or the event keeps a reference to this wolf.
		EventManager.Instance.OnEnterCombatCellEvent += this.OnMoveToCell;
	}

	public override void ShutdownStageObjects()
	{
		base.ShutdownStageObjects();
		EventManager.Instance.OnEnterCombatCellEvent -= this.OnMoveToCell;
	}

	public override List<AiCombatDesire> DoCombatAi()
	{
		List<AiCombatDesire> list = new List<AiCombatDesire>();
		// Post-decrement: the old value is compared, then lowered, so from 3 the test passes on
		// the fourth call. While IceCells is empty nothing resets the value, so the test keeps
		// passing; otherwise each cell visited rerolls it to 0 or 1.
		if (this.FrostCallCooldown-- <= 0)
		{
			foreach (IceTerrainCell iceTerrainCell in IceTerrainCell.IceCells)
			{
				Unit unitOfCell = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(iceTerrainCell.OurCell);
				this.FrostCallCooldown = UnityEngine.Random.Range(0, 2);
				if (unitOfCell != null && unitOfCell.CharacterClass.IsGoodGuy)
				{
					// One Frostcall desire is added per ice cell that holds a good-guy unit, so
					// several can appear.
					list.Add(new AiCombatDesire(AiCombatDesireType.BuffUnit, this.SkillsByName.GetValue("Frostcall", null), 1f));
				}
			}
		}
		// Short-circuit order matters here. SummonCooldown only ticks while summons remain, and it
		// ticks even when an enemy count of 6 or more blocks the summon.
		if (this.SummonsRemaining > 0 && this.SummonCooldown-- <= 0 && CombatEngineTIO.Instance.GetEnemies().Count < 6)
		{
			AbilitySimpleSummon abilitySimpleSummon = this.mSkills.Find((BaseSkill f) => f.GetType() == typeof(AbilitySimpleSummon)) as AbilitySimpleSummon;
			// Equal odds of a young or adult wolf. Set on the shared skill before the desire is
			// returned.
			abilitySimpleSummon.EnemyId = ((UnityEngine.Random.Range(0, 100) < 50) ? EnemyIds.YoungHoarwulf : EnemyIds.AdultHoarwulf);
			// Starts at 2, so each wolf summons at most twice.
			this.SummonsRemaining--;
			this.SummonCooldown = UnityEngine.Random.Range(4, 6);
			list.Add(new AiCombatDesire(AiCombatDesireType.SummonUnit, this.SkillsByName.GetValue("Summon", null), 1f));
		}
		else if (this.CrystalizeCooldown-- <= 0)
		{
			// Crystalize only ticks on calls where the summon branch is not taken, and it rerolls
			// to 5 or 6.
			this.CrystalizeCooldown = UnityEngine.Random.Range(5, 7);
			list.Add(new AiCombatDesire(AiCombatDesireType.BuffSelf, this.SkillsByName.GetValue("Crystalize", null), 1f));
		}
		list.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, this.SkillsByName.GetValue("Frostcall", null), 1f));
		// The claw is always added, so the list is never empty.
		list.Add(new AiCombatDesire(AiCombatDesireType.MeleeAttack, this.SkillsByName.GetValue("IceClaw", null), 1f));
		return list;
	}

	private int SummonsRemaining = 2;

	private int CrystalizeCooldown;

	private int SummonCooldown;

	private int FrostCallCooldown = 2;
}
