using UnityEngine;

/// <summary>
/// A hazard lying on a combat cell (placed as a child of the cell). Paths avoid the cell where
/// they can; a fighter entering it gets the hazard's debuff, enemies only when the hazard
/// affects them. The hazard can clear itself after a number of rounds and goes with the combat.
/// </summary>
public class AvoidCell : MonoBehaviour
{
    /// <summary>
    /// Rounds until the hazard clears itself; -1 keeps it for the whole combat.
    /// </summary>
    public int AutoDispellInNumTurns = -1;

    /// <summary>
    /// Enemies entering the cell are affected too, not only the party.
    /// </summary>
    public bool CellEffectsEnemies = true;

    private Cell mOurCell;
    private ResistType mDebuffOnEnter = ResistType.NONE;
    private int mDebuffRounds = 0;
    private bool mRegistered = false;

    /// <summary>
    /// The cell the hazard lies on: the cell it is placed under.
    /// </summary>
    public Cell OurCell
    {
        get
        {
            if (mOurCell == null)
            {
                mOurCell = GetComponentInParent<Cell>();
            }
            return mOurCell;
        }
    }

    /// <summary>
    /// Fighters entering the cell get a debuff of type for rounds rounds.
    /// </summary>
    public void AddDebuffOnEnter(ResistType type, int rounds)
    {
        mDebuffOnEnter = type;
        mDebuffRounds = rounds;
    }

    public virtual void OnEnable()
    {
        EventManager.Instance.OnEnterCombatCellEvent += OnEnterCombatCell;
        EventManager.Instance.OnStartOfNewRound += OnStartOfNewRound;
        EventManager.Instance.OnCombatEnd += OnCombatEnd;
        Register();
    }

    void Start()
    {
        Register();
    }

    public virtual void OnDisable()
    {
        EventManager.Instance.OnEnterCombatCellEvent -= OnEnterCombatCell;
        EventManager.Instance.OnStartOfNewRound -= OnStartOfNewRound;
        EventManager.Instance.OnCombatEnd -= OnCombatEnd;
        // While the scene is torn down the engine may already be gone.
        if (mRegistered && CombatEngineTIO.Instance != null)
        {
            CombatEngineTIO.Instance.CellGrid.CellsToAvoid.Remove(OurCell);
            mRegistered = false;
        }
    }

    private void Register()
    {
        if (!mRegistered && OurCell != null)
        {
            CombatEngineTIO.Instance.CellGrid.CellsToAvoid.Add(OurCell);
            mRegistered = true;
        }
    }

    private void OnEnterCombatCell(Cell cell, BaseClass character)
    {
        if (cell != OurCell || character == null || mDebuffOnEnter == ResistType.NONE)
        {
            return;
        }
        if (!character.IsGoodGuy && !CellEffectsEnemies)
        {
            return;
        }
        DebuffBase debuff = DebuffBase.GetNewDebuffByType(mDebuffOnEnter, character, null, mDebuffRounds);
        if (debuff != null)
        {
            character.AddDebuff(debuff);
        }
    }

    private void OnStartOfNewRound()
    {
        if (AutoDispellInNumTurns > 0 && --AutoDispellInNumTurns == 0)
        {
            Destroy(gameObject);
        }
    }

    private void OnCombatEnd(EndOfCombatReason reason)
    {
        Destroy(gameObject);
    }
}
