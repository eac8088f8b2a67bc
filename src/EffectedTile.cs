/*
 * Base component for hex-cell effects. OnEnable optionally picks a random animator override and
 * subscribes to combat, round, mouse and tile-added events; OnDisable removes the same handlers.
 * Each event is filtered to the bound cell before the subclass callbacks OnEnterCell, OnExitCell
 * and OnStartCombatTurn run, unless AlwaysUseCallbacks is set. Binding a cell broadcasts a
 * tile-added event that shuts down any other tile already on that cell. DestroyInNumRounds counts
 * rounds until Shutdown, which detaches the occupant and then either destroys the object or plays
 * an exit animation.
 */
using System;
using UnityEngine;

public class EffectedTile : MonoBehaviour
{

    /// <summary>
    /// Optional animator override controllers; one is picked at random on enable when the array is
    /// non-empty.
    /// </summary>
    [SerializeField]
    protected AnimatorOverrideController[] RandomVariations;

    public delegate void OnEffectedTileCallback(BaseClass character);
    /// <summary>
    /// Per-event callbacks assigned by subclasses; a null callback means that event is ignored.
    /// </summary>
    public EffectedTile.OnEffectedTileCallback OnEnterCell;
    public EffectedTile.OnEffectedTileCallback OnExitCell;
    public EffectedTile.OnEffectedTileCallback OnStartCombatTurn;

    protected Cell _ourCell;
    /// <summary>
    /// Setter order matters. The old cell's AllowsAoO is restored first. The tile-added event then
    /// fires while _ourCell still holds the old cell, so tiles already on the new cell shut down,
    /// but this tile does not unless the new cell equals the old one.
    /// </summary>
    public virtual Cell OurCell
    {
        get
        {
            return _ourCell;
        }
        set
        {
            if (_ourCell != null)
                _ourCell.AllowsAoO = true;
            EventManager.Instance.TriggerEffectTileAdded(value);
            _ourCell = value;
        }
    }

    public Animator Anim;

    protected bool ShuttingDown = false;
    /// <summary>
    /// When true, enter and turn-start callbacks fire for every cell and character, leaving the
    /// subclass to filter them.
    /// </summary>
    protected bool AlwaysUseCallbacks = false;
    private CellHoverToolTip CellHoverToolTip;

    public string TooltipName;
    public string TooltipDesc;

    public virtual void OnEnable()
    {

        if (RandomVariations != null && RandomVariations.Length > 0)
        {
            // The int overload of Random.Range excludes the upper bound, so every variation can be
            // chosen; Anim must be assigned.
            Anim.runtimeAnimatorController = RandomVariations[UnityEngine.Random.Range(0, RandomVariations.Length)];
        }

        EventManager.Instance.OnEnterCombatCellEvent += Instance_OnEnterCombatCellEvent;
        EventManager.Instance.OnExitCombatCellEvent += Instance_OnExitCombatCellEvent;
        EventManager.Instance.OnCombatEnd += Instance_OnCombatEnd;
        EventManager.Instance.OnStartCombatTurnEvent += Instance_OnStartCombatTurnEvent;
        EventManager.Instance.OnStartOfNewRound += EndOfRound;

        EventManager.Instance.OnMouseOverCombatCell += Instance_OnMouseOverCombatCell;
        EventManager.Instance.OnMouseExitCombatCell += Instance_OnMouseExitCombatCell;
        EventManager.Instance.OnEffectTileAdded += Instance_OnEffectTileAdded;

        // A tile enabled while an attack of opportunity is in progress is destroyed straight away,
        // after subscribing; OnDisable then removes the handlers.
        if (BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS)
        {
            Destroy(gameObject);
        }
    }

    private void Instance_OnExitCombatCellEvent(Cell cell, BaseClass obj)
    {
        if (cell == OurCell && OnExitCell != null)
            OnExitCell(obj);
    }

    /// <summary>
    /// A newer tile bound to the same cell replaces this one.
    /// </summary>
    private void Instance_OnEffectTileAdded(Cell cell)
    {
        if (cell == OurCell)
            Shutdown();
    }

    /// <summary>
    /// Instantiates a tooltip prefab under the object tagged UiTooltip and keeps a reference so
    /// that mouse exit can destroy it.
    /// </summary>
    private void Instance_OnMouseOverCombatCell(Cell cell)
    {
        if (cell == OurCell)
        {
            var go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/SkillBar/CellHoverToolTip.prefab"),
                GameObject.FindGameObjectWithTag("UiTooltip").transform);
            CellHoverToolTip = go.GetComponent<CellHoverToolTip>();
            CellHoverToolTip.Hex = cell as MyHexagon;
            CellHoverToolTip.SetText(TooltipName, TooltipDesc);
        }
    }

    private void Instance_OnMouseExitCombatCell(Cell cell)
    {
        if (cell == OurCell)
        {
            if (CellHoverToolTip != null)
                Destroy(CellHoverToolTip.gameObject);
        }
    }

    public virtual void OnDisable()
    {
        EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;
        EventManager.Instance.OnExitCombatCellEvent -= Instance_OnExitCombatCellEvent;
        EventManager.Instance.OnCombatEnd -= Instance_OnCombatEnd;
        EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent;
        EventManager.Instance.OnStartOfNewRound -= EndOfRound;

        EventManager.Instance.OnMouseOverCombatCell -= Instance_OnMouseOverCombatCell;
        EventManager.Instance.OnMouseExitCombatCell -= Instance_OnMouseExitCombatCell;
        EventManager.Instance.OnEffectTileAdded -= Instance_OnEffectTileAdded;
    }

    /// <summary>
    /// Decremented at the start of every new round; -1 means the tile never expires by count.
    /// </summary>
    public int DestroyInNumRounds = -1;
    protected virtual void EndOfRound()
    {
        // Post-decrement compares the old value. Starting at 3, the checks see 3, 2, 1 and then 0,
        // so Shutdown runs on the fourth round start; starting at -1, the value only falls further
        // and never matches.
        if (DestroyInNumRounds-- == 0)
        {
            Shutdown();
        }
    }

    public virtual void Shutdown()
    {
        // Set first so that turn-start and enter callbacks stop firing during the exit animation.
        ShuttingDown = true;
        Instance_OnMouseExitCombatCell(_ourCell);
        // The occupant gets the exit callback so that effects applied on entry, such as stat mods,
        // are removed.
        Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(_ourCell);
        if (unit != null && unit.CharacterClass != null)
            Instance_OnExitCombatCellEvent(_ourCell, unit.CharacterClass);

        // Without an Animator, or once combat has ended, the object is destroyed at once;
        // otherwise only the Exit trigger is set, and this method leaves the object alive.
        if (Anim == null || CombatEnded)
        {
            Destroy(gameObject);
        }
        else
        {
            Anim.SetTrigger("Exit");
        }
    }

    protected virtual void Instance_OnStartCombatTurnEvent(BaseClass user)
    {
        if (!ShuttingDown && OnStartCombatTurn != null)
        {
            // Reads user.StageObject.Cell only when AlwaysUseCallbacks is false, because the ||
            // short-circuits.
            if (AlwaysUseCallbacks || user.StageObject.Cell == OurCell)
                OnStartCombatTurn(user);
        }
    }

    protected virtual void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass user)
    {
        if (!ShuttingDown && OnEnterCell != null)
        {
            if (AlwaysUseCallbacks || cell == OurCell)
                OnEnterCell(user);
        }
    }

    bool CombatEnded = false;
    protected virtual void Instance_OnCombatEnd(EndOfCombatReason reason)
    {
        // Set before Shutdown so that it destroys the object immediately instead of animating.
        CombatEnded = true;
        if (!ShuttingDown)
            Shutdown();
    }
}
