/*
 * Runs a boss fight's opening: it spawns the boss characters under this object, hands them to the
 * scripted dialogue scene, and meanwhile prepares the combat cell grid so a subclass can put each
 * character on a cell. When the scene's panel closes, it builds a battle from the characters. Once
 * the game reaches Combat, it moves each battle enemy onto its character's position and cell, then
 * hides the characters. NPCs and NpcCells are parallel lists read by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossEncounter : MonoBehaviour
{
    /// <summary>
    /// Spawned in this order, which also becomes the battle's enemy order.
    /// </summary>
    public GameObject[] Characters;
    protected List<GameObject> NPCs = new List<GameObject>();
    protected List<Cell> NpcCells = new List<Cell>();
    /// <summary>
    /// Shown only when the quest names no boss event of its own.
    /// </summary>
    public string ScriptedEventToRun = string.Empty;
    
    public void StartEncounter(CachedQuest quest)
    {
        TioDungeons.Instance.READY_TO_TRANSITION_IN = false;
        for (int i = 0; i < Characters.Length; ++i)
        {
            GameObject go = Instantiate(Characters[i], new Vector3(0f, 0f, 0f), Quaternion.identity);
            // worldPositionStays false keeps the zero local position, so each character sits at
            // this object's origin until SetNpcPositions moves it.
            go.transform.SetParent(transform, false);
            NPCs.Add(go);
        }

        ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.AddRange(NPCs);

        // The quest's boss event wins; with both empty, no scene is shown here.
        if (quest.Quest.BossEvent != string.Empty)
        {
            ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(quest.Quest.BossEvent);
        }
        else if (ScriptedEventToRun != string.Empty)
        {
            ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(ScriptedEventToRun);
        }

        EventManager.Instance.OnScriptedSceneUiPanelClose += DialogueClosed;
        StartCoroutine(FindValidPositionsOnTile());
        
    }

    protected void DialogueClosed()
    {
        if (StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
        {

            // Unsubscribed first so a later panel close cannot start a second battle.
            EventManager.Instance.OnScriptedSceneUiPanelClose -= DialogueClosed;
            BattleEncounter be = new BattleEncounter();
            for (int z = 0; z < NPCs.Count; ++z)
            {
                EnemyIds enemyId = NPCs[z].GetComponent<BaseEnemyStageObject>().EnemyId;
                be.enemyIds.Add(enemyId);
                BaseClass enemyClass = Utility.AddEnemyToObject(null, enemyId);
                enemyClass.SetStageObject(NPCs[z].GetComponent<BaseUnitStageObject>());
            }

            TioDungeons.Instance.CurrentTile.mTileObject.battleEncounter = be;
            GameObject combatEncounter = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/CombatEncounter.prefab"), new Vector3(0f, 0f, 0f), Quaternion.identity);
            combatEncounter.transform.parent = GameObject.Find("CombatEncounters").transform;
            CombatEncounter cE = combatEncounter.GetComponent<CombatEncounter>();
            cE.CustomEnemyPositions = true;
            cE.SetBattle(ref TioDungeons.Instance.CurrentTile.mTileObject.battleEncounter);
            cE.ManuallyTriggerCombat(true);
            // Player start: three cell widths in from the grid's left edge and 45 units below its
            // vertical middle.
            CustomUnitGenerator.PlayerPosOverride = new Vector3(CellGrid.FarLeftX + CellGrid.WIDTH_OF_CELL * 3f, CellGrid.BottomY + ((CellGrid.TopY - CellGrid.BottomY) * 0.5f) - 45, 0f);
            StartCoroutine(DelayUntilCombatStart(cE));
        }
    }

    protected IEnumerator DelayUntilCombatStart(CombatEncounter encounter)
    {
        // Waits one frame at a time until combat has started, since the placement below works on
        // the encounter's enemies by index.
        while (StateManager.Instance.CurrentGameState != GameState.Combat)
        {
            yield return null;
        }

        for (int i = 0; i < NPCs.Count; ++i)
        {
            Transform t = NPCs[i].transform;
            // Enemy i pairs with NPC i because the battle's enemy ids were added in NPC order.
            encounter.SetEnemyPosition(i, t.transform.position);
            BaseClass enemy = encounter.GetEnemyByIndex(i);
            NpcCells[i].IsTaken = true;
            enemy.StageObject.Cell = NpcCells[i];
            enemy.StageObject.Initialize();
            EventManager.Instance.TriggerOnEnterCombatCellEvent(NpcCells[i], enemy);
            enemy.StageObject.SetFacing(t.GetComponent<BaseUnitStageObject>().IsFacingRight);
        }

        DestroyNPCObjects();
    }

    /// <summary>
    /// Deactivates rather than destroys: the objects stay in NPCs and in the hierarchy.
    /// </summary>
    private void DestroyNPCObjects()
    {
        for (int z = 0; z < NPCs.Count; ++z)
        {
            NPCs[z].gameObject.SetActive(false);
        }
    }

    private IEnumerator FindValidPositionsOnTile()
    {
        // Entered from the map, the boss tile's stage comes with the intro's ShowParty; until then
        // the current tile is the last tile's stage, taken down.
        while (TioDungeons.Instance.CurrentTile == null)
        {
            yield return null;
        }
        CombatEngineTIO.Instance.PositionCellGrid();
        CombatEngineTIO.Instance.CellGrid.Initialize();
        CombatEngineTIO.Instance.CellGrid.gameObject.SetActive(true);
        
        while (!CombatEngineTIO.Instance.CellGrid.IsCellGridSetup)
        {
            CombatEngineTIO.Instance.CellGrid.CheckIfGridSetup();
            yield return null;
        }

        CombatEngineTIO.Instance.CellGrid.PostInit(false);
        SetNpcPositions();

        CombatEngineTIO.Instance.CellGrid.gameObject.SetActive(false);
        // Pairs with the false set in StartEncounter, once the grid work and NPC placement are
        // done.
        TioDungeons.Instance.READY_TO_TRANSITION_IN = true;
    }

    /// <summary>
    /// Empty here; subclasses move NPCs onto cells and add one cell per NPC to NpcCells in NPC
    /// order.
    /// </summary>
    protected virtual void SetNpcPositions()
    {

    }
}
