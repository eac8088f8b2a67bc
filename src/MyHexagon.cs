/*
 * A hex cell that shows one highlight at a time: each Mark method first calls HideAll and then
 * turns on the child overlays for its state. Turn markers are the exception. While mIsTurn is set
 * they survive HideAll, and UnMark puts them back. A click starts a hold timer, and Update uses it
 * to cancel a pending move or sprint target back to the waiting-for-input grid state. Trigger
 * contacts give each obstacle to its nearest hex and decide whether the cell counts as inside the
 * combat area.
 */
using UnityEngine;

public class MyHexagon : Hexagon
{
    /// <summary>
    /// While true, HideAll leaves AllyTurn and EnemyTurn alone and UnMark restores the turn marker.
    /// </summary>
    bool mIsTurn = false;
    public CombatGridObstacle Obstacle;

    public bool ObstructedByGround = false;
    public GameObject MoveAnimConfirmation;
    public GameObject Ally;
    public GameObject AllyAffected;
    public GameObject AllyTarget;
    public GameObject Enemy;
    public GameObject EnemyTarget;
    public GameObject EnemyAffected;
    public GameObject OutOfRange;
    public GameObject Obstructed;
    public GameObject Move;
    public GameObject MoveTarget;
    public GameObject MovePath;
    public GameObject Sprint;
    public GameObject SprintTarget;
    public GameObject SprintPath;
    public GameObject AllyTurn;
    public GameObject EnemyTurn;
    /// <summary>
    /// The side from the last turn marking, so the parameterless MarkAsCurrentTurn redraws the same
    /// colour.
    /// </summary>
    bool CellTakenByGoodGuy = false;

    /// <summary>
    /// -1 means no pending click; otherwise this holds the Time.fixedTime of the last OnClick.
    /// </summary>
    float mClickHoldTimer = -1;

    // Use this for initialization
    public void Start()
    {
        // Only the alpha is lowered: 0.3 for out-of-range and obstructed, 0.5 for the move target.
        OutOfRange.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 0.3f);
        Obstructed.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 0.3f);
        MoveTarget.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 0.5f);
        HideAll();
        // Start expects the hex's parent to carry a CellGrid, so overlays are cleared again when
        // combat begins.
        transform.parent.GetComponent<CellGrid>().GameStarted += StartofCombat;
    }

    void StartofCombat(object sender, System.EventArgs e)
    {
        HideAll();
    }
    public override void HideAll()
    {
        Ally.SetActive(false);
        AllyTarget.SetActive(false);
        Enemy.SetActive(false);
        EnemyTarget.SetActive(false);
        OutOfRange.SetActive(false);
        Move.SetActive(false);
        MoveTarget.SetActive(false);
        MovePath.SetActive(false);
        Sprint.SetActive(false);
        SprintTarget.SetActive(false);
        SprintPath.SetActive(false);
        AllyAffected.SetActive(false);
        EnemyAffected.SetActive(false);
        Obstructed.SetActive(false);
        // Turn markers stay lit during a turn, so other highlights sit on top of them instead of
        // erasing them.
        if (!mIsTurn)
        {
            AllyTurn.SetActive(false);
            EnemyTurn.SetActive(false);
        }
    }

    public override Vector3 GetCellDimensions()
    {
        // Fixed dimensions, returned regardless of sprite or scale.
        return new Vector3(134, 98, 0);
    }

    public override void MarkAsReachable(bool fadeIn)
    {
        HideAll();
        Move.SetActive(true);
    }

    public override void MarkAsReachableWithSprint(bool fadeIn)
    {
        HideAll();
        Sprint.SetActive(true);
    }

    public override void MarkAsOutOfRange()
    {
        HideAll();
        OutOfRange.SetActive(true);
    }

    public override void MarkAsPath()
    {
        HideAll();
        Move.SetActive(true);
        MovePath.SetActive(true);
    }

    public override void MarkAsSprintPath()
    {
        HideAll();
        Sprint.SetActive(true);
        SprintPath.SetActive(true);
    }

    public override void OnClick()
    {
        mClickHoldTimer = Time.fixedTime;
    }

    public void Update()
    {
        // Runs only while a click is pending and a move or sprint target is shown. For example,
        // with a click at fixedTime 2.00, a frame at 2.05 gives 0.05, which is not over 0.1, so
        // nothing happens. At 2.15 the check passes if CANCEL is also active.
        if (mClickHoldTimer != -1)
        {
            if (MoveTarget.gameObject.activeSelf || SprintTarget.gameObject.activeSelf)
            {
                if (TioInputManager.Instance.HandleInput(TioInputAction.CONFIRM) != 0)
                {
                    if (Time.fixedTime - mClickHoldTimer > 0.1f && TioInputManager.Instance.HandleInput(TioInputAction.CANCEL) != 0)
                    {
                        mClickHoldTimer = -1;

                        // Returns the grid to waiting for input for the current character's unit,
                        // dropping the chosen target.
                        CombatEngineTIO.Instance.CellGrid.CellGridState = new CellGridStateWaitingForInput(CombatEngineTIO.Instance.CellGrid, CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject.CharacterUnit);
                        TioInputManager.Instance.SetCursor(CursorType.HAND);
                        FModSounds.Instance.PlayOneShot(FModEvents.MouseClick);
                    }
                    // Returns whenever CONFIRM is active, so the cancel-only branch below is
                    // skipped that frame.
                    return;
                }
            }
        }
        // CANCEL on its own only clears the pending click and the cursor; the grid state is left
        // as it is.
        if (mClickHoldTimer != -1 && TioInputManager.Instance.HandleInput(TioInputAction.CANCEL) != 0)
        {
            TioInputManager.Instance.SetCursor(CursorType.HAND);
            mClickHoldTimer = -1;
        }
    }

    public override void PlayClickToMove()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.MouseClick);
        // Spawned at zero and then parented with worldPositionStays false, so zero becomes a local
        // offset centred on the cell.
        var instance = Instantiate(MoveAnimConfirmation, Vector3.zero, Quaternion.identity);
        instance.transform.SetParent(transform, false);
        instance.GetComponent<Animator>().Play("moveConfirmAnim");
        TioInputManager.Instance.SetCursor(CursorType.HAND);
    }

    public override void MarkAsSprintTarget()
    {
        HideAll();
        SprintTarget.SetActive(true);
    }

    public override void MarkAsAllyTargettable()
    {
        HideAll();
        Ally.SetActive(true);
    }

    public override void MarkAsAllyTargetAffected(bool showFullCellLit)
    {
        HideAll();
        if (showFullCellLit)
            Ally.SetActive(true);
        AllyAffected.SetActive(true);
    }

    public override void MarkAsAllyTarget()
    {
        HideAll();
        AllyTarget.SetActive(true);
        AllyAffected.SetActive(true);
    }

    public override void MarkAsAttackable()
    {
        HideAll();
        Enemy.SetActive(true);
    }

    public override void MarkAsAttackableTarget()
    {
        HideAll();
        EnemyTarget.SetActive(true);
        EnemyAffected.SetActive(true);
    }

    public override void MarkAsAttackableTargetExtra(bool showFullCellLit)
    {
        HideAll();
        if (showFullCellLit)
            Enemy.SetActive(true);
        EnemyAffected.SetActive(true);
    }

    public override void MarkAsCurrentTurn()
    {
        MarkAsCurrentTurn(CellTakenByGoodGuy);
    }

    public override void MarkAsCurrentTurn(bool isGoodGuy, bool hideAll = true)
    {
        // Registered with the grid before the check, so the cell is added even when its marker is
        // already showing.
        CombatEngineTIO.Instance.CellGrid.AddCellToClear(this);
        // Acts only if this side's marker isn't already active, so repeat calls change no
        // overlays. With hideAll false, current highlights stay under the marker.
        if ((isGoodGuy && !AllyTurn.activeInHierarchy) || (!isGoodGuy && !EnemyTurn.activeInHierarchy))
        {
            if (hideAll)
                HideAll();
            CellTakenByGoodGuy = isGoodGuy;
            mIsTurn = true;
            if (isGoodGuy)
                AllyTurn.SetActive(true);
            else
                EnemyTurn.SetActive(true);
        }
    }

    public override void MarkAsTurnover()
    {
        // The flag is cleared first, so UnMark's HideAll also hides the turn markers and UnMark
        // does not re-mark the turn.
        mIsTurn = false;
        UnMark();
    }

    public override void MarkMoveTarget()
    {
        HideAll();
        MovePath.SetActive(true);
        MoveTarget.SetActive(true);
    }

    public override void MarkAsObstructed()
    {
        HideAll();
        Obstructed.SetActive(true);
    }


    public override void UnMark()
    {
        HideAll();
        if (mIsTurn)
            MarkAsCurrentTurn();
    }

    private void OnDisable()
    {
        // Breaks the link on both sides so the obstacle no longer points at a disabled cell.
        if(Obstacle != null)
        {
            Obstacle.SetHex(null);
            Obstacle = null;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        var obstacle = collision.gameObject.GetComponent<CombatGridObstacle>();
        if (obstacle != null)
        {
            // The obstacle may already belong to another hex; the nearer one keeps it.
            MyHexagon hex = obstacle.GetHex();
            
            if(hex != null)
            {
                float ourDist = Vector2.Distance(transform.position, obstacle.transform.position);
                float otherDist = Vector2.Distance(hex.transform.position, obstacle.transform.position);
                // For example, at 0.4 here and 0.9 there, this hex frees the other and claims the
                // obstacle. At equal distance this hex backs off.
                if(ourDist < otherDist)
                {
                    hex.IsTaken = false;
                    hex.Obstacle = null;
                }
                else
                {
                    return;
                }
            }

            // A cell that already holds an obstacle deactivates the newcomer instead of taking it.
            if (IsTaken && Obstacle != null)
            {
                Debug.LogWarning("Tried to spawn on object on top of an occupied cell! This isn't good!");
                obstacle.gameObject.SetActive(false);
            }
            else
            {
                Obstacle = obstacle;
                Obstacle.SetHex(this);
                IsTaken = true;
            }
        }

        if (collision.gameObject.name == "COMBAT_AREA")
        {
            if (!ObstructedByGround)
            {
                // Min and max corners are taken from center plus or minus extents.
                Vector2 boundsMin = collision.bounds.center - collision.bounds.extents;
                Vector2 boundsMax = collision.bounds.center + collision.bounds.extents;
                float errorTolerance = 0;
                // A half-open test: inclusive at min, exclusive at max. A positive errorTolerance
                // would shrink the accepted area on every side.
                if (gameObject.transform.position.x >= boundsMin.x + errorTolerance && gameObject.transform.position.x < boundsMax.x - errorTolerance && gameObject.transform.position.y >= boundsMin.y + errorTolerance && gameObject.transform.position.y < boundsMax.y - errorTolerance)
                    ValidHexInCombat = true;
            }
        }

        // A collider whose grandparent is COMBAT_AREA invalidates the cell. Because
        // ObstructedByGround then stays set, later COMBAT_AREA contacts cannot re-validate it.
        if (collision.transform.parent != null && collision.transform.parent.parent != null && collision.transform.parent.parent.gameObject.name == "COMBAT_AREA")
        {
            ValidHexInCombat = false;
            ObstructedByGround = true;
        }
    }

    /// <summary>
    /// Intentionally empty, so hover highlighting has no visual effect on this cell.
    /// </summary>
    public override void MarkAsHighlighted()
    {
    }
}
