using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays an enemy's turn: the enemy picks its most useful option (BaseEnemy.ChooseCombatAction),
/// walks to the option's cell and uses the chosen skill on the option's target. With no option
/// it walks toward the nearest party member and ends its turn.
/// </summary>
public class NaiveAiPlayer
{
    /// <summary>
    /// Debug: the player picks the enemy's skill from a popup; the enemy picks where to stand and
    /// whom to hit with it.
    /// </summary>
    public static bool DEBUG_PICK_ACTION_ON = false;

    /// <summary>
    /// Seconds waited after the turn start before the enemy acts.
    /// </summary>
    private const float THINK_TIME = 0.3f;

    public void Play(BaseEnemy enemy)
    {
        SystemsManager.Instance.StartChildCoroutine(_play(enemy));
    }

    private IEnumerator _play(BaseEnemy enemy)
    {
        CombatEngineTIO engine = CombatEngineTIO.Instance;
        float timeout = 3f;
        while (!enemy.CharacterTurnIsFullyInitialized && timeout > 0f)
        {
            timeout -= Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(THINK_TIME);
        if (engine.GetCurrentCharactersTurn() != enemy || !engine.IsCombatActive)
        {
            yield break;
        }

        Unit unit = enemy.StageObject.CharacterUnit;
        CellToConsider choice = null;
        // The skills the enemy's own choice would weigh this turn; with none it makes that choice.
        List<BaseSkill> options = DEBUG_PICK_ACTION_ON ? enemy.GetChoosableSkills() : new List<BaseSkill>();
        if (options.Count > 0)
        {
            BaseSkill picked = null;
            GenPop popup = PopupManager.Instance.SpawnGenPop(enemy.ClassName, "Pick the enemy's action");
            foreach (BaseSkill s in options)
            {
                BaseSkill option = s;
                popup.AddButton(option.Name, () => { picked = option; PopupManager.Instance.ShutdownCurrentPop(); });
            }
            popup.Show();
            while (picked == null && engine.IsCombatActive)
            {
                yield return null;
            }
            choice = picked != null ? enemy.ChooseCombatAction(picked) : null;
        }
        else
        {
            choice = enemy.ChooseCombatAction();
        }

        Cell standOn = choice != null && choice.Cell != null ? choice.Cell : GetCellTowardParty(enemy, unit);
        if (standOn != null && standOn != unit.Cell && unit.CanStillMove && !enemy.PreventMovingInCombat)
        {
            List<Cell> path = unit.FindPath(engine.CellGrid.Cells, standOn);
            if (path.Count > 0)
            {
                // Wait for the walk (and any attacks of opportunity on the way) to end. A unit
                // without movement speed is put there at once and raises no event.
                bool finished = unit.MovementSpeed <= 0;
                System.EventHandler onFinished = null;
                onFinished = (sender, e) => { finished = true; unit.UnitFinishedMoving -= onFinished; };
                unit.UnitFinishedMoving += onFinished;
                unit.Move(standOn, path);
                engine.MovedCharacter(enemy);
                while (!finished && engine.IsCombatActive)
                {
                    yield return null;
                }
                unit.UnitFinishedMoving -= onFinished;
            }
        }

        if (engine.GetCurrentCharactersTurn() != enemy || !engine.IsCombatActive)
        {
            yield break;
        }

        BaseSkill skill = choice != null && choice.AbilityToConsider != null && choice.AbilityToConsider.CombatDesire != null ? choice.AbilityToConsider.CombatDesire.Skill : null;
        if (skill == null || choice.TargettedCell == null || !enemy.IsAlive || !enemy.CanAttack || unit.EndTurnPrematurely)
        {
            engine.GoToNextTurn();
            yield break;
        }

        // The target may have moved away or died while the enemy walked, or a summon's free cell
        // been taken. (GetTargettableCells filters from the party's side and would drop every hero.)
        bool summon = skill.CurrentSkillTypeClassification == SkillTypeClassification.SUMMON_UNIT;
        if (choice.TargettedCell.GetDistance(unit.Cell) > skill.Range
            || (summon ? choice.TargettedCell.IsTaken : !skill.CanTargetEmptyCell && !choice.TargettedCell.IsTaken))
        {
            engine.GoToNextTurn();
            yield break;
        }

        engine.SetQueuedAbility(skill);
        engine.SetCombatState(CombatState.WAITING);
        enemy.DoAbility(skill.IdName, choice.TargettedCell, true);
    }

    /// <summary>
    /// With nothing to do, the enemy closes in: the reachable cell nearest to the nearest party
    /// member.
    /// </summary>
    private Cell GetCellTowardParty(BaseEnemy enemy, Unit unit)
    {
        int dist;
        Cell playerCell = unit.Cell.GetClosestPlayerCell(out dist);
        if (playerCell == null)
        {
            return null;
        }
        List<Cell> reachable = unit.GetAvailableDestinations(CombatEngineTIO.Instance.CellGrid.Cells, enemy.MovementPoints);
        Cell best = unit.Cell;
        int bestDist = dist;
        foreach (Cell c in reachable)
        {
            int d = c.GetDistance(playerCell);
            if (d < bestDist)
            {
                bestDist = d;
                best = c;
            }
        }
        return best;
    }
}
