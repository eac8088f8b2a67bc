/*
 * Central publish-and-subscribe hub for game state, combat, dungeon, dialogue and UI, guild and
 * quest, and world happenings. Code reaches the single manager through the lazy Instance property,
 * which finds or creates the manager, and Awake keeps it alive across scene loads. Handlers run
 * synchronously inside the Trigger call, so anything a listener writes is visible to the caller as
 * soon as the trigger returns. One combat event is private and is joined through add and remove
 * methods instead of +=.
 */
using UnityEngine;

/// <summary>
/// The game's event bus. Each Trigger method raises the event of the same name; a trigger that
/// nobody listens to does nothing. Listeners subscribe with += and must remove themselves with -=
/// (the bus keeps a reference to every handler until then).
/// </summary>
public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Cached reference. After the manager is destroyed it still points at the destroyed object,
    /// which Unity's == treats as null but ReferenceEquals does not.
    /// </summary>
    private static EventManager _instance;

    /// <summary>
    /// Lazily finds the manager in the scene. If none exists, it instantiates the Global prefab,
    /// unless the game is shutting down; during shutdown it keeps answering with the destroyed
    /// manager, so handlers can still unsubscribe from it.
    /// </summary>
    public static EventManager Instance
    {
        get
        {
            // ReferenceEquals tells a never-set field apart from a destroyed manager. A never-set
            // field always leads to a search. A destroyed one leads to a search only outside
            // shutdown. During ShuttingDown with a destroyed manager, both tests fail and the
            // stale object is returned as it is.
            if (_instance == null && (ReferenceEquals(_instance, null) || StateManager.Instance.CurrentGameState != GameState.ShuttingDown))
            {
                // FindObjectOfType returns only active, loaded objects, so a disabled manager in
                // the scene is not found and a new one may be created.
                _instance = FindObjectOfType(typeof(EventManager)) as EventManager;
                // Checked again because the state can be ShuttingDown while the field was never
                // set; in that case a failed search leaves the property returning null instead of
                // creating a manager.
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    // The prefab's EventManager becomes the instance. Instantiate runs Awake on
                    // active components, so an active manager is already marked to survive scene
                    // loads before this getter returns.
                    GameObject obj = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = obj.GetComponent<EventManager>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// The Global object this sits on, with every manager on it, is kept across scene loads; only
    /// Loader's restart flow destroys it.
    /// </summary>
    public void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    #region GAME_STATE

    public delegate void GameStateChanged(GameState oldState, GameState newState);
    public event GameStateChanged OnGameStateChanged;

    /// <summary>
    /// Both states are passed, so a listener can react to one particular transition without storing
    /// the previous state itself.
    /// </summary>
    public void TriggerGameStateChanged(GameState oldState, GameState newState)
    {
        // An event with no handlers is null, and invoking it would throw a NullReferenceException;
        // every trigger below guards against this in the same way.
        if (OnGameStateChanged != null)
        {
            // Handlers run one after another in subscription order. If one throws, the later ones
            // are skipped and the exception reaches whoever called the trigger.
            OnGameStateChanged(oldState, newState);
        }
    }

    #endregion

    #region COMBAT

    public delegate void CombatStart();
    public event CombatStart OnCombatStart;

    public void TriggerCombatStart()
    {
        if (OnCombatStart != null)
        {
            OnCombatStart();
        }
    }

    public delegate void CombatEnd(EndOfCombatReason reason);
    public event CombatEnd OnCombatEnd;

    public void TriggerCombatEnd(EndOfCombatReason reason)
    {
        if (OnCombatEnd != null)
        {
            OnCombatEnd(reason);
        }
    }

    public delegate void StartOfNewRound();
    public event StartOfNewRound OnStartOfNewRound;

    public void TriggerStartOfNewRound()
    {
        if (OnStartOfNewRound != null)
        {
            OnStartOfNewRound();
        }
    }

    public delegate void StartCombatTurn(BaseClass user);
    /// <summary>
    /// Raised with the combatant whose turn is beginning. This is separate from the start-of-round
    /// event, which is raised without any combatant.
    /// </summary>
    public event StartCombatTurn OnStartCombatTurnEvent;

    public void TriggerOnStartCombatTurnEvent(BaseClass user)
    {
        if (OnStartCombatTurnEvent != null)
        {
            OnStartCombatTurnEvent(user);
        }
    }

    /// <summary>
    /// Listeners called when a combatant's turn ends, with the combatant whose turn it was.
    /// </summary>
    public delegate void EndOfTurnCombat(BaseClass user);
    /// <summary>
    /// Private, unlike the other events, so outside code can subscribe only through the add and
    /// remove methods below, and only this class can raise it.
    /// </summary>
    private event EndOfTurnCombat OnEndOfTurnCombat;

    public void AddEndOfTurnCombatListener(EndOfTurnCombat listener)
    {
        // Adding the same handler twice makes it run twice at each turn end; it must then be
        // removed as many times as it was added.
        OnEndOfTurnCombat += listener;
    }

    public void RemoveEndOfTurnCombatListener(EndOfTurnCombat listener)
    {
        // Removing a handler that was never added does nothing. With duplicates, the copy added
        // last is the one taken off.
        OnEndOfTurnCombat -= listener;
    }

    public void TriggerEndOfTurnCombat(BaseClass user)
    {
        if (OnEndOfTurnCombat != null)
        {
            // The invocation list is fixed when the call starts, so a listener that removes itself
            // during the call still runs this time.
            OnEndOfTurnCombat(user);
        }
    }

    public delegate void EnterCombatCell(Cell cell, BaseClass character);
    /// <summary>
    /// Enter and exit are separate events with the same arguments. Neither raises the other, so a
    /// listener that tracks who stands in a cell must handle both.
    /// </summary>
    public event EnterCombatCell OnEnterCombatCellEvent;

    public void TriggerOnEnterCombatCellEvent(Cell cell, BaseClass character)
    {
        if (OnEnterCombatCellEvent != null)
        {
            OnEnterCombatCellEvent(cell, character);
        }
    }

    public delegate void ExitCombatCell(Cell cell, BaseClass character);
    public event ExitCombatCell OnExitCombatCellEvent;

    public void TriggerOnExitCombatCellEvent(Cell cell, BaseClass character)
    {
        if (OnExitCombatCellEvent != null)
        {
            OnExitCombatCellEvent(cell, character);
        }
    }

    public delegate void MouseOverCombatCell(Cell cell);
    /// <summary>
    /// Paired with the mouse-exit event below, which is raised through its own trigger. Anything a
    /// listener shows on hover has to be cleared from that exit event.
    /// </summary>
    public event MouseOverCombatCell OnMouseOverCombatCell;

    public void TriggerMouseOverCombatCell(Cell cell)
    {
        if (OnMouseOverCombatCell != null)
        {
            OnMouseOverCombatCell(cell);
        }
    }

    public delegate void MouseExitCombatCell(Cell cell);
    public event MouseExitCombatCell OnMouseExitCombatCell;

    public void TriggerMouseExitCombatCell(Cell cell)
    {
        if (OnMouseExitCombatCell != null)
        {
            OnMouseExitCombatCell(cell);
        }
    }

    public delegate void EffectTileAdded(Cell cell);
    public event EffectTileAdded OnEffectTileAdded;

    public void TriggerEffectTileAdded(Cell cell)
    {
        if (OnEffectTileAdded != null)
        {
            OnEffectTileAdded(cell);
        }
    }

    public delegate void CastElementTypeOnCell(Cell cell, ElementType element);
    public event CastElementTypeOnCell OnCastElementTypeOnCell;

    public void TriggerCastElementTypeOnCell(Cell cell, ElementType element)
    {
        if (OnCastElementTypeOnCell != null)
        {
            OnCastElementTypeOnCell(cell, element);
        }
    }

    public delegate void AbilitySelectedOnTaskBar(BaseSkill skill);
    public event AbilitySelectedOnTaskBar OnAbilitySelectedOnTaskBar;

    public void TriggerAbilitySelectedOnTaskBar(BaseSkill skill)
    {
        if (OnAbilitySelectedOnTaskBar != null)
        {
            OnAbilitySelectedOnTaskBar(skill);
        }
    }

    public delegate void CharacterTargetted(BaseClass character, bool show);
    public event CharacterTargetted OnCharacterTargetted;

    public void TriggerCharacterTargetted(BaseClass character, bool show)
    {
        if (OnCharacterTargetted != null)
        {
            OnCharacterTargetted(character, show);
        }
    }

    /// <summary>
    /// Damage handlers may add to BaseClass.DmgMitigation, which the damaged character reads back
    /// right after the trigger returns.
    /// </summary>
    public delegate void BaseClassTakeDamage(BaseClass characterThatTookDamage, BaseSkill attack, float dmgAmount);
    public event BaseClassTakeDamage OnBaseClassTakeDamageEvent;

    /// <summary>
    /// Listeners run before this method returns, so any mitigation they add is already in place
    /// when the damaged character reads it back.
    /// </summary>
    public void TriggerBaseClassDamageEvent(BaseClass characterThatTookDamage, BaseSkill attack, float dmgAmount)
    {
        if (OnBaseClassTakeDamageEvent != null)
        {
            OnBaseClassTakeDamageEvent(characterThatTookDamage, attack, dmgAmount);
        }
    }

    public delegate void BaseClassCheckForOvershield(BaseClass characterThatTookDamage, BaseSkill attack, float dmgAmount);
    /// <summary>
    /// Same arguments as the damage event, but raised through its own trigger. Overshield listeners
    /// run only when this trigger is called, independently of the damage listeners.
    /// </summary>
    public event BaseClassCheckForOvershield OnBaseClassCheckForOvershield;

    public void TriggerBaseClassCheckForOvershield(BaseClass characterThatTookDamage, BaseSkill attack, float dmgAmount)
    {
        if (OnBaseClassCheckForOvershield != null)
        {
            OnBaseClassCheckForOvershield(characterThatTookDamage, attack, dmgAmount);
        }
    }

    public delegate void BaseClassHpChanged(BaseClass character, float hpPercent);
    public event BaseClassHpChanged OnBaseClassHpChanged;

    public void TriggerBaseClassHpChanged(BaseClass character, float hpPercent)
    {
        if (OnBaseClassHpChanged != null)
        {
            OnBaseClassHpChanged(character, hpPercent);
        }
    }

    public delegate void TakeDamageAndSurvived(BaseClass character);
    public event TakeDamageAndSurvived OnTakeDamageAndSurvived;

    public void TriggerOnTakeDamageAndSurvived(BaseClass character)
    {
        if (OnTakeDamageAndSurvived != null)
        {
            OnTakeDamageAndSurvived(character);
        }
    }

    public delegate void CharacterKnockedOutEvent(BaseClass character);
    /// <summary>
    /// Knock-out and death are separate events. Raising one does not raise the other, so a listener
    /// interested in both must subscribe to each.
    /// </summary>
    public event CharacterKnockedOutEvent OnCharacterKnockedOutEvent;

    public void TriggerCharacterKnockedOutEvent(BaseClass character)
    {
        if (OnCharacterKnockedOutEvent != null)
        {
            OnCharacterKnockedOutEvent(character);
        }
    }

    public delegate void CharacterDiedEvent(BaseClass character);
    public event CharacterDiedEvent OnCharacterDiedEvent;

    public void TriggerCharacterDiedEvent(BaseClass character)
    {
        if (OnCharacterDiedEvent != null)
        {
            OnCharacterDiedEvent(character);
        }
    }

    #endregion

    #region DUNGEON

    public delegate void EnterNewDungeonFloor(bool isStartOfDungeon);
    public event EnterNewDungeonFloor OnEnterNewDungeonFloor;

    public void TriggerEnterNewDungeonFloor(bool isStartOfDungeon)
    {
        if (OnEnterNewDungeonFloor != null)
        {
            OnEnterNewDungeonFloor(isStartOfDungeon);
        }
    }

    public delegate void PlayerMoveToNewTile(TioDungeonTile tile);
    public event PlayerMoveToNewTile OnPlayerMoveToNewTile;

    public void TriggerPlayerMoveToNewTile(TioDungeonTile tile)
    {
        if (OnPlayerMoveToNewTile != null)
        {
            OnPlayerMoveToNewTile(tile);
        }
    }

    public delegate void DungeonComplete();
    public event DungeonComplete OnDungeonComplete;

    public void TriggerDungeonComplete()
    {
        if (OnDungeonComplete != null)
        {
            OnDungeonComplete();
        }
    }

    public delegate void DungeonExit(bool leavingToWorldMap);
    public event DungeonExit OnDungeonExit;

    public void TriggerOnDungeonExit(bool leavingToWorldMap)
    {
        if (OnDungeonExit != null)
        {
            OnDungeonExit(leavingToWorldMap);
        }
    }

    public delegate void InventoryClosed(Inventory inventory);
    public event InventoryClosed OnInventoryClosed;

    public void TriggerInventoryClosed(Inventory inventory)
    {
        if (OnInventoryClosed != null)
        {
            OnInventoryClosed(inventory);
        }
    }

    #endregion

    #region DIALOGUE_AND_UI

    public delegate void DynamicDialogueEvent(DialogueTriggerEnum trigger, BaseClass character);
    public event DynamicDialogueEvent OnDynamicDialogueEvent;

    public void TriggerDynamicDialogueEvent(DialogueTriggerEnum trigger, BaseClass character)
    {
        if (OnDynamicDialogueEvent != null)
        {
            OnDynamicDialogueEvent(trigger, character);
        }
    }

    public delegate void DialogueFinished();
    public event DialogueFinished OnDialogueFinished;

    public void TriggerDialogueFinished()
    {
        if (OnDialogueFinished != null)
        {
            OnDialogueFinished();
        }
    }

    public delegate void ScriptedSceneUiPanelOpen();
    public event ScriptedSceneUiPanelOpen OnScriptedSceneUiPanelOpen;

    public void TriggerScriptedSceneUiPanelOpen()
    {
        if (OnScriptedSceneUiPanelOpen != null)
        {
            OnScriptedSceneUiPanelOpen();
        }
    }

    public delegate void ScriptedSceneUiPanelClose();
    public event ScriptedSceneUiPanelClose OnScriptedSceneUiPanelClose;

    public void TriggerScriptedSceneUiPanelClose()
    {
        if (OnScriptedSceneUiPanelClose != null)
        {
            OnScriptedSceneUiPanelClose();
        }
    }

    public delegate void PopupShow();
    public event PopupShow OnPopupShow;

    public void TriggerPopupShow()
    {
        if (OnPopupShow != null)
        {
            OnPopupShow();
        }
    }

    public delegate void PopupClose();
    public event PopupClose OnPopupClose;

    public void TriggerPopupClose()
    {
        if (OnPopupClose != null)
        {
            OnPopupClose();
        }
    }

    public delegate void ScreenBlur();
    public event ScreenBlur OnScreenBlur;

    public void TriggerScreenBlur()
    {
        if (OnScreenBlur != null)
        {
            OnScreenBlur();
        }
    }

    public delegate void ScreenUnBlur();
    public event ScreenUnBlur OnScreenUnBlur;

    public void TriggerScreenUnBlur()
    {
        if (OnScreenUnBlur != null)
        {
            OnScreenUnBlur();
        }
    }

    public delegate void DragStartCharacterPortraitUi(CharacterUiDraggable portrait);
    public event DragStartCharacterPortraitUi OnDragStartCharacterPortraitUi;

    public void TriggerDragStartCharacterPortraitUi(CharacterUiDraggable portrait)
    {
        if (OnDragStartCharacterPortraitUi != null)
        {
            OnDragStartCharacterPortraitUi(portrait);
        }
    }

    public delegate void DragEndCharacterPortraitUi();
    public event DragEndCharacterPortraitUi OnDragEndCharacterPortraitUi;

    public void TriggerDragEndCharacterPortraitUi()
    {
        if (OnDragEndCharacterPortraitUi != null)
        {
            OnDragEndCharacterPortraitUi();
        }
    }

    public delegate void CharacterInfoConfirmation(BaseClass character, int meta);
    public event CharacterInfoConfirmation OnCharacterInfoConfirmation;

    public void TriggerCharacterInfoConfirmation(BaseClass character, int meta)
    {
        if (OnCharacterInfoConfirmation != null)
        {
            OnCharacterInfoConfirmation(character, meta);
        }
    }

    #endregion

    #region GUILD_AND_QUESTS

    public delegate void AddQuest(CachedQuest quest);
    /// <summary>
    /// Adding and removing a quest are separate events, so a listener that keeps its own quest list
    /// needs both to stay in step.
    /// </summary>
    public event AddQuest OnAddQuest;

    public void TriggerAddQuest(CachedQuest quest)
    {
        if (OnAddQuest != null)
        {
            OnAddQuest(quest);
        }
    }

    public delegate void RemoveQuest(CachedQuest quest);
    public event RemoveQuest OnRemoveQuest;

    public void TriggerRemoveQuest(CachedQuest quest)
    {
        if (OnRemoveQuest != null)
        {
            OnRemoveQuest(quest);
        }
    }

    /// <summary>
    /// The worker is passed by reference, so a listener may replace the hired worker.
    /// </summary>
    public delegate void NewEmployeeHired(ref Worker worker, JobEnum job);
    public event NewEmployeeHired OnNewEmployeeHired;

    public void TriggerOnNewEmployeeHired(ref Worker worker, JobEnum job)
    {
        if (OnNewEmployeeHired != null)
        {
            // Every listener receives the same ref variable. Each listener sees any worker an
            // earlier listener put in, and the caller gets back whatever the last listener left
            // there.
            OnNewEmployeeHired(ref worker, job);
        }
    }

    #endregion

    #region WORLD

    public delegate void PathfindingComplete();
    public event PathfindingComplete OnPathfindingComplete;

    public void TriggerPathfindingComplete()
    {
        if (OnPathfindingComplete != null)
        {
            OnPathfindingComplete();
        }
    }

    public delegate void NewDayPassed();
    public event NewDayPassed OnNewDayPassed;

    public void TriggerNewDayPassed()
    {
        if (OnNewDayPassed != null)
        {
            OnNewDayPassed();
        }
    }

    public delegate void EndOfMonth();
    public event EndOfMonth OnEndOfMonth;

    public void TriggerEndOfMonth()
    {
        if (OnEndOfMonth != null)
        {
            OnEndOfMonth();
        }
    }

    public delegate void EndOfYear();
    public event EndOfYear OnEndOfYear;

    /// <summary>
    /// The calendar events do not chain: raising the end of a year does not raise the end of a
    /// month or a new day, so each must be triggered separately.
    /// </summary>
    public void TriggerEndOfYear()
    {
        if (OnEndOfYear != null)
        {
            OnEndOfYear();
        }
    }

    /// <summary>
    /// One signature for the four tax and levy laws of a House.
    /// </summary>
    public delegate void LawAmountChanged(SimSizeEnum amount, SimRulingHouse house);
    /// <summary>
    /// The four law events share one signature but are raised only by their own trigger. A listener
    /// that cares about all four laws must subscribe to each event.
    /// </summary>
    public event LawAmountChanged OnVassalTaxesChanged;
    public event LawAmountChanged OnCivilianTaxesChanged;
    public event LawAmountChanged OnVassalLeviesChanged;
    public event LawAmountChanged OnPersonalLeviesChanged;

    public void TriggerVassalTaxesChanged(SimSizeEnum amount, SimRulingHouse house)
    {
        if (OnVassalTaxesChanged != null)
        {
            OnVassalTaxesChanged(amount, house);
        }
    }

    public void TriggerCivilianTaxesChanged(SimSizeEnum amount, SimRulingHouse house)
    {
        if (OnCivilianTaxesChanged != null)
        {
            OnCivilianTaxesChanged(amount, house);
        }
    }

    public void TriggerVassalLeviesChanged(SimSizeEnum amount, SimRulingHouse house)
    {
        if (OnVassalLeviesChanged != null)
        {
            OnVassalLeviesChanged(amount, house);
        }
    }

    public void TriggerPersonalLeviesChanged(SimSizeEnum amount, SimRulingHouse house)
    {
        if (OnPersonalLeviesChanged != null)
        {
            OnPersonalLeviesChanged(amount, house);
        }
    }

    public delegate void HouseSuccessionLawChanged(HouseSuccessionRules rules, SimRulingHouse house);
    public event HouseSuccessionLawChanged OnHouseSuccessionLawChanged;

    public void TriggerHouseSuccessionLawChanged(HouseSuccessionRules rules, SimRulingHouse house)
    {
        if (OnHouseSuccessionLawChanged != null)
        {
            OnHouseSuccessionLawChanged(rules, house);
        }
    }

    /// <summary>
    /// subject is what the event is about (the ruler who died, the House that gained a seat);
    /// details is extra data such as the cause of death, or null.
    /// </summary>
    public delegate void WorldEventSent(WorldEvent worldEvent, object subject, object details);
    public event WorldEventSent OnWorldEventSent;

    /// <summary>
    /// subject and details are typed as object, so a listener has to check or cast them to the
    /// types that worldEvent's kind sends.
    /// </summary>
    public void TriggerWorldEventSent(WorldEvent worldEvent, object subject, object details)
    {
        if (OnWorldEventSent != null)
        {
            OnWorldEventSent(worldEvent, subject, details);
        }
    }

    #endregion
}
