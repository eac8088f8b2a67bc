/*
 * Drives a scripted combat tutorial from a dungeon tile, one step per forced dialogue.
 * GetForcedDialogueOnTurn hands out the dialogue keys in order.
 * ForcedDialogueUsedOnThisTileCallback gets the dialogue that played, rigs the first enemy's next
 * move, then uses the dialogue's AdditionalData key to lock cells and skill-bar buttons, place a
 * marker from SpecialObjects, show a tooltip and subscribe to follow-up events. Those handlers
 * (cell entry, ability selection, damage, inventory close, end of movement, end of turn) each move
 * the step on and unsubscribe themselves. At the next turn start, Instance_OnStartCombatTurnEvent
 * hides the markers for the last key played, so the inspector order of SpecialObjects is shared by
 * every step.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonTile : MonoBehaviour
{
    /// <summary>
    /// Together with TileHeight, gives the half-size centre that GetCombatAreaCenter returns when
    /// no combat collider was found.
    /// </summary>
    public float TileWidth = 1f;
    public float TileHeight = 1f;
    public float CellGridX;
    public float CellGridY = 720f;
    [SerializeField]
    public int NumRows;
    [SerializeField]
    public int NumCols;
	public Transform SpawnLocation;
	public Transform SpawnLocationAlt;
	public bool OverrideShutoffReflectionToOff;

    [SerializeField]
	public string[] ForcedDialogueToPlayOnTurn;

    [SerializeField]
    private GameObject[] SpecialObjects;
    /// <summary>
    /// The last dialogue passed to ForcedDialogueUsedOnThisTileCallback; it is never cleared, so
    /// its cleanup case runs again at every turn start until another dialogue replaces it.
    /// </summary>
    DynamicDialogueObjectCatalyst ForcedDialoguePlayed;
    int CurForcedDialogue = 0;
    [SerializeField]
    public bool ForcedDialoguedOnlyOnAllyTurns = true;

    /// <summary>
    /// Target cell for the tutorial4 and tutorial5 steps, compared in
    /// Instance_OnEnterCombatCellEvent and reused by the CrescentWave branch.
    /// </summary>
    Cell TutorialCell;
    /// <summary>
    /// Cells whose ValidHexInCombat was switched off for a step, kept so tutorial3 or OnEndOfTurn
    /// can switch them back on.
    /// </summary>
    List<Cell> CellsToTrackForTutorial = new List<Cell>();
    BoxCollider2D CombatArea;

    public TileObject mTileObject { get; private set; }

    void Awake()
    {
        // If the found object has no BoxCollider2D, CombatArea stays null and GetCombatAreaCenter
        // uses its fallback.
        CombatArea = GameObject.Find("COMBAT_AREA").GetComponent<BoxCollider2D>();
    }

    void OnEnable()
    {
        // Only the turn-start handler is hooked here; the cell-entry handler is added later by
        // tutorial4 and tutorial5 but is still removed in OnDisable, and removing a handler that
        // was never added has no effect.
        EventManager.Instance.OnStartCombatTurnEvent += Instance_OnStartCombatTurnEvent;
    }

    void OnDisable()
    {
        EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent;
        EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;
    }

    public Vector3 GetCombatAreaCenter()
    {
        // Fallback example: TileWidth 1 and TileHeight 1 give (0.5, 0.5, 0).
        if(CombatArea == null) { return new Vector3(TileWidth * .5f, TileHeight * 0.5f, 0f); }

        // Uses the collider's localPosition, which is relative to its parent, not its world
        // position; a collider at (10, 5) with offset (2, -1) gives (12, 4, 0).
        return CombatArea.transform.localPosition + new Vector3(CombatArea.offset.x, CombatArea.offset.y, 0f);
    }

    public string GetForcedDialogueOnTurn()
    {
        if(ForcedDialogueToPlayOnTurn != null && CurForcedDialogue < ForcedDialogueToPlayOnTurn.Length)
        {
            // Post-increment moves to the next key; with two keys the calls return key 0, key 1,
            // then an empty string from then on.
            return ForcedDialogueToPlayOnTurn[CurForcedDialogue++];
        }

        return string.Empty;
    }

    /// <summary>
    /// Runs at the start of every combat turn whatever the user, and undoes the markers of the last
    /// step; keys with no case here (tutorial3, tutorialheal, tutorial8) leave everything as it is.
    /// </summary>
    void Instance_OnStartCombatTurnEvent(BaseClass user)
    {
        if (ForcedDialoguePlayed != null)
        {
            switch (ForcedDialoguePlayed.AdditionalData.ToLowerInvariant())
            {
                case "tutorial0":
                    SpecialObjects[0].SetActive(false);
                    SpecialObjects[3].SetActive(false);
                    break;
                case "tutorial1":
                    SpecialObjects[1].SetActive(false);
                    break;
                case "tutorial2":
                    // Gives back cell selection that the tutorial2 step turned off.
                    foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
                    {
                        c.Selectable = true;
                    }
                    SpecialObjects[11].SetActive(false);
                    break;
                case "tutorial4":
                    SpecialObjects[3].SetActive(false);
                    break;
                case "tutorial5":
                    SpecialObjects[8].SetActive(false);
                    SpecialObjects[4].SetActive(false);
                    break;
                case "tutorial6":
                    SpecialObjects[5].SetActive(false);
                    // Cells were left locked by the knockback, flank or guard coroutines, and
                    // tutorial6 changes no cells, so this is where selection comes back.
                    foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
                    {
                        c.Selectable = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Steps shared by every key come first: the first enemy is forced to move to the cell four
    /// steps left of its own and attack the third alive party member with its first skill, which
    /// can't be evaded. This assumes that enemy is a Dreadknight whose first skill is a
    /// WeaponAttack, that at least three party members are alive and that those four cells exist.
    /// </summary>
    public void ForcedDialogueUsedOnThisTileCallback(DynamicDialogueObjectCatalyst dialogueUsed)
    {
        CombatEngineTIO.Instance.IsForcedTutorialActive = true;
        SpecialObjects[0].SetActive(false);
        var bc = CombatEngineTIO.Instance.GetEnemies()[0];
        CellToConsider cell = new CellToConsider();
        
        cell.Cell = bc.StageObject.Cell.GetCelInDirection(HexDirection.LEFT).GetCelInDirection(HexDirection.LEFT).GetCelInDirection(HexDirection.LEFT).GetCelInDirection(HexDirection.LEFT);
        // Very high usefulness and desire weight so this plan wins over anything the AI would work
        // out itself.
        cell.Usefullness = 9999f;
        cell.TargettedCell = PartyManager.Instance.GetCurrentAliveParty()[2].StageObject.Cell;
        
        AbilityToConsider atc = new AbilityToConsider();
        var ws = ((bc as Dreadknight).GetSkills()[0] as WeaponAttack);
        ws.CanEvade = false;
        
        atc.CombatDesire = new AiCombatDesire(AiCombatDesireType.SpellAttack, (bc as Dreadknight).GetSkills()[0], 999f);
        cell.AbilityToConsider = atc;
        
        bc.ForceNextMovementToCell(cell);

        ForcedDialoguePlayed = dialogueUsed;

        switch (dialogueUsed.AdditionalData.ToLowerInvariant())
        {
            case "tutorial0":
                // Turns cell selection back on when the combat ends, through _OnTutorialEnd.
                EventManager.Instance.OnCombatEnd += _OnTutorialEnd;
                PartyManager.Instance.GetCurrentParty()[0].ModifyHP(-80, false);
                CombatEngineTIO.Instance.UpdatePlayerStatsUI(PartyManager.Instance.GetCurrentParty()[0]);
                bc.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = 455;
                // The hate target comes from GetCurrentParty, while the forced attack target above
                // comes from GetCurrentAliveParty, so index 2 can be a different member if someone
                // is down.
                bc.AddHate(999999f, PartyManager.Instance.GetCurrentParty()[2]);
               
                CombatEngineTIO.Instance.UpdatePlayerStatsUI(bc);
                // Strips every skill but CorruptingTouch; i-- after RemoveAt checks the shifted
                // element again. With [A, CorruptingTouch, B]: A is removed and i goes back to 0,
                // CorruptingTouch is kept with crits off, B is removed, and one skill is left.
                for (int i = 0; i < bc.GetSkills().Count; i++)
                {
                    var skill = bc.GetSkills()[i];
                    if (skill.IdName != "CorruptingTouch")
                    {
                        bc.GetSkills().RemoveAt(i--);
                    }
                    else
                    {
                        skill.CanWeCrit = false;
                    }

                }

                
                Cell endcell = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
                // The only cell left selectable is three steps right of the acting character, and
                // marker 0 is placed on it.
                endcell = endcell.GetCelInDirection(HexDirection.RIGHT).GetCelInDirection(HexDirection.RIGHT).GetCelInDirection(HexDirection.RIGHT);

                foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
                {
                    if (c != endcell)
                    {
                        c.Selectable = false;
                    }
                }

                var skillBarUi = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();                
                skillBarUi.DisableAllAbilities();

                SpecialObjects[0].SetActive(true);
                SpecialObjects[0].transform.position = endcell.transform.position;

                TutorialTooltip.CreateTutorialTooltip(TutorialToolTipType.MOVE_TO_SPOT_TUTORIAL);

                break;
            case "tutorial1":
                foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
                {
                    c.Selectable = false;
                }

                var skillBarUi1 = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
                skillBarUi1.DisableAllAbilities();
                // WAIT is the only button left usable, and marker 2 points at it.
                skillBarUi1.GetSkill(AbilityType.WAIT).SetActive(true);
                skillBarUi1.GetSkill(AbilityType.WAIT).SetUsable(true);

                SpecialObjects[2].SetActive(true);
                RectTransform waitTransform = SpecialObjects[2].GetComponent<RectTransform>();
                waitTransform.transform.position = skillBarUi1.GetSkill(AbilityType.WAIT).transform.position;

                TutorialTooltip.CreateTutorialTooltip(TutorialToolTipType.USE_WAIT_TUTORIAL);
                break;
            case "tutorial2":
                foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
                {
                    c.Selectable = false;
                }

                var skillBarUi2 = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
                skillBarUi2.DisableAllAbilities();
                skillBarUi2.GetSkill(AbilityType.ONEHAND_OFFENSIVE).SetActive(true);
                skillBarUi2.GetSkill(AbilityType.ONEHAND_OFFENSIVE).SetUsable(true);

                // Marker 2 from the WAIT step is hidden, and marker 3 moves to the attack button;
                // the ability handler's fallback branch takes the click.
                SpecialObjects[2].SetActive(false);
                SpecialObjects[3].SetActive(true);
                RectTransform tutorialTransform = SpecialObjects[3].GetComponent<RectTransform>();
                tutorialTransform.transform.position = skillBarUi2.GetSkill(AbilityType.ONEHAND_OFFENSIVE).transform.position;
                EventManager.Instance.OnAbilitySelectedOnTaskBar += Instance_OnAbilitySelectedOnTaskBar;
                TutorialTooltip.CreateTutorialTooltip(TutorialToolTipType.CINDER_TUTORIAL);
                break;
            case "tutorialheal":

                foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
                {
                    c.Selectable = false;
                }

                SkillbarUI skillBarHealUi = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
                skillBarHealUi.DisableAllAbilities();
                skillBarHealUi.GetSkill(AbilityType.USE_ITEM).SetActive(true);
                skillBarHealUi.GetSkill(AbilityType.USE_ITEM).SetUsable(true);

                SpecialObjects[2].SetActive(true);
                RectTransform healTutorial = SpecialObjects[2].GetComponent<RectTransform>();
                healTutorial.transform.position = skillBarHealUi.GetSkill(AbilityType.USE_ITEM).transform.position;
                TutorialTooltip.CreateTutorialTooltip(TutorialToolTipType.USE_ITEM_TUTORIAL);
                // The UseItem branch of Instance_OnAbilitySelectedOnTaskBar continues this step.
                EventManager.Instance.OnAbilitySelectedOnTaskBar += Instance_OnAbilitySelectedOnTaskBar;
                break;
            case "tutorial3":
                // Gives back the cells switched off by _TutorialKnocback or by the ReturnToCinder
                // branch.
                foreach (Cell c in CellsToTrackForTutorial)
                {
                    c.ValidHexInCombat = true;
                }
                break;
            case "tutorial4":
                foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
                {
                    c.Selectable = false;
                }

                SkillbarUI skillBarUi4 = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
                skillBarUi4.DisableAllAbilities();

                // Target is right, then down-right twice from the acting character; entering it
                // starts one of the class-specific coroutines.
                TutorialCell = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell.GetCelInDirection(HexDirection.RIGHT).GetCelInDirection(HexDirection.DOWN_RIGHT).GetCelInDirection(HexDirection.DOWN_RIGHT);
                TutorialCell.Selectable = true;
                SpecialObjects[0].SetActive(true);
                SpecialObjects[0].transform.position = TutorialCell.transform.position;
                TutorialTooltip.CreateTutorialTooltip(TutorialToolTipType.KNOCKBACK_TUTORIAL);
                EventManager.Instance.OnEnterCombatCellEvent += Instance_OnEnterCombatCellEvent;
                break;
            case "tutorial5":
                foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
                {
                    c.Selectable = false;
                }
                TutorialCell = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell;
                // Target is two steps up-left of the acting character.
                TutorialCell = TutorialCell.GetCelInDirection(HexDirection.UP_LEFT).GetCelInDirection(HexDirection.UP_LEFT);
                TutorialCell.Selectable = true;
                SpecialObjects[0].SetActive(true);
                SpecialObjects[0].transform.position = TutorialCell.transform.position;
                SkillbarUI skillBarUi5 = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
                skillBarUi5.DisableAllAbilities();
                TutorialTooltip.CreateTutorialTooltip(TutorialToolTipType.FLANKING_TUTORIAL);
                EventManager.Instance.OnEnterCombatCellEvent += Instance_OnEnterCombatCellEvent;
                break;
            case "tutorial6":

                // Turns crits back on for the third skill of the third alive party member; cells
                // stay as they are until the turn-start tutorial6 cleanup.
                PartyManager.Instance.GetCurrentAliveParty()[2].GetSkills()[2].CanWeCrit = true;

                TutorialTooltip.CreateTutorialTooltip(TutorialToolTipType.FLANKING_TUTORIAL);

                SkillbarUI skillBarUi6 = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
                skillBarUi6.DisableAllAbilities();
                
                break;
            case "tutorial8":
                foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
                {
                    // Cells named Tutorial7Hex keep their current Selectable value; nothing here
                    // sets them to true.
                    if (c.name != "Tutorial7Hex")
                        c.Selectable = false;
                }

                SkillbarUI skillBarUi8 = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
                skillBarUi8.DisableAllAbilities();

                // Hooked on the acting character's StageObject, so the step moves on when that
                // unit stops moving.
                CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.UnitFinishedMoving += StageObject_UnitFinishedMoving;
                break;
         default:
                break;
        }
    }

    /// <summary>
    /// Fires for every cell entry, but only entry into TutorialCell counts; the mover's class picks
    /// the follow-up, with any class other than the three named ones getting the guard step.
    /// </summary>
    void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass obj)
    {
        if (TutorialCell == cell)
        {
            SpecialObjects[0].SetActive(false);
            if (obj as Pyrolancer != null) { StartCoroutine(_TutorialReturnToCinder(obj)); }
            else if (obj as Grappler != null) { StartCoroutine(_TutorialKnocback(obj)); }
            else if (obj as Guardian != null) { StartCoroutine(_TutorialFlank(obj)); }
            else { StartCoroutine(_TutorialGuard(obj)); }
        }
    }

    /// <summary>
    /// Every follow-up coroutine unsubscribes first, so a later cell entry can't start a second
    /// one, and locks all cells. It then polls once per frame end until the unit stops moving, so
    /// the skill bar is only changed after the move ends.
    /// </summary>
    System.Collections.IEnumerator _TutorialFlank(BaseClass character)
    {
        EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;

        foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
        {
            c.Selectable = false;
        }

        while(character.StageObject.isMoving)
        {
            yield return new WaitForEndOfFrame();
        }

        SkillbarUI skillBarUi = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
        skillBarUi.DisableAllAbilities();
        skillBarUi.GetSkill(AbilityType.WEAPON_UNLOCK1).SetActive(true);
        skillBarUi.GetSkill(AbilityType.WEAPON_UNLOCK1).SetUsable(true);

        SpecialObjects[3].SetActive(true);
        RectTransform flankTransform = SpecialObjects[3].GetComponent<RectTransform>();
        flankTransform.transform.position = skillBarUi.GetSkill(AbilityType.WEAPON_UNLOCK1).transform.position;

        TutorialTooltip.CreateTutorialTooltip(TutorialToolTipType.FLANKING_TUTORIAL2);
        EventManager.Instance.OnAbilitySelectedOnTaskBar += Instance_OnAbilitySelectedOnTaskBar;
    }
    
    System.Collections.IEnumerator _TutorialReturnToCinder(BaseClass character)
    {
        EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;

        foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
        {
            c.Selectable = false;
        }

        while (character.StageObject.isMoving)
        {
            yield return new WaitForEndOfFrame();
        }

        // Leaves only RETURN_TO_CINDER usable and points marker 3 at it.
        SkillbarUI skillBarUi = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
        skillBarUi.DisableAllAbilities();
        skillBarUi.GetSkill(AbilityType.RETURN_TO_CINDER).SetActive(true);
        skillBarUi.GetSkill(AbilityType.RETURN_TO_CINDER).SetUsable(true);

        SpecialObjects[3].SetActive(true);
        RectTransform rtTransform = SpecialObjects[3].GetComponent<RectTransform>();
        rtTransform.transform.position = skillBarUi.GetSkill(AbilityType.RETURN_TO_CINDER).transform.position;
        TutorialTooltip.CreateTutorialTooltip(TutorialToolTipType.CINDER_TUTORIAL);
    }


    System.Collections.IEnumerator _TutorialGuard(BaseClass character)
    {
        EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;

        foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
        {
            c.Selectable = false;
        }

        while (character.StageObject.isMoving)
        {
            yield return new WaitForEndOfFrame();
        }

        // The guard step reuses the WAIT button and marker 2.
        SkillbarUI skillBarUi = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
        skillBarUi.DisableAllAbilities();
        skillBarUi.GetSkill(AbilityType.WAIT).SetActive(true);
        skillBarUi.GetSkill(AbilityType.WAIT).SetUsable(true);
        
        SpecialObjects[2].SetActive(true);
        RectTransform rtTransform = SpecialObjects[2].GetComponent<RectTransform>();
        rtTransform.transform.position = skillBarUi.GetSkill(AbilityType.WAIT).transform.position;
        TutorialTooltip.CreateTutorialTooltip(TutorialToolTipType.USE_WAIT_TUTORIAL);
    }

    System.Collections.IEnumerator _TutorialKnocback(BaseClass character)
    {
        EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;

        foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
        {
            c.Selectable = false;
        }

        while (character.StageObject.isMoving)
        {
            yield return new WaitForEndOfFrame();
        }

        SkillbarUI skillBarUi = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
        skillBarUi.DisableAllAbilities();
		skillBarUi.GetSkill(AbilityType.ONEHAND_2_OFFENSIVE).SetActive(true);
		skillBarUi.GetSkill(AbilityType.ONEHAND_2_OFFENSIVE).SetUsable(true);
        // Crits are turned off so the knockback hit lands the same way each run.
        skillBarUi.GetSkill(AbilityType.ONEHAND_2_OFFENSIVE).Skill.CanWeCrit = false;

        SpecialObjects[3].SetActive(true);
        RectTransform rtTransform = SpecialObjects[3].GetComponent<RectTransform>();
        rtTransform.transform.position = skillBarUi.GetSkill(AbilityType.ONEHAND_2_OFFENSIVE).transform.position;
        BaseClass enemy = CombatEngineTIO.Instance.GetEnemies()[0];

        CellsToTrackForTutorial = new List<Cell>();

        // Free neighbours of the cell left of the first enemy are made invalid so the knockback
        // has somewhere to go; they are kept in CellsToTrackForTutorial so tutorial3 can restore
        // them.
        foreach (Cell c in enemy.StageObject.Cell.GetCelInDirection(HexDirection.LEFT).GetValidCellNeighboursNotOccupied())
        {
            CellsToTrackForTutorial.Add(c);
            c.ValidHexInCombat = false;
        }

        TutorialTooltip.CreateTutorialTooltip(TutorialToolTipType.KNOCKBACK_TUTORIAL_PT2);
        EventManager.Instance.OnAbilitySelectedOnTaskBar += Instance_OnAbilitySelectedOnTaskBar;
    }

    /// <summary>
    /// Runs once at combat end and makes every cell selectable again.
    /// </summary>
    void _OnTutorialEnd(EndOfCombatReason reason)
    {
        EventManager.Instance.OnCombatEnd -= _OnTutorialEnd;

        foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
        {
            c.Selectable = true;
        }
    }

    void StageObject_UnitFinishedMoving(object sender, System.EventArgs e)
    {
        // Removes the handler from whoever is acting at that moment, which matches the
        // subscription made in tutorial8 only if the turn has not changed.
        CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.UnitFinishedMoving -= StageObject_UnitFinishedMoving;
        StartCoroutine(_finishTutorial7());
    }

    System.Collections.IEnumerator _finishTutorial7()
    {
        SpecialObjects[6].SetActive(false);

        // Waits one frame end before changing the skill bar.
        yield return new WaitForEndOfFrame();

        SkillbarUI skillBarUi = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
        skillBarUi.DisableAllAbilities();
		skillBarUi.GetSkill(AbilityType.ONEHAND_2_OFFENSIVE).SetActive(true);
		skillBarUi.GetSkill(AbilityType.ONEHAND_2_OFFENSIVE).SetUsable(true);
        foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
        {
            c.Selectable = false;
        }
        EventManager.Instance.OnAbilitySelectedOnTaskBar += Instance_OnAbilitySelectedOnTaskBar;
        // The first damage taken after this hides marker 0.
        EventManager.Instance.OnBaseClassTakeDamageEvent += Instance_OnBaseClassTakeDamageEvent;
    }
    
    /// <summary>
    /// Every branch unsubscribes, so each subscription handles exactly one selection; the IdName
    /// picks which markers to swap, and any skill not named below falls through to marking the
    /// first enemy's cell.
    /// </summary>
    void Instance_OnAbilitySelectedOnTaskBar(BaseSkill skill)
    {
        if (skill.IdName == "UseItem")
        {
            SkillbarUI skillBarHealUi = GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>();
            skillBarHealUi.GetSkill(AbilityType.USE_ITEM).SetActive(false);
            skillBarHealUi.GetSkill(AbilityType.USE_ITEM).SetUsable(false);
            TutorialTooltip.CreateTutorialTooltip(TutorialToolTipType.USE_POTION_ON_SELF_TUTORIAL);
            // The step goes on when the inventory closes, through Instance_OnInventoryClosed.
            EventManager.Instance.OnInventoryClosed += Instance_OnInventoryClosed;
            EventManager.Instance.OnAbilitySelectedOnTaskBar -= Instance_OnAbilitySelectedOnTaskBar;
            SpecialObjects[2].SetActive(false);
        }
        else if (skill.IdName == "Aegis")
        {
            EventManager.Instance.OnAbilitySelectedOnTaskBar -= Instance_OnAbilitySelectedOnTaskBar;
            // Swaps marker 4 for marker 8; both are hidden by the tutorial5 turn-start cleanup.
            SpecialObjects[8].SetActive(true);
            SpecialObjects[4].SetActive(false);
        }
        else if (skill.IdName == "CleansingLight")
        {
            EventManager.Instance.OnAbilitySelectedOnTaskBar -= Instance_OnAbilitySelectedOnTaskBar;
            SpecialObjects[9].SetActive(true);
            SpecialObjects[7].SetActive(false);
        }
        else if (skill.IdName == "ReturnToCinder")
        { 
            TutorialTooltip.CreateTutorialTooltip(TutorialToolTipType.CINDER_TUTORIAL_PT2);
            EventManager.Instance.OnAbilitySelectedOnTaskBar -= Instance_OnAbilitySelectedOnTaskBar;
            // Every cell still valid is switched off and saved, leaving only the cell down-right
            // of the acting character open. OnEndOfTurn switches the saved cells back on after a
            // Grappler's turn ends.
            EventManager.Instance.AddEndOfTurnCombatListener(OnEndOfTurn);
            CellsToTrackForTutorial = new List<Cell>();
            foreach (Cell c in CombatEngineTIO.Instance.CellGrid.Cells)
            {
                if (c.ValidHexInCombat == true)
                {
                    c.ValidHexInCombat = false;
                    CellsToTrackForTutorial.Add(c);
                }
            }
            SpecialObjects[2].SetActive(false);
            SpecialObjects[3].SetActive(false);    
            Cell cell = CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.Cell.GetCelInDirection(HexDirection.DOWN_RIGHT);
            cell.ValidHexInCombat = true;
            SpecialObjects[0].SetActive(true);
            SpecialObjects[0].transform.position = cell.transform.position;
        }
        else if (skill.IdName == "CrescentWave")
        {
            EventManager.Instance.OnAbilitySelectedOnTaskBar -= Instance_OnAbilitySelectedOnTaskBar;
            SpecialObjects[3].SetActive(false);
            SpecialObjects[0].SetActive(true);
            // Needs TutorialCell to have been set by tutorial4 or tutorial5; the marker goes one
            // cell left of it.
            SpecialObjects[0].transform.position = TutorialCell.GetCelInDirection(HexDirection.LEFT).transform.position;
            EventManager.Instance.OnBaseClassTakeDamageEvent += Instance_OnBaseClassTakeDamageEvent;
        }
        else
        {
            EventManager.Instance.OnAbilitySelectedOnTaskBar -= Instance_OnAbilitySelectedOnTaskBar;
            SpecialObjects[3].SetActive(false);
            SpecialObjects[0].SetActive(true);
            SpecialObjects[0].transform.position = CombatEngineTIO.Instance.GetEnemies()[0].StageObject.Cell.transform.position;
            EventManager.Instance.OnBaseClassTakeDamageEvent += Instance_OnBaseClassTakeDamageEvent;
        }
    }
    
    /// <summary>
    /// Turn ends for other classes are ignored, and the listener stays registered until a
    /// Grappler's turn ends.
    /// </summary>
    void OnEndOfTurn(BaseClass bc)
    {
        if (bc as Grappler != null)
        {
            EventManager.Instance.RemoveEndOfTurnCombatListener(OnEndOfTurn);
            foreach (Cell c in CellsToTrackForTutorial)
            {
                c.ValidHexInCombat = true;
            }
        }
    }

    void Instance_OnInventoryClosed(Inventory inv)
    {
        EventManager.Instance.OnInventoryClosed -= Instance_OnInventoryClosed;
        // Shows marker 11, which the tutorial2 turn-start cleanup hides again.
        SpecialObjects[11].SetActive(true);
        SpecialObjects[10].SetActive(false);
    }

    void Instance_OnBaseClassTakeDamageEvent(BaseClass characterThatTookDamage, BaseSkill attack, float dmgAmount)
    {
        // Reacts to the first damage dealt to anyone after subscribing, then unsubscribes.
        EventManager.Instance.OnBaseClassTakeDamageEvent -= Instance_OnBaseClassTakeDamageEvent;
        SpecialObjects[0].SetActive(false);
    }

    public void SetTileObject(TileObject tileObj)
    {
        // The only way to assign mTileObject, whose setter is private.
        mTileObject = tileObj;
    }
    
}
