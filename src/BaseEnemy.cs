using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every enemy class. Base stats come from the class's character config like any class;
/// the enemy adds its combat role (Type, PreferredCol), passives that tick at the start of each of
/// its turns, its data folders, and the AI that turns DoCombatAi's desires into one action.
/// </summary>
public class BaseEnemy : BaseClass
{
	public EnemyType Type { get; protected set; }
	public CombatPositionCol PreferredCol { get; protected set; }

	/// <summary>
	/// Ticked once at the start of each of this enemy's turns; a passive whose TurnCount reaches
	/// TurnLimit is handed to HandlePassiveCallback (a TurnLimit of 0 fires every turn).
	/// </summary>
	public List<CharacterPassiveDetails> Passives = new List<CharacterPassiveDetails>();

	/// <summary>
	/// Groups this enemy belongs to, matched by dynamic dialogue triggers (e.g. type=SKELETON).
	/// </summary>
	public List<EnemyGroupClassification> GroupClassifications = new List<EnemyGroupClassification>();

	/// <summary>
	/// Sub folder (e.g. "Beasts/") of the enemy's prefab and data folder, ending in '/' when set.
	/// </summary>
	public string DataSubCategory { get; protected set; }

	/// <summary>
	/// Set by ForceNextMovementToCell; used once, instead of the AI's own choice, on the next pick.
	/// </summary>
	private CellToConsider mForcedNextMovement;

	public BaseEnemy()
	{
		mIsGoodGuy = false;
		DataSubCategory = string.Empty;
		PreferredCol = CombatPositionCol.FRONT;
	}

	#region Data folders

	public override string ResourceObject
	{
		get
		{
			return SystemsManager.Instance.ENEMY_PREFAB_FOLDER + DataSubCategory + ClassName + "/" + ClassName + ".prefab";
		}
	}

	public override string PortraitObject
	{
		get
		{
			return SystemsManager.Instance.DATA_ENEMY_FOLDER + DataSubCategory + ClassName + "/" + ClassName;
		}
	}

	public override string TurnOrderPotrait
	{
		get
		{
			return SystemsManager.Instance.DATA_ENEMY_FOLDER + DataSubCategory + ClassName + "/" + ClassName;
		}
	}

	public override string PaletteLocation
	{
		get
		{
			return SystemsManager.Instance.DATA_ENEMY_FOLDER + DataSubCategory + ClassName + "/palette/base";
		}
	}

	public override string PaletteAltLocation
	{
		get
		{
			return SystemsManager.Instance.DATA_ENEMY_FOLDER + DataSubCategory + ClassName + "/palette/alt";
		}
	}

	#endregion

	#region Turn

	public override bool StartCombatTurn(bool endTurnEarly)
	{
		foreach (CharacterPassiveDetails passive in Passives)
		{
			passive.TurnCount++;
			if (passive.TurnCount >= passive.TurnLimit)
			{
				HandlePassiveCallback(passive);
			}
		}
		return base.StartCombatTurn(endTurnEarly);
	}

	/// <summary>
	/// HealingSpores heals this enemy and the enemies next to it by a twentieth of their max HP.
	/// Other passives are handled by the classes that carry them.
	/// </summary>
	public virtual void HandlePassiveCallback(CharacterPassiveDetails passive)
	{
		switch (passive.Passive)
		{
			case CharacterPassiveEnum.HealingSpores:
				if (StageObject == null || StageObject.Cell == null)
				{
					break;
				}
				foreach (BaseEnemy enemy in CombatEngineTIO.Instance.GetEnemies())
				{
					if (enemy.IsAlive && enemy.StageObject != null && enemy.StageObject.Cell != null
						&& enemy.StageObject.Cell.GetDistance(StageObject.Cell) <= 1)
					{
						enemy.HealSelf(Mathf.Max(1, enemy.GetSubStat(CharacterEnums.CharacterSubStats.HP).MaxStat / 20));
					}
				}
				break;
		}
	}

	/// <summary>
	/// Hate that lasts (not the temporary kind), e.g. to make a scripted target the most hated.
	/// </summary>
	public void AddHate(float hateToAdd, BaseClass attacker)
	{
		AddHate(hateToAdd, attacker, false);
	}

	#endregion

	#region AI

	/// <summary>
	/// What this enemy would like to do this turn, one desire per option. A desire without a skill
	/// gets one from GetSkillToUseByType. The base wants every skill of its own that is ready.
	/// </summary>
	public virtual List<AiCombatDesire> DoCombatAi()
	{
		List<AiCombatDesire> desires = new List<AiCombatDesire>();
		foreach (BaseSkill skill in mSkills)
		{
			AiCombatDesireType type = DesireTypeOf(skill.CurrentSkillTypeClassification);
			if (type != AiCombatDesireType.None && skill.RoundsTillUsable <= 0 && skill.GetIsUsable())
			{
				desires.Add(new AiCombatDesire(type, skill, 1f));
			}
		}
		return desires;
	}

	/// <summary>
	/// The ready skill of that classification that has waited longest (highest DesireToUseBonus),
	/// or null.
	/// </summary>
	public virtual BaseSkill GetSkillToUseByType(SkillTypeClassification skillType)
	{
		BaseSkill best = null;
		foreach (BaseSkill skill in mSkills)
		{
			if (skill.CurrentSkillTypeClassification == skillType && skill.RoundsTillUsable <= 0 && skill.GetIsUsable()
				&& (best == null || skill.DesireToUseBonus > best.DesireToUseBonus))
			{
				best = skill;
			}
		}
		return best;
	}

	/// <summary>
	/// How far from its target the enemy wants to stand to use the skill: at the skill's reach.
	/// </summary>
	public virtual int GetPreferredDistance(BaseSkill skill)
	{
		return Mathf.Max(1, skill.Range);
	}

	/// <summary>
	/// Lets a class add conditions to a desire for a skill (e.g. RequireHorizTarget).
	/// </summary>
	public virtual AiCombatDesire GetAiQuerks(AiCombatDesire ai, BaseSkill skill)
	{
		return ai;
	}

	/// <summary>
	/// Lets a class swap the skill picked for a desire once its potential targets are known.
	/// </summary>
	public virtual BaseSkill FinalizeAbilitySelection(BaseSkill skillToUse, AiCombatDesire aiActionChosen, List<BaseClass> potentialTargets)
	{
		return skillToUse;
	}

	/// <summary>
	/// The next ChooseCombatAction returns this cell, skill and target instead of its own pick.
	/// </summary>
	public void ForceNextMovementToCell(CellToConsider cell)
	{
		mForcedNextMovement = cell;
	}

	/// <summary>
	/// Picks this turn's action: where to stand (Cell), what to hit (TargettedCell, null when no
	/// target can be reached this turn) and the desire with the skill to use. The most useful
	/// option wins: the desire's weight, plus how long the skill has waited, plus how much its
	/// target is hated; an option that cannot reach its target this turn only moves toward it.
	/// When DoCombatAi offers nothing that can be done (e.g. during a channel), the enemy's
	/// SPELL_DEBUFF request (GetSkillToUseByType) is weighed instead. Returns null when there is
	/// nothing to do.
	/// </summary>
	public CellToConsider ChooseCombatAction()
	{
		if (mForcedNextMovement != null)
		{
			CellToConsider forced = mForcedNextMovement;
			mForcedNextMovement = null;
			return forced;
		}

		CellToConsider best = MostUseful(DoCombatAi());
		if (best == null)
		{
			BaseSkill fallback = GetSkillToUseByType(SkillTypeClassification.SPELL_DEBUFF);
			if (fallback != null)
			{
				best = ChooseCombatAction(fallback);
			}
		}
		return best;
	}

	/// <summary>
	/// The most useful option that uses skill (where to stand and what to hit), or null.
	/// </summary>
	public CellToConsider ChooseCombatAction(BaseSkill skill)
	{
		List<AiCombatDesire> request = new List<AiCombatDesire>();
		request.Add(new AiCombatDesire(DesireTypeOf(skill.CurrentSkillTypeClassification), skill, 1f));
		return MostUseful(request);
	}

	/// <summary>
	/// The skills this turn's own choice weighs (DoCombatAi's desires), each once.
	/// </summary>
	public List<BaseSkill> GetChoosableSkills()
	{
		List<BaseSkill> skills = new List<BaseSkill>();
		foreach (AiCombatDesire wanted in DoCombatAi())
		{
			BaseSkill skill = SkillOf(wanted);
			if (skill != null && !skills.Contains(skill))
			{
				skills.Add(skill);
			}
		}
		return skills;
	}

	/// <summary>
	/// The desire's own skill, or the ready skill of its type.
	/// </summary>
	private BaseSkill SkillOf(AiCombatDesire wanted)
	{
		return wanted.Skill != null ? wanted.Skill : GetSkillToUseByType(ClassificationOf(wanted.Type));
	}

	private CellToConsider MostUseful(List<AiCombatDesire> desires)
	{
		CellToConsider best = null;
		foreach (AiCombatDesire wanted in desires)
		{
			BaseSkill skill = SkillOf(wanted);
			if (skill == null)
			{
				continue;
			}
			AiCombatDesire desire = GetAiQuerks(wanted, skill);
			List<BaseClass> targets = PotentialTargets(desire.Type);
			skill = FinalizeAbilitySelection(skill, desire, targets);
			if (skill == null || skill.RoundsTillUsable > 0)
			{
				continue;
			}

			int preferred = GetPreferredDistance(skill);
			for (int i = 0; i < targets.Count; i++)
			{
				BaseClass target = targets[i];
				if (target.StageObject == null || target.StageObject.Cell == null)
				{
					continue;
				}
				Cell targetCell = target.StageObject.Cell;
				bool inReach = true;
				Cell standCell = StageObject.Cell;
				if (desire.Type == AiCombatDesireType.SummonUnit)
				{
					// Summons go onto a free cell next to the summoner.
					List<Cell> free = StageObject.Cell.GetValidCellNeighboursNotOccupied();
					if (free.Count == 0)
					{
						continue;
					}
					targetCell = free[0];
				}
				else if (target != this)
				{
					standCell = PickStandCell(targetCell, skill, preferred, desire.RequireHorizTarget, out inReach);
					if (standCell == null)
					{
						continue;
					}
				}

				// Earlier targets are the more hated ones (attack targets come sorted by hate).
				float usefulness = desire.Weight + skill.DesireToUseBonus + (targets.Count - i) * 0.1f;
				if (!inReach)
				{
					usefulness -= 100f;
				}
				if (best == null || usefulness > best.Usefullness)
				{
					best = new CellToConsider();
					best.Cell = standCell;
					best.TargettedCell = inReach ? targetCell : null;
					best.Usefullness = usefulness;
					best.AbilityToConsider = new AbilityToConsider();
					best.AbilityToConsider.CombatDesire = new AiCombatDesire(desire.Type, skill, desire.Weight);
				}
			}
		}
		return best;
	}

	/// <summary>
	/// Of the free cells within this enemy's movement (its own cell included), the one nearest to
	/// the preferred distance from the target while in the skill's reach, fewest steps first; when
	/// none is in reach, the one closest to the target. With sameRow only cells on the target's row
	/// count, and null is returned when there is none.
	/// </summary>
	private Cell PickStandCell(Cell targetCell, BaseSkill skill, int preferred, bool sameRow, out bool inReach)
	{
		Cell myCell = StageObject.Cell;
		List<Cell> candidates = CombatEngineTIO.Instance.CellGrid.GetCellsInRange(myCell, MovementPoints);
		if (!candidates.Contains(myCell))
		{
			candidates.Add(myCell);
		}

		Cell best = null;
		int bestScore = int.MaxValue;
		inReach = false;
		foreach (Cell cell in candidates)
		{
			if (cell != myCell && (cell.IsTaken || !cell.ValidHexInCombat))
			{
				continue;
			}
			if (sameRow && Mathf.Abs(cell.transform.position.y - targetCell.transform.position.y) > 0.01f)
			{
				continue;
			}
			int distance = cell.GetDistance(targetCell);
			bool reaches = distance <= skill.Range && distance >= skill.MinRange;
			// Reaching positions always beat the others; then closeness to the preferred distance
			// (or to the target), then fewer steps.
			int score = (reaches ? 0 : 10000 + distance * 100) + Mathf.Abs(distance - preferred) * 10 + myCell.GetDistance(cell);
			if (score < bestScore)
			{
				bestScore = score;
				best = cell;
				inReach = reaches;
			}
		}
		return best;
	}

	private List<BaseClass> PotentialTargets(AiCombatDesireType type)
	{
		List<BaseClass> targets = new List<BaseClass>();
		switch (type)
		{
			case AiCombatDesireType.BuffSelf:
			case AiCombatDesireType.SummonUnit:
				targets.Add(this);
				break;
			case AiCombatDesireType.HealUnit:
			case AiCombatDesireType.BuffUnit:
				foreach (BaseEnemy enemy in CombatEngineTIO.Instance.GetEnemies())
				{
					if (enemy.IsAlive)
					{
						targets.Add(enemy);
					}
				}
				break;
			default:
				targets.AddRange(PartyManager.Instance.GetCurrentAlivePartySortedByMostHated(this));
				break;
		}
		return targets;
	}

	private static AiCombatDesireType DesireTypeOf(SkillTypeClassification classification)
	{
		switch (classification)
		{
			case SkillTypeClassification.MELEE_DMG: return AiCombatDesireType.MeleeAttack;
			case SkillTypeClassification.RANGE_DMG: return AiCombatDesireType.RangeAttack;
			case SkillTypeClassification.SPELL_DMG: return AiCombatDesireType.SpellAttack;
			case SkillTypeClassification.SPELL_BUFF: return AiCombatDesireType.BuffUnit;
			case SkillTypeClassification.BUFF_SELF: return AiCombatDesireType.BuffSelf;
			case SkillTypeClassification.SPELL_DEBUFF: return AiCombatDesireType.DebuffUnit;
			case SkillTypeClassification.SUMMON_UNIT: return AiCombatDesireType.SummonUnit;
			default: return AiCombatDesireType.None;
		}
	}

	private static SkillTypeClassification ClassificationOf(AiCombatDesireType type)
	{
		switch (type)
		{
			case AiCombatDesireType.MeleeAttack: return SkillTypeClassification.MELEE_DMG;
			case AiCombatDesireType.RangeAttack: return SkillTypeClassification.RANGE_DMG;
			case AiCombatDesireType.SpellAttack: return SkillTypeClassification.SPELL_DMG;
			case AiCombatDesireType.HealUnit:
			case AiCombatDesireType.BuffUnit: return SkillTypeClassification.SPELL_BUFF;
			case AiCombatDesireType.BuffSelf: return SkillTypeClassification.BUFF_SELF;
			case AiCombatDesireType.DebuffUnit: return SkillTypeClassification.SPELL_DEBUFF;
			case AiCombatDesireType.SummonUnit: return SkillTypeClassification.SUMMON_UNIT;
			default: return SkillTypeClassification.NONE;
		}
	}

	#endregion
}
