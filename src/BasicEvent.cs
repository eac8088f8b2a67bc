/*
 * Runs one scripted NPC scene on the current dungeon tile and, when its dialogue closes, either
 * turns it into a battle or tears it down. AddNPC spawns named prefabs through NpcEventManager
 * onto hex cells around a spawn point and records which ones sit out of combat. StartEncounter
 * hooks the dialogue-close event, stills the party and starts coroutines. When the dialogue
 * closes, DialogueClosed either builds a BattleEncounter from the combat NPCs and hands it to a
 * new CombatEncounter, with DelayUntilCombatStart later moving the real enemies onto the
 * placeholders' cells, or destroys everything and returns to the tile view. NPCs and
 * NPCIndexesNotInCombat share one index space, the order in which AddNPC added NPCs, so entries
 * are never removed or reordered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TIO.Quests;
using UnityEngine;

public class BasicEvent : MonoBehaviour
{
    public GameObject[] Characters;

    /// <summary>
    /// Indexes into this list identify the NPCs: NPCIndexesNotInCombat stores them and AddNPC looks
    /// up spawn points named after them. Destroyed entries stay in place and compare equal to null
    /// under Unity's object equality, which is why the loops below check for null.
    /// </summary>
    protected List<GameObject> NPCs = new List<GameObject>();
    /// <summary>
    /// Holds indexes into NPCs for NPCs that sit out of combat; DialogueClosed destroys those
    /// instead of turning them into enemies. SetNpcInCombat only adds an index not yet present, and
    /// the count comparison in DialogueClosed relies on there being no duplicates.
    /// </summary>
    protected List<int> NPCIndexesNotInCombat = new List<int>();

    /// <summary>
    /// Set to true by ReadyToShow once the loader's animation wait ends, and back to false when the
    /// dialogue closes.
    /// </summary>
    public bool UpdateCamera;
    public string ScriptedEventToRun = string.Empty;

    /// <summary>
    /// Adding and removing are guarded by Contains, so repeated calls don't stack: starting from
    /// [], (1, false) gives [1], a second (1, false) leaves [1], and (1, true) gives []. The index
    /// isn't checked against NPCs.Count.
    /// </summary>
    public void SetNpcInCombat(int index, bool isEnabled)
    {
        if (isEnabled)
        {
            if(NPCIndexesNotInCombat.Contains(index))
                NPCIndexesNotInCombat.Remove(index);
        }
        else
        {
            if (!NPCIndexesNotInCombat.Contains(index))
                NPCIndexesNotInCombat.Add(index);
        }
    }

    /// <summary>
    /// Returns the spawned unit's stage object, or null after a warning when NpcEventManager has no
    /// prefab under that name. posAroundHexNum picks one of six directions from the spawn cell and
    /// posRemovedFromCenterNum how many steps out. The result is snapped to the closest grid cell,
    /// which is marked taken and given to the unit.
    /// </summary>
    public BaseUnitStageObject AddNPC(string npc, bool isActiveInCombat, int posAroundHexNum, int posRemovedFromCenterNum)
    {
        GameObject tempNpc = NpcEventManager.Instance.CreateNpc(npc);
        if (tempNpc != null)
        {
            // Read now so the new NPC can be turned relative to the party leader further down.
            Vector3 partyLeaderPos = PartyManager.Instance.GetLeader().StageObject.transform.position;
            // With worldPositionStays false the prefab keeps its local transform under Floor; the
            // world position is set later from the chosen cell.
            tempNpc.transform.SetParent(GameObject.Find("Floor").transform, false);

            if (!isActiveInCombat)
            {
                // NPCs.Count taken before the Add below is exactly the new NPC's index.
                NPCIndexesNotInCombat.Add(NPCs.Count);
            }

            NPCs.Add(tempNpc);
            ScriptedDialogueSceneManager.Instance.NpcCharactersForCurrentEvent.Add(tempNpc);

            Vector3 npcSpawnPos = Vector3.zero;
            Vector3 mTilePos = TioDungeons.Instance.CurrentTile.gameObject.transform.position;
            BoxCollider positionFinderCollider = TioDungeons.Instance.CurrentTile.GetComponent<BoxCollider>();

            Vector3 position = TioDungeons.Instance.CurrentTile.GetCombatAreaCenter();
            // Spawn points are children named by index, so the third NPC added looks for "NPC2";
            // if there is none it falls back to SpawnLocationAlt.
            Transform t = TioDungeons.Instance.CurrentTile.SpawnLocation.Find("NPC" + (NPCs.Count - 1));

            if (t != null)
            {
                npcSpawnPos = t.position;
            }
            else
            {
                npcSpawnPos = TioDungeons.Instance.CurrentTile.SpawnLocationAlt.position;
            }
            

            // Snapping first makes the hex offsets below start from a cell center rather than from
            // the raw spawn point.
            Cell cellToSpawnCenter = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(npcSpawnPos);
            npcSpawnPos = cellToSpawnCenter.transform.position;

            // Cases 1 and 4 move a full cell width along +x or -x. The others move half a width on
            // both x and y, with the signs giving the four diagonals (0: +x -y, 2: +x +y, 3: -x
            // +y, 5: -x -y). Each is scaled by posRemovedFromCenterNum, so case 2 with distance 2
            // and width W adds (W, W, 0). Any other value, or a distance of 0, keeps the center
            // cell.
            switch (posAroundHexNum)
            {
                case 0:
                    npcSpawnPos += new Vector3(CellGrid.WIDTH_OF_CELL * .5f * posRemovedFromCenterNum, -(CellGrid.WIDTH_OF_CELL * .5f) * posRemovedFromCenterNum, 0);
                    break;

                case 1:
                    npcSpawnPos += new Vector3(CellGrid.WIDTH_OF_CELL * posRemovedFromCenterNum, 0, 0);
                    break;

                case 2:
                    npcSpawnPos += new Vector3(CellGrid.WIDTH_OF_CELL * .5f * posRemovedFromCenterNum, CellGrid.WIDTH_OF_CELL * .5f * posRemovedFromCenterNum, 0);
                    break;

                case 3:
                    npcSpawnPos += new Vector3(-(CellGrid.WIDTH_OF_CELL * .5f) * posRemovedFromCenterNum, CellGrid.WIDTH_OF_CELL * .5f * posRemovedFromCenterNum, 0);
                    break;

                case 4:
                    npcSpawnPos += new Vector3(-CellGrid.WIDTH_OF_CELL * posRemovedFromCenterNum, 0, 0);
                    break;

                case 5:
                    npcSpawnPos += new Vector3(-(CellGrid.WIDTH_OF_CELL * .5f) * posRemovedFromCenterNum, -(CellGrid.WIDTH_OF_CELL * .5f) * posRemovedFromCenterNum, 0);
                    break;
            }

            // Snapped again so the unit ends on the existing cell closest to the offset point.
            Cell cell = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(npcSpawnPos);
            // Marked taken here; DialogueClosed frees it again for NPCs that sit out of combat.
            cell.IsTaken = true;

            BaseUnitStageObject unitStageObject = tempNpc.GetComponent<BaseUnitStageObject>();
            // DelayUntilCombatStart later copies this cell to the real enemy that replaces this
            // placeholder.
            unitStageObject.Cell = cell; 

            unitStageObject.transform.position = cell.transform.position;
            // The argument is true when the leader stands at a greater x than the NPC's cell.
            unitStageObject.SetFacing(partyLeaderPos.x > cell.transform.position.x);
            unitStageObject.PlaySoundBasedOnLastTriggerUsed();

            // Enemies are set up from the EnemyId on their enemy component; any other unit is set
            // up from the npc name passed in.
            if (unitStageObject is BaseEnemyStageObject)
            {
                Utility.AddEnemyToObject(unitStageObject, ((BaseEnemyStageObject)unitStageObject).EnemyId);
            }
            else
            {
                Utility.AddCharacterToObject(unitStageObject, npc);
            }
            

            return unitStageObject;
        }
        // Reached only when CreateNpc returned null.
        Debug.LogWarning("Tried making an npc but it didnt work | " + npc);
        return null;
    }

    // Update is called once per frame
    public void Update()
    {
        if (UpdateCamera && TioDungeons.Instance.CurrentTile != null && !QuestAndDialogueLoader.Instance.WaitOnAnimToFinish)
        {
        }
    }

    /// <summary>
    /// FModEvents.Count works as a no-override value: DialogueClosed skips SetMusic when this field
    /// holds it.
    /// </summary>
    private FModEvents mMusicForBattle = FModEvents.MusicBattle;
    /// <summary>
    /// Handed to the CombatEncounter as its PostBattleEvent; it stays empty unless
    /// SetPostBattleEvent was called.
    /// </summary>
    private string mPostBattleEventToRun = string.Empty;

    /// <summary>
    /// The combat engine's boss flag follows the enum value's name. Any name containing "boss" in
    /// any letter case sets it, so the default MusicBattle clears it. The flag changes at once, not
    /// when the battle starts.
    /// </summary>
    public void SetMusicForBattle(FModEvents music)
    {
        mMusicForBattle = music;

        if (mMusicForBattle.ToString().ToLowerInvariant().Contains("boss"))
        {
            CombatEngineTIO.Instance.IsBossEncounter = true;
        }
        else
        {
            CombatEngineTIO.Instance.IsBossEncounter = false;
        }
    }

    public void SetPostBattleEvent(string eventName)
    {
        mPostBattleEventToRun = eventName;
    }
    
    /// <summary>
    /// Subscribes to the dialogue close event before the coroutines start, so the close is always
    /// caught; an event whose dialogue has already closed (it only showed the party) leaves the
    /// next event's close alone. The party's speed is zeroed to stop walking animations during the scene.
    /// </summary>
    public void StartEncounter(CachedQuest quest)
    {
        if (ScriptedDialogueSceneManager.Instance.IsEventRunning)
        {
            EventManager.Instance.OnScriptedSceneUiPanelClose += DialogueClosed;
        }
        var currentParty = PartyManager.Instance.GetCurrentAliveParty();
        for (int i = 0; i < currentParty.Count; i++)
        {
            currentParty[i].SetAnimFloat("Speed", 0);
        }
        // The two coroutines run side by side, and StartEncounter returns without waiting for
        // either.
        StartCoroutine(TioDungeons.Instance.FindValidPositionsOnTile());

        StartCoroutine(ReadyToShow());
    }


    /// <summary>
    /// NpcEventManager fills this with the main camera's position right after StartEncounter
    /// returns.
    /// </summary>
    public Vector3 CameraPosition = Vector3.zero;
    /// <summary>
    /// Runs when the scripted scene panel closes, unless the game is shutting down. It unhooks
    /// itself first so a later close doesn't run it again, then branches on whether any NPC is
    /// still in combat.
    /// </summary>
    protected void DialogueClosed()
    {
        if (StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
        {
            UpdateCamera = false;
            EventManager.Instance.OnScriptedSceneUiPanelClose -= DialogueClosed;
            // The counts match only when every NPC sits out of combat, including when no NPC was
            // added (0 == 0). For example, 3 NPCs with [1] excluded start a battle, while 2 NPCs
            // with [0, 1] excluded end the scene.
            if (NPCs.Count != NPCIndexesNotInCombat.Count)
            {
                Vector3 partyLeaderPos = PartyManager.Instance.GetLeader().StageObject.transform.position;
                // Defaults to the leader's own x, so if no active enemy is found playerIsRight
                // comes out false.
                float enemyPos = partyLeaderPos.x;

                // Takes the first NPC that still exists and is in combat. It is assumed to have an enemy component;
                // without one, the GetComponent call would return null.
                GameObject firstActiveEnemy = NPCs.Find((d) => d != null && !NPCIndexesNotInCombat.Contains(NPCs.IndexOf(d)));

                if (firstActiveEnemy != null)
                {
                    enemyPos = firstActiveEnemy.GetComponent<BaseEnemyStageObject>().transform.position.x;
                }


                // True when the leader's x is less than the first active enemy's x; it picks the
                // combat side and the player position override below.
                bool playerIsRight = partyLeaderPos.x < enemyPos;

                BattleEncounter battle = new BattleEncounter();
                // Enemy ids are added in NPCs order, skipping null and excluded entries;
                // DelayUntilCombatStart walks NPCs in the same order, counting only non-null
                // entries, to pick enemy indexes.
                for (int i = 0; i < NPCs.Count; i++)
                {
                    if (NPCs[i] != null)
                    {
                        if (!NPCIndexesNotInCombat.Contains(i))
                        {
                            EnemyIds id = NPCs[i].GetComponent<BaseEnemyStageObject>().EnemyId;
                            battle.enemyIds.Add(id);
                        }
                        else
                        {
                            // Frees the cell taken in AddNPC before the placeholder is destroyed.
                            NPCs[i].GetComponent<BaseUnitStageObject>().Cell.IsTaken = false;
                            Destroy(NPCs[i]);
                        }
                    }
                }
                
                // Stored on the tile object, then passed by reference to SetBattle.
                TioDungeons.Instance.CurrentTile.mTileObject.battleEncounter = battle;

                GameObject tempObj = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/CombatEncounter.prefab"), new Vector3(0, 0, 0), Quaternion.identity);
                tempObj.transform.parent = GameObject.Find("CombatEncounters").transform;

                CombatEncounter tempEnc = tempObj.GetComponent<CombatEncounter>();
                // Count means no override, so in that case the encounter keeps its own music.
                if (mMusicForBattle != FModEvents.Count)
                {
                    tempEnc.SetMusic(mMusicForBattle);
                }

                tempEnc.PostBattleEvent = mPostBattleEventToRun;

                // Positions come from this event: DelayUntilCombatStart places the enemies on the
                // placeholders' cells.
                tempEnc.CustomEnemyPositions = true;
                tempEnc.SetBattle(ref TioDungeons.Instance.CurrentTile.mTileObject.battleEncounter); // This sets enemy positions, it spawns them, but it doesn't setup the cell or x positions
                // Every spawned enemy skips its awakening sound.
                foreach (BaseClass debuggingEnemy in tempEnc.mEnemies)
                {
                    debuggingEnemy.SkipAwakeningSound = true;
                }

                tempEnc.ManuallyTriggerCombat(playerIsRight);

                if (playerIsRight)
                {
                    // With a cell width of W, when playerIsRight the override is 2W toward +x from
                    // SpawnLocation; otherwise it is 2W toward -x from SpawnLocationAlt.
                    CustomUnitGenerator.PlayerPosOverride = TioDungeons.Instance.CurrentTile.SpawnLocation.position + new Vector3(CellGrid.WIDTH_OF_CELL * 2, 0, 0);
                }
                else
                {
                    CustomUnitGenerator.PlayerPosOverride = TioDungeons.Instance.CurrentTile.SpawnLocationAlt.position - new Vector3(CellGrid.WIDTH_OF_CELL * 2, 0, 0);
                }

                // Enemies are moved onto the placeholders' cells only once the game state reaches
                // Combat.
                StartCoroutine(DelayUntilCombatStart(tempEnc));
            }
            else
            {
                // With no battle, the placeholders and this event's object are destroyed and the
                // game returns to tile view. The cell grid is marked not set up with every cell
                // hidden, and the tile view is shown unless the map is open.
                DestroyNPCObjects();

                StateManager.Instance.ChangeGameState(GameState.DungeonTileView);
                CombatEngineTIO.Instance.CellGrid.IsCellGridSetup = false;
                foreach (Cell cell in CombatEngineTIO.Instance.CellGrid.Cells)
                {
                    cell.gameObject.SetActive(false);
                }
                if (!TioDungeons.Instance.MapManager.ShowingMap)
                {
                    TioDungeons.Instance.ShowTileView();
                }

            }
        }
    }

    #region EnemyPositionFixing
    /// <summary>
    /// Polls about every 10 milliseconds of scaled time until the state is Combat.
    /// </summary>
    protected IEnumerator DelayUntilCombatStart(CombatEncounter encounter)
    {
        while (StateManager.Instance.CurrentGameState != GameState.Combat)
        {
            yield return new WaitForSeconds(.010f);
        }
        Vector3 partyLeaderPos = PartyManager.Instance.GetLeader().StageObject.transform.position;
        // Advances only for non-null NPCs and serves as the enemy index in the encounter.
        int currentIndexOfValidEnemy = 0;
        for (int i = 0; i < NPCs.Count; i++)
        {
            if (NPCs[i] != null)
            {
                Transform enemyPos = NPCs[i].GetComponent<BaseUnitStageObject>().transform;
                encounter.SetEnemyPosition(currentIndexOfValidEnemy, enemyPos.transform.position);
                BaseClass enemy = encounter.GetEnemyByIndex(currentIndexOfValidEnemy);
                enemy.StageObject.GetAnimator().Play("Idle");

                // The real enemy takes over the placeholder's cell, marks it taken and snaps to
                // it, then faces by whether it stands left of the leader (smaller x).
                enemy.StageObject.Cell = NPCs[i].GetComponent<BaseUnitStageObject>().Cell;
                enemy.StageObject.Cell.IsTaken = true;
                enemy.StageObject.transform.position = enemy.StageObject.Cell.transform.position;
                enemy.StageObject.SetFacing(enemy.StageObject.transform.position.x < partyLeaderPos.x);
                
                // Initialize runs after the cell and position are set, and the enter-cell event
                // then fires for that cell.
                enemy.StageObject.Initialize();

                EventManager.Instance.TriggerOnEnterCombatCellEvent(enemy.StageObject.Cell,
                    enemy);

                currentIndexOfValidEnemy++;
            }



        }

        // Destroying the event's object here also ends the coroutines running on this component.
        DestroyNPCObjects();
    }

    /// <summary>
    /// Destroys every remaining placeholder, then the object NpcEventManager holds as CurrentEvent,
    /// which WaitForSetupToStartEvent sets to this component.
    /// </summary>
    private void DestroyNPCObjects()
    {
        for (int i = 0; i < NPCs.Count; i++)
        {
            if (NPCs[i] != null)
            {
                Destroy(NPCs[i]);
            }
        }

        Destroy(NpcEventManager.Instance.CurrentEvent.gameObject);
    }
    #endregion
    /// <summary>
    /// Checks the loader's animation flag once per frame and enables UpdateCamera on the first
    /// frame it is false.
    /// </summary>
    private IEnumerator ReadyToShow()
    {
        while (QuestAndDialogueLoader.Instance.WaitOnAnimToFinish)
        {
            yield return null;
        }
        UpdateCamera = true;
    }
}
