using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The combat loop. An encounter starts a fight: the party and the enemies are put on the grid,
/// the turn order of the round is built from speed, and each fighter in turn starts, acts and
/// ends its turn until one side is down. The engine also holds the queued ability, the combat
/// state of the player's input, line of sight, the end-of-round blocks and the combat UI links.
/// </summary>
public class CombatEngineTIO : InputHandlerBase
{
    /// <summary>
    /// One place in the turn order of the round.
    /// </summary>
    public class TurnOrderEntry
    {
        public BaseClass character;
        public int initiative;

        public TurnOrderEntry(BaseClass c, int init)
        {
            character = c;
            initiative = init;
        }
    }

    private static CombatEngineTIO _instance;
    public static CombatEngineTIO Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CombatEngineTIO>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Set while a death animation plays; the next turn waits for it.
    /// </summary>
    public static bool WaitingOnDeathAnim = false;

    /// <summary>
    /// Longest a death animation plays, in seconds.
    /// </summary>
    private const float MAX_DEATH_ANIM_TIME = 3f;

    public CellGrid CellGrid;
    /// <summary>
    /// Parent of the combat UI; its CanvasGroup hides and shows it.
    /// </summary>
    public Transform CombatUi;
    public SkillbarUI SkillBarUiObject;
    /// <summary>
    /// Full-screen sprite used for the dramatic death fade.
    /// </summary>
    public SpriteRenderer ScreenCover;
    /// <summary>
    /// Material of the white flash at the start of a turn.
    /// </summary>
    public Material OverlayMaterial;
    public CanvasGroup[] CanvasGroupsToShowHideWhenUiHidden;
    public TMPro.TextMeshProUGUI ExtraInfoText;

    public List<CombatGridObstacle> CombatObstacles = new List<CombatGridObstacle>();
    /// <summary>
    /// Fighters that moved this round; they cannot move again until the next round.
    /// </summary>
    public List<BaseClass> MovedThisRound = new List<BaseClass>();

    public bool IsCombatActive { get; private set; }
    public CombatState CurrentCombatState { get; private set; }
    public BaseSkill QueuedAbility { get; private set; }
    /// <summary>
    /// Rounds fought in the current combat; the first round is 1.
    /// </summary>
    public int NumRounds { get; private set; }

    /// <summary>
    /// The party starts on the left of the grid and the enemies on the right, or the reverse.
    /// </summary>
    public bool StartCombatOnLeft = true;
    /// <summary>
    /// The party is placed by the player before the first round. Yarn's SkipDeployment clears it
    /// for one combat.
    /// </summary>
    public bool DeploymentEnabled = true;
    public bool IsBossEncounter = false;
    public bool IsForcedTutorialActive = false;
    /// <summary>
    /// "WeAmbushed" lets the party act first in the first round, "WasAmbushed" the enemies; used
    /// once, by the next combat.
    /// </summary>
    public string ForcingAmbush = string.Empty;
    /// <summary>
    /// This fighter takes the next turn, ahead of the order; cleared once used.
    /// </summary>
    public BaseClass ForceToFrontOfOrder = null;

    public bool IsCurrentTurnAlly
    {
        get { return mCurrentCharacter != null && mCurrentCharacter.IsGoodGuy; }
    }

    private CombatEncounter mEncounter;
    private List<BaseEnemy> mEnemies = new List<BaseEnemy>();
    private List<BaseClass> mParty = new List<BaseClass>();
    private List<TurnOrderEntry> mTurnOrder = new List<TurnOrderEntry>();
    private int mTurnIndex = -1;
    private BaseClass mCurrentCharacter;
    /// <summary>
    /// Fighters who waited; they open the next round.
    /// </summary>
    private List<BaseClass> mFrontOfNextRound = new List<BaseClass>();
    private Dictionary<ShortGuid, string> mEndOfRoundBlocks = new Dictionary<ShortGuid, string>();
    private Dictionary<BaseClass, int> mChannelingTurns = new Dictionary<BaseClass, int>();
    private List<Cell> mCellsOutOfSight = new List<Cell>();
    private bool mTurnChangeInProgress = false;
    private bool mForcedAbilityPending = false;
    private BaseClass mLastTargettedCharacter;
    private PlayerTeamStatsUI mPlayerTeamStats;
    private PlayerTeamStatsUI mEnemyTeamStats;
    private NaiveAiPlayer mAiPlayer = new NaiveAiPlayer();
    private Coroutine mExtraInfoRoutine;
    private Cell mHoveredCell;

    /// <summary>
    /// The right-click chords of a developer build, while a fight runs.
    /// </summary>
    private static readonly TioInputAction[] DebugActions = { TioInputAction.DEBUG_GIVE_SPIRIT, TioInputAction.DEBUG_GIVE_FOCUS,
        TioInputAction.DEBUG_KILL_UNIT, TioInputAction.DEBUG_GIVE_SPEED, TioInputAction.DEBUG_CHANGE_FACING_DIR, TioInputAction.DEBUG_MOVE_CHARACTER };

    void Awake()
    {
        _instance = this;
    }

    protected override void OnDisable()
    {
        // Inputs are registered only while a fight runs.
        if (Inputs.Count > 0)
        {
            base.OnDisable();
        }
    }

    private void OnMouseOverCombatCell(Cell cell)
    {
        mHoveredCell = cell;
    }

    /// <summary>
    /// A debug chord acts on the fighter on the hovered cell, or else on the fighter whose turn
    /// it is; the move chord puts the fighter whose turn it is on the hovered free cell.
    /// </summary>
    private bool HandleDebugInput(TioInputAction action, float inputValue)
    {
        Unit hovered = mHoveredCell != null ? CellGrid.GetUnitOfCell(mHoveredCell) : null;
        BaseClass target = hovered != null ? hovered.CharacterClass : mCurrentCharacter;
        if (inputValue == 0f || target == null || !IsCombatActive)
        {
            return false;
        }
        switch (action)
        {
            case TioInputAction.DEBUG_GIVE_SPIRIT:
                target.ModifySpirit(100);
                break;
            case TioInputAction.DEBUG_GIVE_FOCUS:
                target.ModifyFocus(100);
                break;
            case TioInputAction.DEBUG_KILL_UNIT:
                target.TakeDamage(null, DamageType.CRUSHING, 100000f, null, false);
                break;
            case TioInputAction.DEBUG_GIVE_SPEED:
                target.AddSubStatMod(CharacterEnums.CharacterSubStats.SPD, new StatMod(99, 10f));
                break;
            case TioInputAction.DEBUG_CHANGE_FACING_DIR:
                target.StageObject.SetFacing(!target.StageObject.IsFacingRight);
                break;
            case TioInputAction.DEBUG_MOVE_CHARACTER:
                if (mCurrentCharacter == null || mHoveredCell == null || mHoveredCell.IsTaken || !mHoveredCell.ValidHexInCombat)
                {
                    return false;
                }
                Unit unit = mCurrentCharacter.StageObject.CharacterUnit;
                unit.Cell.IsTaken = false;
                unit.Cell = mHoveredCell;
                mHoveredCell.IsTaken = true;
                unit.transform.position = mHoveredCell.transform.position;
                break;
        }
        UpdatePlayerStatsUI(target);
        return true;
    }

    #region Start of combat

    /// <summary>
    /// Starts a fight against the enemies of encounter, on the next frame, so that whoever set
    /// up the fight can still say where the party gathers (CustomUnitGenerator.PlayerPosOverride).
    /// The grid must be set up. Party members stand on the cells nearest to their spots; enemies
    /// whose places the encounter does not set itself are put on the far side. With
    /// useDeployment and deployment enabled the player places the party first, otherwise the
    /// first round starts at once.
    /// </summary>
    public void StartCombat(CombatEncounter encounter, bool startOnLeft, bool useDeployment)
    {
        mEncounter = encounter;
        StartCombatOnLeft = startOnLeft;
        StartCoroutine(_startCombat(encounter, startOnLeft, useDeployment));
    }

    private IEnumerator _startCombat(CombatEncounter encounter, bool startOnLeft, bool useDeployment)
    {
        yield return null;

        NumRounds = 0;
        MovedThisRound = new List<BaseClass>();
        mFrontOfNextRound = new List<BaseClass>();
        mEndOfRoundBlocks = new Dictionary<ShortGuid, string>();
        mChannelingTurns = new Dictionary<BaseClass, int>();
        mTurnOrder = new List<TurnOrderEntry>();
        mTurnIndex = -1;
        mCurrentCharacter = null;
        QueuedAbility = null;
        WaitingOnDeathAnim = false;

        CellGrid.gameObject.SetActive(true);
        if (!CellGrid.IsCellGridSetup)
        {
            CellGrid.CheckIfGridSetup();
        }
        CellGrid.PostInit(true);

        mParty = new List<BaseClass>(PartyManager.Instance.GetCurrentAliveParty());
        mEnemies = new List<BaseEnemy>(encounter.mEnemies);
        // The stage's pickups lie on the cells under them.
        foreach (CombatGridCollectable pickup in FindObjectsOfType<CombatGridCollectable>())
        {
            pickup.SetHex(CellGrid.GetClosestCellToPosition(pickup.transform.position) as MyHexagon);
        }

        CustomUnitGenerator.PlaceParty(CellGrid, mParty, startOnLeft);
        if (!encounter.CustomEnemyPositions)
        {
            CustomUnitGenerator.PlaceEnemies(CellGrid, mEnemies, startOnLeft);
        }

        foreach (BaseClass member in mParty)
        {
            AddToGrid(member, 0);
        }
        foreach (BaseEnemy enemy in mEnemies)
        {
            AddToGrid(enemy, 1);
        }

        IsCombatActive = true;
        // The fight's view: the escape menu waits while an action plays out (SystemsManager.GetCanExitCleanly).
        GameSceneManager.Instance.CurrentWorldState = WorldState.COMBAT_VIEW;
        StateManager.Instance.ChangeGameState(GameState.Combat);
        EventManager.Instance.TriggerCombatStart();
        if (ConsoleInitializer.mAllowDebuggerConsole && Inputs.Count == 0)
        {
            foreach (TioInputAction action in DebugActions)
            {
                Inputs.Add(TioInputManager.Instance.RegisterInput(action, HandleDebugInput, this));
            }
            EventManager.Instance.OnMouseOverCombatCell += OnMouseOverCombatCell;
        }

        foreach (BaseClass c in GetCharacters())
        {
            c.StartNewCombatEncounter();
        }

        if (PlayerTeamStats != null)
        {
            PlayerTeamStats.SetPlayers(mParty, 0.5f);
        }
        if (EnemyTeamStats != null)
        {
            EnemyTeamStats.SetPlayers(mEnemies.Cast<BaseClass>().ToList(), 0.5f);
        }
        if (CombatUi != null && CombatUi.GetComponent<CanvasGroup>() != null)
        {
            CombatUi.GetComponent<CanvasGroup>().alpha = 1;
        }

        if (useDeployment && DeploymentEnabled)
        {
            SetCombatState(CombatState.WAITING);
            CellGrid.CellGridState = new CellGridStateDeploymentPhase(CellGrid);
        }
        else
        {
            StartNewRound();
        }
        // Skipping deployment applies to one combat only.
        DeploymentEnabled = true;
    }

    /// <summary>
    /// Puts a fighter's unit on the grid for side playerNumber (0 party, 1 enemies). A fighter
    /// whose unit has no cell yet gets the free cell nearest to it.
    /// </summary>
    private void AddToGrid(BaseClass character, int playerNumber)
    {
        Unit unit = character.StageObject.CharacterUnit;
        unit.SetCharacterClassObject(character);
        unit.PlayerNumber = playerNumber;
        // Enemies placed by the encounter get their cells from it once the fight has begun.
        bool placedByEncounter = playerNumber == 1 && mEncounter != null && mEncounter.CustomEnemyPositions;
        if (unit.Cell == null && !placedByEncounter)
        {
            Cell cell = CellGrid.GetClosestCellToPosition(unit.transform.position, true);
            unit.Cell = cell;
            cell.IsTaken = true;
            unit.transform.position = cell.transform.position;
        }
        unit.Initialize();
        CellGrid.AddUnit(unit);
        if (unit.Cell != null)
        {
            EventManager.Instance.TriggerOnEnterCombatCellEvent(unit.Cell, character);
        }
    }

    /// <summary>
    /// The player has placed the party; the first round begins.
    /// </summary>
    public void FinishedDeployment()
    {
        CellGrid.CellGridState = new CellGridStateWaitingForInput(CellGrid, null);
        foreach (Cell c in CellGrid.Cells)
        {
            c.UnMark();
        }
        StartNewRound();
    }

    /// <summary>
    /// Moves the grid under the current dungeon tile, at the tile's grid offset.
    /// </summary>
    public void PositionCellGrid()
    {
        DungeonTile tile = TioDungeons.Instance.CurrentTile;
        CellGrid.transform.position = tile.transform.position + new Vector3(tile.CellGridX, tile.CellGridY, 0f);
        // The stage's obstacle generators put their obstacles on the grid laid under it.
        foreach (CustomObstacleGenerator generator in tile.GetComponentsInChildren<CustomObstacleGenerator>())
        {
            generator.CellGrid = CellGrid;
        }
    }

    /// <summary>
    /// Puts a new enemy into the running combat on cell (or the free cell nearest to it) and
    /// gives it a place at the end of the turn order. Returns the enemy.
    /// </summary>
    public BaseEnemy AddEnemyToCurrentEncounter(EnemyIds id, Cell cell)
    {
        BaseEnemy enemy = mEncounter != null ? mEncounter.SpawnEnemy(id) : CombatEncounter.CreateEnemy(id, CellGrid.transform.parent);
        if (cell == null || cell.IsTaken || !cell.ValidHexInCombat)
        {
            cell = CellGrid.GetClosestCellToPosition(cell != null ? cell.transform.position : Vector3.zero, true);
        }
        Unit unit = enemy.StageObject.CharacterUnit;
        unit.Cell = cell;
        cell.IsTaken = true;
        unit.transform.position = cell.transform.position;
        enemy.StageObject.SetFacing(!StartCombatOnLeft);

        mEnemies.Add(enemy);
        AddToGrid(enemy, 1);
        enemy.StartNewCombatEncounter();
        if (EnemyTeamStats != null)
        {
            EnemyTeamStats.AddPlayer(enemy);
        }
        mTurnOrder.Add(new TurnOrderEntry(enemy, enemy.GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPD)));
        RefreshTurnOrderUi();
        return enemy;
    }

    #endregion

    #region Turn order

    public List<TurnOrderEntry> GetTurnOrder()
    {
        return mTurnOrder;
    }

    public BaseClass GetCurrentCharactersTurn()
    {
        return mCurrentCharacter;
    }

    /// <summary>
    /// Every fighter in the combat: the party first, then the enemies.
    /// </summary>
    public List<BaseClass> GetCharacters()
    {
        List<BaseClass> all = new List<BaseClass>(mParty);
        all.AddRange(mEnemies.Cast<BaseClass>());
        return all;
    }

    public List<BaseEnemy> GetEnemies()
    {
        return mEnemies;
    }

    public BaseEnemy GetEnemyByStageObject(GameObject obj)
    {
        return mEnemies.Find(e => e.StageObject != null && e.StageObject.gameObject == obj);
    }

    /// <summary>
    /// The party member or enemy whose stage object is obj, or null.
    /// </summary>
    public BaseClass GetCharacterClassFromObject(GameObject obj)
    {
        BaseClass c = PartyManager.Instance.GetClassByStageObject(obj);
        if (c == null)
        {
            c = GetEnemyByStageObject(obj);
        }
        return c;
    }

    /// <summary>
    /// The order of a new round: fastest first. Ties keep the party ahead, as does an ambush by
    /// the party in the first round; an ambush on the party puts the enemies first. Fighters who
    /// waited last round open the round.
    /// </summary>
    private void BuildTurnOrder()
    {
        List<BaseClass> fighters = GetCharacters().FindAll(c => c.IsAlive);
        List<TurnOrderEntry> order = new List<TurnOrderEntry>();
        for (int i = 0; i < fighters.Count; i++)
        {
            order.Add(new TurnOrderEntry(fighters[i], fighters[i].GetCurrentSubStat(CharacterEnums.CharacterSubStats.SPD)));
        }
        // OrderBy is stable, so equal speeds keep the party-first listing.
        order = order.OrderByDescending(e => e.initiative).ToList();

        if (NumRounds == 1 && ForcingAmbush != string.Empty)
        {
            bool partyFirst = ForcingAmbush == "WeAmbushed";
            order = order.OrderBy(e => e.character.IsGoodGuy == partyFirst ? 0 : 1).ToList();
            ForcingAmbush = string.Empty;
        }

        for (int i = mFrontOfNextRound.Count - 1; i >= 0; i--)
        {
            TurnOrderEntry entry = order.Find(e => e.character == mFrontOfNextRound[i]);
            if (entry != null)
            {
                order.Remove(entry);
                order.Insert(0, entry);
            }
        }
        mFrontOfNextRound = new List<BaseClass>();

        mTurnOrder = order;
        mTurnIndex = -1;
    }

    /// <summary>
    /// Wait: the fighter opens the next round.
    /// </summary>
    public void AddToFrontOfTurnOrder(BaseClass character)
    {
        if (!mFrontOfNextRound.Contains(character))
        {
            mFrontOfNextRound.Add(character);
        }
    }

    /// <summary>
    /// Debug: the rest of this round follows the given names (first-last names or class names);
    /// fighters not named keep their order after them.
    /// </summary>
    public void DebugForceTurnOrder(string[] names)
    {
        List<TurnOrderEntry> rest = mTurnOrder.Skip(mTurnIndex + 1).ToList();
        List<TurnOrderEntry> ordered = new List<TurnOrderEntry>();
        foreach (string n in names)
        {
            string name = n.Trim();
            TurnOrderEntry entry = rest.Find(e => string.Equals(e.character.CharacterInfo.FirstLastName, name, System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(e.character.ClassName, name, System.StringComparison.OrdinalIgnoreCase));
            if (entry != null)
            {
                rest.Remove(entry);
                ordered.Add(entry);
            }
        }
        ordered.AddRange(rest);
        mTurnOrder = mTurnOrder.Take(mTurnIndex + 1).Concat(ordered).ToList();
        RefreshTurnOrderUi();
    }

    private void StartNewRound()
    {
        NumRounds++;
        MovedThisRound = new List<BaseClass>();
        BuildTurnOrder();
        foreach (TurnOrderEntry e in mTurnOrder)
        {
            e.character.StartNewCombatRound();
            // The round's spirit shows on the panels.
            UpdatePlayerStatsUI(e.character);
        }
        EventManager.Instance.TriggerStartOfNewRound();
        StartNextTurn();
    }

    /// <summary>
    /// Ends the turn of the current fighter and gives the next fighter its turn. A fight with one
    /// side down ends instead. The next turn waits for death animations and end-of-round blocks.
    /// </summary>
    public void GoToNextTurn()
    {
        if (!IsCombatActive || mTurnChangeInProgress)
        {
            return;
        }
        mTurnChangeInProgress = true;

        SetQueuedAbility(null);
        ClearLineOfSightObjects();
        UpdateTargetUI(null);

        BaseClass ending = mCurrentCharacter;
        if (ending != null)
        {
            ending.EndOfTurn();
            if (ending.StageObject != null && ending.StageObject.CharacterUnit != null && ending.IsAlive)
            {
                ending.StageObject.CharacterUnit.OnTurnEnd();
            }
            EventManager.Instance.TriggerEndOfTurnCombat(ending);
        }
        CellGrid.ClearCells();

        if (CheckForEndOfCombat())
        {
            mTurnChangeInProgress = false;
            return;
        }

        StartCoroutine(_goToNextTurn());
    }

    private IEnumerator _goToNextTurn()
    {
        // The death animation reports its end; it lasts at most MAX_DEATH_ANIM_TIME.
        float deathWait = MAX_DEATH_ANIM_TIME;
        while ((WaitingOnDeathAnim && deathWait > 0f) || mEndOfRoundBlocks.Count > 0)
        {
            if (WaitingOnDeathAnim)
            {
                deathWait -= Time.deltaTime;
            }
            yield return null;
        }
        WaitingOnDeathAnim = false;
        mTurnChangeInProgress = false;

        // Blocks may have ended the fight meanwhile (damage over time).
        if (CheckForEndOfCombat())
        {
            yield break;
        }
        StartNextTurn();
    }

    private void StartNextTurn()
    {
        BaseClass next = null;
        if (ForceToFrontOfOrder != null && ForceToFrontOfOrder.IsAlive)
        {
            next = ForceToFrontOfOrder;
            TurnOrderEntry entry = mTurnOrder.Find(e => e.character == next);
            int index = mTurnOrder.IndexOf(entry);
            // A fighter pulled forward gives up its later place this round.
            if (entry != null && index > mTurnIndex)
            {
                mTurnOrder.RemoveAt(index);
                mTurnOrder.Insert(mTurnIndex + 1, entry);
                mTurnIndex++;
            }
        }
        ForceToFrontOfOrder = null;

        while (next == null)
        {
            mTurnIndex++;
            if (mTurnIndex >= mTurnOrder.Count)
            {
                StartNewRound();
                return;
            }
            BaseClass candidate = mTurnOrder[mTurnIndex].character;
            if (candidate.IsAlive && candidate.StageObject != null)
            {
                next = candidate;
            }
        }

        StartTurn(next);
    }

    private void StartTurn(BaseClass character)
    {
        mCurrentCharacter = character;
        mForcedAbilityPending = false;
        Unit unit = character.StageObject.CharacterUnit;
        CellGrid.CurrentPlayerNumber = unit.PlayerNumber;
        SetCombatState(CombatState.WAITING);
        RefreshTurnOrderUi();
        if (PlayerTeamStats != null)
        {
            PlayerTeamStats.SetCurrentPlayer(character);
        }

        unit.OnTurnStart();
        bool endTurnEarly = character.StartCombatTurn();

        bool channeling = false;
        int turnsLeft;
        if (mChannelingTurns.TryGetValue(character, out turnsLeft))
        {
            turnsLeft--;
            if (turnsLeft > 0)
            {
                mChannelingTurns[character] = turnsLeft;
                channeling = true;
            }
            else
            {
                mChannelingTurns.Remove(character);
            }
        }

        if (mForcedAbilityPending)
        {
            // A forced ability (taunt) takes the turn and ends it when done.
            character.SkipNextCombatTurn = false;
            return;
        }

        if (endTurnEarly || character.SkipNextCombatTurn || channeling || !character.IsAlive)
        {
            if (channeling)
            {
                character.AddStatusText("Continue Channeling", StatusEffectType.POSITIVE, ResistType.NONE);
            }
            character.SkipNextCombatTurn = false;
            StartCoroutine(_skipTurn());
            return;
        }

        if (character.IsGoodGuy)
        {
            StartCoroutine(_startPlayerTurn(character));
        }
        else
        {
            CellGrid.CellGridState = new CellGridStateAiTurn(CellGrid);
            mAiPlayer.Play(character as BaseEnemy);
        }
    }

    private IEnumerator _skipTurn()
    {
        yield return new WaitForSeconds(0.5f);
        GoToNextTurn();
    }

    /// <summary>
    /// Once the turn start has played, the skill bar shows the fighter's skills and the grid
    /// shows where it can move.
    /// </summary>
    private IEnumerator _startPlayerTurn(BaseClass character)
    {
        float timeout = 3f;
        while (!character.CharacterTurnIsFullyInitialized && timeout > 0f)
        {
            timeout -= Time.deltaTime;
            yield return null;
        }
        if (mCurrentCharacter != character || !IsCombatActive)
        {
            yield break;
        }
        if (SkillBarUiObject != null)
        {
            SkillBarUiObject.SetCurrentlySelectedCharacter(character);
        }
        SetCombatState(CombatState.CHOOSE_ACTION);
        CellGrid.CellGridState = new CellGridStateUnitSelected(CellGrid, character.StageObject.CharacterUnit);
    }

    public void MovedCharacter(BaseClass character)
    {
        if (!MovedThisRound.Contains(character))
        {
            MovedThisRound.Add(character);
        }
    }

    public void RemoveMovedCharacter(BaseClass character)
    {
        MovedThisRound.Remove(character);
    }

    /// <summary>
    /// The user holds a channel for the given number of its turns; those turns are spent
    /// channeling.
    /// </summary>
    public void StartChanneling(BaseClass user, int turns)
    {
        if (turns > 0)
        {
            mChannelingTurns[user] = turns;
        }
    }

    /// <summary>
    /// The current fighter uses skill on target after delay, instead of choosing (taunt).
    /// </summary>
    public void ForceAbilityUseOnTarget(BaseSkill skill, BaseClass target, float delay)
    {
        mForcedAbilityPending = true;
        StartCoroutine(_forceAbilityUse(mCurrentCharacter, skill, target, delay));
    }

    private IEnumerator _forceAbilityUse(BaseClass user, BaseSkill skill, BaseClass target, float delay)
    {
        yield return new WaitForSeconds(delay);
        while (!user.CharacterTurnIsFullyInitialized && user.IsAlive && mCurrentCharacter == user)
        {
            yield return null;
        }
        if (mCurrentCharacter != user)
        {
            yield break;
        }
        if (skill == null || target == null || !target.IsAlive || target.StageObject == null)
        {
            GoToNextTurn();
            yield break;
        }
        SetQueuedAbility(skill);
        SetCombatState(CombatState.WAITING);
        user.DoAbility(skill.IdName, target.StageObject.CharacterUnit.Cell, false);
    }

    #endregion

    #region End of round blocks

    /// <summary>
    /// Holds back the next turn until the returned block is removed.
    /// </summary>
    public ShortGuid AddEndOfRoundBlock(string reason)
    {
        ShortGuid id = ShortGuid.NewGuid();
        mEndOfRoundBlocks[id] = reason;
        return id;
    }

    public void RemoveEndOfRoundBlock(ShortGuid id)
    {
        mEndOfRoundBlocks.Remove(id);
    }

    #endregion

    #region States and abilities

    public void SetCombatState(CombatState state)
    {
        CurrentCombatState = state;
    }

    public void SetQueuedAbility(BaseSkill skill)
    {
        QueuedAbility = skill;
    }

    /// <summary>
    /// The player chose skill index of the current fighter on the skill bar. A skill that does
    /// its own work when selected (move, wait, guard, items) is left to it; any other skill opens
    /// targeting.
    /// </summary>
    public void UseAbility(int index)
    {
        BaseClass user = mCurrentCharacter;
        if (user == null || !user.IsGoodGuy || CurrentCombatState == CombatState.WAITING)
        {
            return;
        }
        List<BaseSkill> skills = user.GetSkills();
        if (index < 0 || index >= skills.Count)
        {
            return;
        }
        BaseSkill skill = skills[index];

        // Leaving the previous targeting or movement first resets the marks it made.
        CellGrid.CellGridState = new CellGridStateWaitingForInput(CellGrid, user.StageObject.CharacterUnit);
        CellGridState stateBefore = CellGrid.CellGridState;
        SetQueuedAbility(skill);

        bool wantsTarget = skill.OnSelectedOnTaskBar(user);
        // Moving is chosen on the grid, not aimed like a skill.
        if (!wantsTarget || skill.CurrentSkillTypeClassification == SkillTypeClassification.MOVE
            || mCurrentCharacter != user || CellGrid.CellGridState != stateBefore || QueuedAbility != skill)
        {
            return;
        }

        SetCombatState(CombatState.CHOOSE_TARGET);
        CellGrid.CellGridState = new CellGridStateAbilitySelected(CellGrid, user.StageObject.CharacterUnit, skill);
    }

    /// <summary>
    /// Drops the queued ability; the fighter chooses again.
    /// </summary>
    public void CancelAbility()
    {
        SetQueuedAbility(null);
        SetCombatState(CombatState.CHOOSE_ACTION);
        if (mCurrentCharacter != null && mCurrentCharacter.IsGoodGuy)
        {
            CellGrid.CellGridState = new CellGridStateUnitSelected(CellGrid, mCurrentCharacter.StageObject.CharacterUnit);
        }
    }

    /// <summary>
    /// The player picked cell as the target of the queued ability: the current fighter uses it.
    /// </summary>
    public void CombatTargetSelected(Cell cell)
    {
        BaseClass user = mCurrentCharacter;
        if (user == null || QueuedAbility == null)
        {
            return;
        }
        SetCombatState(CombatState.WAITING);
        DisableAllAbilitiesOnTaskBar();
        ClearLineOfSightObjects();
        user.DoAbility(QueuedAbility.IdName, cell, true);
    }

    public void DisableAllAbilitiesOnTaskBar()
    {
        if (SkillBarUiObject != null)
        {
            SkillBarUiObject.DisableAllAbilities();
        }
    }

    /// <summary>
    /// Hovering skill index shows its area from the fighter's cell when the skill asks for it.
    /// </summary>
    public void SkillUiMouseOver(int index)
    {
        if (mCurrentCharacter == null || CurrentCombatState != CombatState.CHOOSE_ACTION)
        {
            return;
        }
        Unit unit = mCurrentCharacter.StageObject.CharacterUnit;
        mCurrentCharacter.GetSkills()[index].OnMouseOverAbilityOnTaskBar(unit, unit.Cell);
    }

    public void SkillUiMouseExit(int index)
    {
        if (mCurrentCharacter == null || CurrentCombatState != CombatState.CHOOSE_ACTION)
        {
            return;
        }
        CellGrid.RefreshAllCellStates();
    }

    // Animation events of a character without an associated skill go to the queued ability.

    public void OnAttackAnimComplete()
    {
        if (QueuedAbility != null)
        {
            QueuedAbility.OnAttackAnimComplete();
        }
        else if (mCurrentCharacter != null)
        {
            mCurrentCharacter.AbilityFinished();
        }
    }

    public void OnAttackLanded()
    {
        if (QueuedAbility != null)
        {
            QueuedAbility.PrepareDamage();
        }
    }

    public void OnCharacterVoicePlay()
    {
        if (QueuedAbility != null)
        {
            QueuedAbility.PlayCharacterVoice();
        }
    }

    public void OnPlayAudio()
    {
        if (QueuedAbility != null)
        {
            QueuedAbility.OnPlayAudio();
        }
    }

    public void OnPlayGetHitAudio()
    {
        if (QueuedAbility != null)
        {
            QueuedAbility.PlayHitLandedSound();
        }
    }

    public void OnMiscCallbackForAbility()
    {
        if (QueuedAbility != null)
        {
            QueuedAbility.MiscCallback();
        }
    }

    /// <summary>
    /// Focus and spirit of character change by the amounts the action earns.
    /// </summary>
    public void GenerateFocusAndSpirit(BaseClass character, FocusSpiritChangeAction action)
    {
        if (character == null)
        {
            return;
        }
        character.ModifyFocus(FocusAndSpiritGenAmouts.Instance.GetFocusFromAction(action));
        character.ModifySpirit(FocusAndSpiritGenAmouts.Instance.GetSpiritFromAction(action));
        UpdatePlayerStatsUI(character);
    }

    /// <summary>
    /// A hit landed on character: blood at the hit point and a hit reaction.
    /// </summary>
    public void CharacterHitByAttack(BaseClass attacker, BaseClass character, BLOOD_EFFECT amount, DamageType damageType)
    {
        if (character == null || character.StageObject == null)
        {
            return;
        }
        Transform bloodPos;
        switch (damageType)
        {
            case DamageType.PIERCING:
                bloodPos = character.StageObject.PiercingBloodPosition;
                break;
            case DamageType.CRUSHING:
                bloodPos = character.StageObject.BluntBloodPosition;
                break;
            default:
                bloodPos = character.StageObject.SlashingBloodPosition;
                break;
        }
        Vector3 pos = bloodPos != null ? bloodPos.position : character.StageObject.GetCenterOfCharacterWorldPos();
        if (character.CanBleed)
        {
            GlobalPrefabs.Instance.CreateRandomBlood(amount, pos, -1);
        }
        if (attacker != null && attacker.StageObject != null)
        {
            character.StageObject.CharacterUnit.MarkAsDefending(attacker.StageObject.CharacterUnit);
        }
    }

    /// <summary>
    /// A fighter died: it leaves the turn order and the team panel.
    /// </summary>
    public void OnCharactersDeath(BaseClass character)
    {
        mChannelingTurns.Remove(character);
        int index = mTurnOrder.FindIndex(e => e.character == character);
        if (index >= 0)
        {
            mTurnOrder.RemoveAt(index);
            if (index <= mTurnIndex)
            {
                mTurnIndex--;
            }
        }
        if (character.IsGoodGuy)
        {
            mParty.Remove(character);
            if (PlayerTeamStats != null)
            {
                PlayerTeamStats.RemovePlayer(character);
            }
        }
        else
        {
            mEnemies.Remove(character as BaseEnemy);
            if (EnemyTeamStats != null)
            {
                EnemyTeamStats.RemovePlayer(character);
            }
        }
        RefreshTurnOrderUi();
    }

    /// <summary>
    /// After a move, each fighter's flanked flag is brought up to date.
    /// </summary>
    public void CheckIfCharactersAreFlanked()
    {
        foreach (BaseClass c in GetCharacters())
        {
            if (c.IsAlive && c.StageObject != null && c.StageObject.Cell != null)
            {
                c.StageObject.IsFlanked = Hexagon.CheckIfFlanked(c);
            }
        }
    }

    #endregion

    #region Line of sight

    /// <summary>
    /// Removes from cells those the skill's caster cannot see. A cell is hidden when a cell on
    /// the straight line to it (not the caster's or the target's own) holds a full obstruction,
    /// or, unless only full blocks count, any obstruction: obstacles block fully, fighters
    /// partly.
    /// </summary>
    public void CalculateLineOfSight(BaseSkill skill, ref List<Cell> cells)
    {
        ClearLineOfSightObjects();
        Cell origin = skill.Caster.StageObject.Cell;
        Vector2 start = origin.transform.position;
        List<Cell> visible = new List<Cell>();
        foreach (Cell target in cells)
        {
            Vector2 end = target.transform.position;
            bool blocked = false;
            foreach (Cell between in CellGrid.Cells)
            {
                if (between == origin || between == target || !between.IsTaken || !between.ValidHexInCombat)
                {
                    continue;
                }
                if (DistanceToSegment(between.transform.position, start, end) >= CellGrid.WIDTH_OF_CELL * 0.5f)
                {
                    continue;
                }
                ObstructionTypeEnum obstruction = GetObstruction(between);
                if (obstruction == ObstructionTypeEnum.FULL || (obstruction == ObstructionTypeEnum.PARTIAL && skill.RequiresLineOfSight == LineOfSightType.LOS_REQUIRED))
                {
                    blocked = true;
                    break;
                }
            }
            if (blocked)
            {
                mCellsOutOfSight.Add(target);
            }
            else
            {
                visible.Add(target);
            }
        }
        cells = visible;
    }

    private ObstructionTypeEnum GetObstruction(Cell cell)
    {
        MyHexagon hex = cell as MyHexagon;
        if (hex != null && hex.Obstacle != null)
        {
            return hex.Obstacle.ObstructionType;
        }
        Unit unit = CellGrid.GetUnitOfCell(cell);
        if (unit != null)
        {
            return unit.ObstructionType;
        }
        return ObstructionTypeEnum.NONE;
    }

    private static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
    {
        Vector2 ab = b - a;
        float lengthSq = ab.sqrMagnitude;
        if (lengthSq == 0f)
        {
            return Vector2.Distance(p, a);
        }
        // Only points beside the segment count as lying between its ends.
        float t = Vector2.Dot(p - a, ab) / lengthSq;
        if (t <= 0f || t >= 1f)
        {
            return float.MaxValue;
        }
        return Vector2.Distance(p, a + ab * t);
    }

    public void ClearLineOfSightObjects()
    {
        mCellsOutOfSight = new List<Cell>();
    }

    #endregion

    #region UI

    private PlayerTeamStatsUI PlayerTeamStats
    {
        get
        {
            if (mPlayerTeamStats == null)
            {
                GameObject go = GameObject.Find("Canvas/CombatUIOther/PlayerTeamStats");
                if (go != null)
                {
                    mPlayerTeamStats = go.GetComponent<PlayerTeamStatsUI>();
                }
            }
            return mPlayerTeamStats;
        }
    }

    private PlayerTeamStatsUI EnemyTeamStats
    {
        get
        {
            if (mEnemyTeamStats == null)
            {
                GameObject go = GameObject.Find("Canvas/CombatUIOther/EnemyTeamStats");
                if (go != null)
                {
                    mEnemyTeamStats = go.GetComponent<EnemyTeamStatsUI>();
                }
            }
            return mEnemyTeamStats;
        }
    }

    /// <summary>
    /// The stats panel of character: the party panel for a good guy, the enemy panel otherwise.
    /// </summary>
    public PlayerStatsUI GetPlayerStatsUI(BaseClass character)
    {
        PlayerTeamStatsUI team = character.IsGoodGuy ? PlayerTeamStats : EnemyTeamStats;
        return team != null ? team.GetPlayerStatsUI(character) : null;
    }

    /// <summary>
    /// Brings the health, spirit and focus shown for character up to date.
    /// </summary>
    public void UpdatePlayerStatsUI(BaseClass character)
    {
        PlayerTeamStatsUI team = character.IsGoodGuy ? PlayerTeamStats : EnemyTeamStats;
        if (team != null)
        {
            team.UpdatePlayerInfo(character);
        }
    }

    /// <summary>
    /// Shows on the panels what skill would do to the affected fighters.
    /// </summary>
    public void UpdateTargetDetailsUI(BaseClass caster, List<BaseClass> affected, BaseSkill skill)
    {
        UpdateTargetUI(null);
        if (PlayerTeamStats != null)
        {
            PlayerTeamStats.ShowTargetInfo(caster, skill, affected);
        }
        if (EnemyTeamStats != null)
        {
            EnemyTeamStats.ShowTargetInfo(caster, skill, affected);
        }
    }

    /// <summary>
    /// Shows target details for target, or hides them all with null.
    /// </summary>
    public void UpdateTargetUI(BaseClass target)
    {
        if (target == null)
        {
            if (PlayerTeamStats != null)
            {
                PlayerTeamStats.HideTargetInfo();
            }
            if (EnemyTeamStats != null)
            {
                EnemyTeamStats.HideTargetInfo();
            }
        }
        else if (mCurrentCharacter != null && QueuedAbility != null)
        {
            UpdateTargetDetailsUI(mCurrentCharacter, new List<BaseClass> { target }, QueuedAbility);
        }
    }

    /// <summary>
    /// A panel is hovered (character) or left (null): the character is announced as targetted,
    /// with the queued ability's effect on it while choosing a target.
    /// </summary>
    public void ShowTargettingUi(BaseClass character)
    {
        if (character != null)
        {
            mLastTargettedCharacter = character;
            EventManager.Instance.TriggerCharacterTargetted(character, true);
            if (CurrentCombatState == CombatState.CHOOSE_TARGET)
            {
                UpdateTargetUI(character);
            }
        }
        else
        {
            if (mLastTargettedCharacter != null)
            {
                EventManager.Instance.TriggerCharacterTargetted(mLastTargettedCharacter, false);
            }
            mLastTargettedCharacter = null;
            UpdateTargetUI(null);
        }
    }

    /// <summary>
    /// Shows text (an enemy's ability name) for two seconds.
    /// </summary>
    public void SetExtraInfoText(string text)
    {
        if (ExtraInfoText == null)
        {
            return;
        }
        if (mExtraInfoRoutine != null)
        {
            StopCoroutine(mExtraInfoRoutine);
        }
        ExtraInfoText.SetText(text);
        mExtraInfoRoutine = StartCoroutine(_clearExtraInfoText());
    }

    private IEnumerator _clearExtraInfoText()
    {
        yield return new WaitForSeconds(2f);
        ExtraInfoText.SetText(string.Empty);
    }

    /// <summary>
    /// The camera follows the fighter whose turn it is.
    /// </summary>
    public Transform GetCombatFocusTransform()
    {
        if (mCurrentCharacter == null || mCurrentCharacter.StageObject == null)
        {
            return null;
        }
        return mCurrentCharacter.StageObject.transform;
    }

    private void RefreshTurnOrderUi()
    {
        GameObject go = GameObject.FindGameObjectWithTag("TurnOrder");
        if (go == null)
        {
            return;
        }
        List<BaseClass> upcoming = new List<BaseClass>();
        for (int i = Mathf.Max(0, mTurnIndex); i < mTurnOrder.Count; i++)
        {
            upcoming.Add(mTurnOrder[i].character);
        }
        go.GetComponent<TurnOrderUI>().SetTurnOrder(upcoming, mCurrentCharacter);
    }

    #endregion

    #region End of combat

    /// <summary>
    /// Ends the fight when a side is down: no enemy left is a victory, no party member left a
    /// defeat. True when the fight ended.
    /// </summary>
    private bool CheckForEndOfCombat()
    {
        if (!IsCombatActive)
        {
            return true;
        }
        if (!mEnemies.Exists(e => e.IsAlive))
        {
            EndCombat(EndOfCombatReason.VICTORY);
            return true;
        }
        if (!mParty.Exists(p => p.IsAlive))
        {
            EndCombat(EndOfCombatReason.DEFEAT);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The party runs from the fight and pays for it in spirit.
    /// </summary>
    public void FleeFromCombat()
    {
        foreach (BaseClass member in mParty)
        {
            GenerateFocusAndSpirit(member, FocusSpiritChangeAction.RUNNING_AWAY_FROM_BATTLE);
        }
        EndCombat(EndOfCombatReason.RUN);
    }

    private void EndCombat(EndOfCombatReason reason)
    {
        if (!IsCombatActive)
        {
            return;
        }
        IsCombatActive = false;
        GameSceneManager.Instance.CurrentWorldState = WorldState.DUNGEON;
        StopAllCoroutines();
        mTurnChangeInProgress = false;
        SetQueuedAbility(null);
        SetCombatState(CombatState.WAITING);
        CellGrid.CellGridState = new CellGridStateGameOver(CellGrid);
        CellGrid.ClearCells();
        foreach (Cell c in CellGrid.Cells)
        {
            c.UnMark();
        }

        if (mCurrentCharacter != null && mCurrentCharacter.StageObject != null && mCurrentCharacter.IsAlive)
        {
            mCurrentCharacter.StageObject.CharacterUnit.OnTurnEnd();
        }
        mCurrentCharacter = null;
        ClearLineOfSightObjects();

        foreach (BaseClass member in PartyManager.Instance.GetCurrentAliveParty())
        {
            if (reason == EndOfCombatReason.VICTORY)
            {
                GenerateFocusAndSpirit(member, FocusSpiritChangeAction.WINNING_BATTLE);
            }
            member.EndCombat();
            if (member.StageObject != null)
            {
                member.StageObject.CharacterUnit.Cell = null;
            }
        }
        foreach (Unit unit in new List<Unit>(CellGrid.Units))
        {
            CellGrid.RemoveUnit(unit);
        }
        // The turn-order strip empties.
        mTurnOrder = new List<TurnOrderEntry>();
        RefreshTurnOrderUi();

        StateManager.Instance.ChangeGameState(GameState.EndOfCombat);
        RemoveRegisteredInputs();
        EventManager.Instance.OnMouseOverCombatCell -= OnMouseOverCombatCell;
        mHoveredCell = null;
        EventManager.Instance.TriggerCombatEnd(reason);

        if (reason == EndOfCombatReason.VICTORY && mEncounter != null)
        {
            GameObject ui = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dungeon/Combat/PostCombatUI.prefab"), CombatUi);
            ui.GetComponent<PostCombatUI>().SetEncounter(mEncounter);
        }
        // The party that ran is back on the tile; a beaten party's expedition is over.
        else if (reason == EndOfCombatReason.RUN)
        {
            TioDungeons.Instance.ShowTileView();
        }
        else if (reason == EndOfCombatReason.DEFEAT)
        {
            ExitDungeonUi.SpawnExpeditionSummary();
        }
    }

    /// <summary>
    /// The tile view is back after a fight: what is left of it is taken down.
    /// </summary>
    public void OnCombatVisualsHidden()
    {
        foreach (BaseEnemy enemy in mEnemies)
        {
            enemy.DestroyStageObject();
        }
        mEnemies = new List<BaseEnemy>();
        mParty = new List<BaseClass>();
        mTurnOrder = new List<TurnOrderEntry>();
        if (mEncounter != null)
        {
            Destroy(mEncounter.gameObject);
            mEncounter = null;
        }
        CellGrid.IsCellGridSetup = false;
        CellGrid.gameObject.SetActive(false);
    }

    #endregion
}
