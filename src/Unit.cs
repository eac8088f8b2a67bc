/*
 * Runs one combat piece on the hex grid. It tracks the unit's cell, and each time the cell is
 * assigned it keeps the old one in PreviousCell. It finds the unit's character class on first use
 * and raises events for mouse, selection and movement. Move marks which cells are taken and
 * updates Cell straight away, then the MovementAnimation coroutine walks the sprite along the path
 * and triggers attacks of opportunity from enemies the unit steps away from.
 * GetAvailableDestinations and FindPath build a weighted cell graph for the shared pathfinder, and
 * GetAvailableTargets filters cells for a skill. Initialize must run first, because it sets the
 * state and caches the grid that the later steps use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CharacterEnums;
using UnityEngine;

/// <summary>
/// Sent with UnitMoved; Move fills OriginCell with the cell the unit stood on before it moved.
/// </summary>
public class MovementEventArgs : EventArgs
{
    public Cell OriginCell;
    public Cell DestinationCell;
    public List<Cell> Path;

    public MovementEventArgs(Cell sourceCell, Cell destinationCell, List<Cell> path)
    {
        OriginCell = sourceCell;
        DestinationCell = destinationCell;
        Path = path;
    }
}

/// <summary>
/// Unit class
///
/// All Player and enemy Characters use Units to define their objects and interactions.
/// For specific attributes and features, both StageObject and BaseClass are better options
/// </summary>
public abstract class Unit : TioStageObject
{
    protected BaseClass mCharacterClass = null;
    private GameObject mAttackOfOpportunity = null;
    
    private Cell mCell;
    public Cell Cell {
        get {
            return mCell;
        }
        // Every assignment, even of the same cell, copies the old value into PreviousCell, so
        // after a repeat assignment PreviousCell equals Cell.
        set {
            PreviousCell = mCell;
            mCell = value;
        }
    }
    public Cell PreviousCell { get; private set; }
    /// <summary>
    /// Set only in OnTurnStart, and only when Cell is not null.
    /// </summary>
    public Cell CellAtStartOfTurn { get; private set; }

    private CellGrid _cellGrid;

    public float MovementSpeed;
    public int PlayerNumber;
    /// <summary>
    /// Looks in the party first, then among enemies. If the party lookup fails, PlayerNumber
    /// becomes 1 even when the enemy lookup also returns null, and in that case the lookup is tried
    /// again on the next access.
    /// </summary>
    public BaseClass CharacterClass
    {
        get
        {
            if(mCharacterClass == null)
            {
                mCharacterClass = PartyManager.Instance.GetClassByStageObject(this.gameObject);
                if (mCharacterClass == null)
                {
                    mCharacterClass = CombatEngineTIO.Instance.GetEnemyByStageObject(this.gameObject);
                    PlayerNumber = 1;
                }
            }
            return mCharacterClass;
        }
    }

    /// <summary>
    /// Sets the class directly and skips the lookup, so PlayerNumber is left as it is.
    /// </summary>
    public void SetCharacterClassObject(BaseClass bc)
    {
        mCharacterClass = bc;
        // The figure's health bar overlay (tag HPOverlay) shows this character's status texts,
        // buffs and debuffs; BaseClass finds it by its character.
        PlayerHealthbarOverlay overlay = GetComponentInChildren<PlayerHealthbarOverlay>();
        if (overlay != null)
        {
            overlay.SetCharacter(bc);
        }
    }

    /// <summary>
    /// Static, so every unit shares one A* pathfinder instance.
    /// </summary>
    private static IPathfinding _pathfinder = new AStarPathfinding();

    public event EventHandler UnitClicked;
    public event EventHandler UnitSelected;
    public event EventHandler UnitDeselected;
    public event EventHandler UnitHighlighted;
    public event EventHandler UnitDehighlighted;
    public event EventHandler<AttackEventArgs> UnitAttacked;
    public event EventHandler<MovementEventArgs> UnitMoved;
    public event EventHandler UnitFinishedMoving;

    public UnitState UnitState { get; set; }

    public bool CanStillMove { get; set; }
    public bool EndTurnPrematurely { get; set; }
    public float AdditionalZ { get; set; }
    protected bool FacingRightOnStartOfTurn { get; set; }

    /// <summary>
    /// A plain list, so the same name can be added more than once. Remove drops only one copy, so a
    /// name added twice needs two removals before GetDoesAbilityLockExist returns false.
    /// </summary>
    private List<string> AbilityLocks = new List<string>();
    public bool GetDoesAbilityLockExist( string abilityName )
    {
        return AbilityLocks.Contains( abilityName );
    }

    public void RemoveAbilityLock( string abilityName )
    {
        AbilityLocks.Remove( abilityName );
    }

    public void AddAbilityLock( string abilityName )
    {
        AbilityLocks.Add( abilityName );
    }

    public bool IsFlanked { get; set; }
    public bool isMoving { get; set; }

    /// <summary>
    /// Hands the new state to the current state's MakeTransition, so UnitState must already be set
    /// by Initialize.
    /// </summary>
    public void SetState(UnitState state)
    {
        UnitState.MakeTransition(state);
    }

    /// <summary>
    /// Must run before SetState, OnDestroyed, movement or pathing, because those use UnitState or
    /// the cached _cellGrid.
    /// </summary>
    public virtual void Initialize()
    {
        AdditionalZ = 0;
        UnitState = new UnitStateNormal(this);
        _cellGrid = CombatEngineTIO.Instance.CellGrid;
    }

    public abstract void MarkAsDefending( Unit other );
    public abstract void MarkAsAttacking( Unit other );
    public abstract void MarkAsDestroyed();
    public abstract void MarkAsFriendly();
    public abstract void MarkAsReachableEnemy();
    public abstract void MarkAsSelected();
    public abstract void MarkAsFinished();
    public abstract void UnMark();

    /// <summary>
    /// Unity mouse callback; the event fires only when it has subscribers.
    /// </summary>
    protected virtual void OnMouseDown()
    {
        if( null != UnitClicked )
        {
            UnitClicked(this, new EventArgs());
        }
    }

    protected virtual void OnMouseEnter()
    {
        if (null != UnitHighlighted)
        {
            UnitHighlighted(this, new EventArgs());
        }
    }

    protected virtual void OnMouseExit()
    {
        if (null != UnitDehighlighted)
        {
            UnitDehighlighted(this, new EventArgs());
        }
    }

    /// <summary>
    /// Both overloads pass the move to the stage object with a 0.1 step value; neither one assigns
    /// Cell itself.
    /// </summary>
    public void AttemptMoveToNewCell( Cell newCell, bool faceDirection, float delay )
    {
        CharacterClass.StageObject.MoveToNewLocationGradually( newCell, 0.1f, false, faceDirection, delay );
    }

    public void AttemptMoveToNewCell( HexDirection dir, bool faceDirection = false, float delay = 0 )
    {
        // The direction enum is cast to an int index for GetCelInDirection.
        Cell destinationCell = Cell.GetCelInDirection( (int)dir );
        CharacterClass.StageObject.MoveToNewLocationGradually( destinationCell, 0.1f, false, faceDirection, delay );
    }

    public void SwapUnitsPositions( Unit unit )
    {
        Cell destinationCell = unit.Cell;
        // Swaps only when the other unit's cell exists and is marked taken. Both cells stay taken,
        // so IsTaken is left alone, and each Cell setter records the previous cell.
        if ( destinationCell && destinationCell.IsTaken)
        {
            Cell currentCell = Cell;
            Cell = destinationCell;
            unit.Cell = currentCell;

            // Both transforms jump straight to their new cells with no animation.
            transform.position = Cell.transform.position;
            unit.transform.position = unit.Cell.transform.position;
        } else {
            Debug.Log( "Tried to swap cells with a unit but something went wrong. Either we have the wrong unit or cell" );
        }
    }

    public virtual void OnTurnStart()
    {
        AdditionalZ = -0.1f;
        // A character listed in MovedThisRound cannot move again this round, and it also loses the
        // option to undo movement.
        CanStillMove = !CombatEngineTIO.Instance.MovedThisRound.Contains(CharacterClass);
        if( !CanStillMove ) {
            CharacterClass.CanUndoMovement = false;
        }
        EndTurnPrematurely = false;

        SetState(new UnitStateMarkedAsFriendly(this));

        if (Cell != null) {
            // Records the cell and facing at the start of the turn.
            CellAtStartOfTurn = Cell;
            FacingRightOnStartOfTurn = CharacterClass.StageObject.IsFacingRight;
            Cell.MarkAsCurrentTurn(CharacterClass.IsGoodGuy, true);
        }
        CharacterClass.SetTriggerAnim("CombatReady");
    }

    public virtual void OnTurnEnd()
    {
        // Undoes the turn-start marking: resets the Z offset, marks the cell as turned over and
        // unmarked, and returns to the normal state.
        AdditionalZ = 0;
        CharacterClass.SetTriggerAnim("CombatTurnOver");
        if (Cell != null) {
            Cell.MarkAsTurnover();
            Cell.UnMark();
        }
        SetState(new UnitStateNormal(this));
    }

    public virtual void OnDestroyed()
    {
        // Expects Cell to be set; it frees the cell before the unit is taken off the grid.
        Cell.IsTaken = false;
        MarkAsDestroyed();
        _cellGrid.RemoveUnit(this);
    }

    public virtual void OnUnitSelected() {
        SetState(new UnitStateMarkedAsSelected(this));
        if (null != UnitSelected) {
            UnitSelected(this, new EventArgs());
        }
    }

    public virtual void OnUnitDeselected() {
        SetState(new UnitStateMarkedAsFriendly(this));
        if (null != UnitDeselected) {
            UnitDeselected(this, new EventArgs());
        }
    }

    public virtual bool IsUnitAttackable(Unit other, Cell sourceCell, BaseSkill skill) {
        // By default any unit whose cell is within distance 1 of sourceCell can be attacked,
        // including distance 0; the skill argument is not used.
        if (other.Cell != null && sourceCell.GetDistance(other.Cell) <= 1) {
            return true;
        } else {
            return false;
        }
    }

    public virtual void Move(Cell destinationCell, List<Cell> path)
    {
        // The two-argument form always allows attacks of opportunity.
        Move(destinationCell, path, true);
    }

    public virtual void Move(Cell destinationCell, List<Cell> path, bool allowAoO)
    {
        CombatEngineTIO.Instance.ClearLineOfSightObjects();
        // Runs before the isMoving check, so even a move rejected below uses up the unit's move
        // and sets the grid to waiting for input.
        CanStillMove = false;
 
        CombatEngineTIO.Instance.CellGrid.CellGridState = new CellGridStateWaitingForInput(CombatEngineTIO.Instance.CellGrid, this);

        SkillUI[] skillUI = GameObject.FindObjectsOfType(typeof(SkillUI)) as SkillUI[];
        for( int i = 0, l = skillUI.Length; i < l; ++i )
        {
            if (skillUI[i].Skill != null && skillUI[i].Skill.CurrentSkillTypeClassification == SkillTypeClassification.MOVE) {
                skillUI[i].Skill.SetUsable( false );
                // The break means only the first SkillUI found with a MOVE skill is made unusable.
                break;
            }
        }
        
        // If a walk is already running, raises UnitFinishedMoving at once and returns without
        // touching any cells.
        if (this.isMoving == true) {
            if( null != UnitFinishedMoving) {
                UnitFinishedMoving(this, new EventArgs());
            }

            return;
        }

        var startingCell = Cell;
        // The start cell is freed first. The destination is marked taken only if the character is
        // alive, and Cell is assigned last so PreviousCell holds the start cell.
        Cell.IsTaken = false;
        
        bool isOurTurn = CombatEngineTIO.Instance.GetCurrentCharactersTurn() == this.CharacterClass;
        if( isOurTurn ) {
            Cell.MarkAsTurnover();
            destinationCell.MarkAsCurrentTurn( CharacterClass.IsGoodGuy, true );
        }

        if (CharacterClass.IsAlive) {
            destinationCell.IsTaken = true;
        }
        Cell = destinationCell;

        // With a MovementSpeed of zero or less the unit jumps to the cell. No coroutine runs, so
        // there are no attacks of opportunity and this call never raises UnitFinishedMoving.
        if (MovementSpeed > 0)
        {
            StartCoroutine(MovementAnimation( path, startingCell, allowAoO, isOurTurn ));
        } else {
            transform.position = this.Cell.transform.position;
        }

        // Raised as soon as the coroutine starts, not when the walk ends.
        if (null != UnitMoved) {
            UnitMoved(this, new MovementEventArgs(startingCell, destinationCell, path));
        }
    }

    protected virtual IEnumerator MovementAnimation(List<Cell> path, Cell startingCell, bool allowAoO, bool isOurTurn )
    {
        // Waits until no combat camera animation is running before marking the unit as moving.
        while( CameraAnimManager.Instance.IsCombatCameraAnimating ) {
            yield return null;
        }
        
        this.isMoving = true;
                
        // An empty path skips the camera follow and the walk animation.
        if ( path.Count > 0 ) {
            //Pan camera a little so you can better see who's playing
            CameraAnimManager.Instance.FollowObject(CharacterClass.StageObject);

            //Wait until the camera is done animating
            while( CameraAnimManager.Instance.GetIsAnimating() ) {
                yield return null;
            }

            yield return new WaitForSeconds( 0.25f );

            if ( CharacterClass.IsGoodGuy ) {
                // The walk animation's Speed value is 100 for good guys and 1 for everyone else;
                // DoAttackOfOpportunity puts back the same values.
                CharacterClass.SetAnimFloat( "Speed", 100 );
            } else {
                CharacterClass.SetAnimFloat( "Speed", 1 );
            }
        }

        if (CharacterClass.IsGoodGuy && isOurTurn) {
            CombatEngineTIO.Instance.DisableAllAbilitiesOnTaskBar();
        }

        SpriteRenderer characterSpriteRenderer = CharacterClass.StageObject.GetStageObject().transform.Find( "Render/character" ).GetComponent<SpriteRenderer>();
        // Reverses the caller's list in place, so any holder of that list, such as the UnitMoved
        // args, sees the new order.
        path.Reverse();
        // The mover's side is every unit with its PlayerNumber, the unit itself included; every
        // other unit on the grid counts as an enemy.
        List<Unit> myUnits = _cellGrid.Units.FindAll( u => u.PlayerNumber.Equals( PlayerNumber ) ).ToList();
        List<Unit> enemyUnits = _cellGrid.Units.Except( myUnits ).ToList();
        

        List<BaseClass> potentialAOO = new List<BaseClass>();
        List<BaseClass> newPotentialAOO = new List<BaseClass>();

        //get aoo for the first hex we are on
        GetNeighbordEnemies( ref newPotentialAOO, startingCell, enemyUnits );
        potentialAOO = newPotentialAOO;

        bool endTurnEarly = false;

        CharacterClass.HexesTraversedOnTurn = 0;
        
        Cell currentCell = startingCell;
        // For each step, potentialAOO holds the enemies next to the cell being left and
        // newPotentialAOO those next to the cell being entered. For example, an enemy next to A
        // but not next to the next cell B gets an attack as the unit leaves A.
        for( int i = 0; i < path.Count; ++i ) {
            Cell cell = path[i];
            newPotentialAOO = new List<BaseClass>(); //clear the list of aoo. If this hex has none, then we don't need any and skip everything else
            GetNeighbordEnemies( ref newPotentialAOO, cell, enemyUnits );

            if (currentCell.AllowsAoO && allowAoO && CharacterClass.CanBeHitWithAttackOfOpportunity) {
                yield return DoAttackOfOpportunity( potentialAOO, newPotentialAOO, characterSpriteRenderer );

                // After the attacks, death, losing the ability to attack, or EndCurrentTurnAsap
                // ends the walk after this step.
                if( CharacterClass.GetSubStat( CharacterEnums.CharacterSubStats.HP ).BaseValue <= 0 || !CharacterClass.CanAttack || CharacterClass.EndCurrentTurnAsap ) {
                    endTurnEarly = true;

                    ( CharacterClass.StageObject.Cell as MyHexagon ).MarkAsTurnover();
                    (CharacterClass.StageObject.Cell as MyHexagon).HideAll();

                    if (!CharacterClass.EndCurrentTurnAsap) {
                        // Unless EndCurrentTurnAsap is set, the unit stops on the previous path
                        // cell; at i = 0 it keeps path[0].
                        if (i != 0) {
                            cell = path[i - 1];
                        }
                        if (CharacterClass.IsAlive) {
                            // If that cell is taken, a living unit tries the next path cell, then
                            // the first free, valid neighbour. If none is found, it keeps the
                            // taken cell.
                            if (cell.IsTaken) {
                                if (i + 1 < path.Count && !path[i + 1].IsTaken && path[i + 1].ValidHexInCombat) {
                                    cell = path[i + 1];
                                } else {
                                    List<Cell> neighbourCells = cell.GetNeighbours( true );
                                    foreach (Cell neighbour in neighbourCells) {
                                        if (!neighbour.IsTaken && neighbour.ValidHexInCombat) {
                                            cell = neighbour;
                                            break;
                                        }
                                    }
                                }
                            }
                            CharacterClass.StageObject.Cell.IsTaken = false;
                            CharacterClass.StageObject.Cell = cell;
                            if (CharacterClass.IsAlive) {
                                cell.IsTaken = true;
                            }
                        } else {
                            // A dead unit takes the chosen cell without marking it taken.
                            CharacterClass.StageObject.Cell.IsTaken = false;
                            CharacterClass.StageObject.Cell = cell;
                        }
                    }

                }
            }

            // The next step compares its neighbours against the enemies found here.
            potentialAOO = newPotentialAOO; //newPotential is local scope
            
            // Moves only in x and y and keeps the current z, at MovementSpeed units per second,
            // yielding one frame at a time. MoveTowards lands exactly on the target, so the exact
            // equality test ends the loop.
            while (new Vector2(transform.position.x, transform.position.y) != new Vector2(cell.transform.position.x, cell.transform.position.y))
            {
                var facingRight = transform.position.x <= cell.transform.position.x;
                CharacterClass.StageObject.SetFacing(facingRight);

                transform.position = Vector3.MoveTowards(transform.position,
                                                         new Vector3( cell.transform.position.x,
                                                         cell.transform.position.y,
                                                         transform.position.z ) ,
                                                         Time.deltaTime * MovementSpeed);
                yield return 0;
            }

            // Read before the enter-cell event fires, so changes made by its handlers do not count
            // for this step.
            bool cachedTurnEndingTrap = cell.ContainsTurnEndingTrap;
            CharacterClass.HexesTraversedOnTurn++;
            EventManager.Instance.TriggerOnExitCombatCellEvent( currentCell, CharacterClass );
            EventManager.Instance.TriggerOnEnterCombatCellEvent( cell, CharacterClass );
            // A trap ends the walk only on this unit's own turn, while endTurnEarly always ends
            // it; either way undoing the move is no longer allowed.
            if (( cachedTurnEndingTrap && isOurTurn ) || endTurnEarly ) {
                CharacterClass.CanUndoMovement = false;
                EndTurnPrematurely = true;
                if ( CharacterClass.IsGoodGuy ) {
                    CharacterClass.AbilityFinished();
                }
                break;
            }
            

            currentCell = cell;
        }

        // Snaps to whatever Cell holds when the walk ends.
        transform.position = this.Cell.transform.position;

        CharacterClass.SetAnimFloat( "Speed", 0 );
        if (isOurTurn) {
            CharacterClass.SetTriggerAnim( "CombatReady" );
        }

        yield return new WaitForSeconds( 0.15f );

        Debug.Log(CharacterClass.CharacterInfo.FirstLastName + " Finished moving");
        
        isMoving = false;
        CameraAnimManager.Instance.FollowObject(null);

        // Once the walk ends, flanking is checked again and combat goes back to choosing an action
        // before listeners are told.
        CombatEngineTIO.Instance.CheckIfCharactersAreFlanked();
        CombatEngineTIO.Instance.SetCombatState( CombatState.CHOOSE_ACTION );

        if (null != UnitFinishedMoving) {
            UnitFinishedMoving(this, new EventArgs());
        }
    }

    /// <summary>
    /// Appends to the list passed in. The inner break adds at most one enemy for each neighbouring
    /// cell.
    /// </summary>
    public void GetNeighbordEnemies( ref List<BaseClass> enemies, Cell cell, List<Unit> enemyUnits )
    {
        List<Cell> neighbourCells = cell.GetNeighbours();
        for( int k = 0, m = neighbourCells.Count; k < m; ++k ) {
            for( int l = 0, n = enemyUnits.Count; l < n; ++l ) {
                if( enemyUnits[l].Cell == neighbourCells[k] ) {
                    enemies.Add( enemyUnits[l].CharacterClass );
                    break;
                }
            }
        }
    }

    public IEnumerator DoAttackOfOpportunity( List<BaseClass> potentialAOO, List<BaseClass> newPotentialAOO, SpriteRenderer spriteRenderer )
    {
        // An enemy in the old list but not the new one attacks, provided it can attack and can
        // make attacks of opportunity. The walk is paused until the static in-progress flag
        // clears.
        if (CharacterClass.CanBeHitWithAttackOfOpportunity) {
            for( int aoo = 0, cob = potentialAOO.Count; aoo < cob; ++aoo ) {
                if( !newPotentialAOO.Contains( potentialAOO[aoo] ) && potentialAOO[aoo].CanAttack && potentialAOO[aoo].CanDoAttackOfOpportunity ) {
                    Debug.Log( "ATTACK OF OPPORTUNITY" );
                    CharacterClass.SetAnimFloat( "Speed", 0 );
                    potentialAOO[aoo].DoAttackOfOpportunity( CharacterClass );

                    while( BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS ) {
                        yield return null;
                    }

                    bool isKnockedDown = CharacterClass.IsKnockedDown;
                    // The 0.35 second pause is skipped when the attack knocks the character down.
                    if( !isKnockedDown ) {
                        yield return new WaitForSeconds( 0.35f );
                    }
                    if( CharacterClass != null ) {
                        CharacterClass.SetAnimFloat( "Speed", CharacterClass.IsGoodGuy ? 100 : 1 );
                        CharacterClass.CanUndoMovement = false;

                        // A knockdown stops any further attacks of opportunity on this step.
                        if( CharacterClass.IsKnockedDown ) {
                            break;
                        }
                    }
                }
            }
        }
    }

    public virtual bool IsCellMovableTo(Cell cell)
    {
        // A cell can be a destination only if it is free and valid in combat.
        return (!cell.IsTaken  && cell.ValidHexInCombat);
    }

    public virtual bool IsCellTraversable(Cell cell)
    {
        // A cell held by any unit of the current player's side can be passed through. This uses
        // the grid's CurrentPlayerNumber, not this unit's PlayerNumber.
        Unit sOU = _cellGrid.Units.FindAll( c => c.PlayerNumber == _cellGrid.CurrentPlayerNumber ).Find( u => u.Cell == cell );

        if( sOU != null )
            return true;

        return !cell.IsTaken && cell.ValidHexInCombat;

    }

	public List<Cell> GetAvailableDestinations( List<Cell> cells, int movementPoints )
	{
		List<Cell> pathableCells = new List<Cell>();

		// Candidate cells are those within movementPoints hex distance of the unit's cell.
		List<Cell> destinations = cells.FindAll( c => IsCellMovableTo( c ) && !( c.GetDistance( Cell ) > movementPoints ) );
		List<Cell> traversableCells = cells.FindAll( c => IsCellTraversable( c ) && !( c.GetDistance( Cell ) > movementPoints ) );
		// The unit's own cell is added so paths can start from it.
		traversableCells.Add( Cell );

		foreach( var destination in destinations ) {
			if( destination.Equals( Cell ) ) {
				continue;
			}

			var path = FindPath( traversableCells, destination );

			var cost = path.Sum( c => c.MovementCost );
			// An empty path, meaning the cell cannot be reached, sums to 0 and is rejected. For
			// example, with 3 points a path of three cost-1 cells sums to 3 and is kept, and each
			// cell on it is added.
			if( cost > 0 && cost <= movementPoints ) {
				pathableCells.AddRange( path );
			}
		}

		// Drops the path cells that cannot be ended on and removes repeats.
		return pathableCells.FindAll( IsCellMovableTo ).Distinct().ToList();
	}

    public List<Cell> GetAvailableTargets(List<Cell> cells, BaseSkill skill)
    {
        // Starts with valid cells within skill.Range, then each filter below removes cells in
        // turn.
        var targets = cells.FindAll(c => c.GetDistance(Cell) <= skill.Range && c.ValidHexInCombat);

        /// Filters
        if (!skill.CanTargetSelf)
        {
            targets.Remove(Cell);
        }
        if (!skill.CanTargetEmptyCell)
        {
            targets.RemoveAll(c => !c.IsTaken);
        }

        if (skill.CanOnlyTargetEmptyCell) {
            targets.RemoveAll( c => c.IsTaken == true );
        }

        // Skills for allies keep only cells that hold a good-guy unit.
        if (skill.ForUseOnAlly && !skill.CanTargetEmptyCell)
        {
            for (int j = 0; j < targets.Count; j++)
            {
                var unitThere = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(targets[j]);
                if (unitThere == null || !unitThere.CharacterClass.IsGoodGuy)
                {
                    targets.RemoveAt(j--);
                }
            }
        }
        if (!skill.ForUseOnAlly && !skill.CanTargetEmptyCell)
        {
            for (int j = 0; j < targets.Count; j++)
            {
                // Cells with an obstacle are kept. Other cells need a unit that is not a good guy,
                // or a good guy under a CHARM debuff; every cell is cast to MyHexagon.
                if ( (targets[j] as MyHexagon).Obstacle == null)
                {
                    var unitThere = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(targets[j]);
                    if (unitThere == null || ((unitThere.CharacterClass.IsGoodGuy) && !unitThere.CharacterClass.HasDebuff(ResistType.CHARM) ))
                    {
                            targets.RemoveAt(j--);
                    }
                }
            }
        }
        targets.RemoveAll(c => c.ForceUntargettable == true);
        // For each enemy target, the cell one step further in the direction from caster to target
        // must exist, be valid and be free.
        if (skill.RequireEmptyCellBehind)
        {
            for (int j = 0; j < targets.Count; ++j)
            {
                var unitThere = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(targets[j]);
                if (unitThere != null && !unitThere.CharacterClass.IsGoodGuy)
                {
                    var direction = Hexagon.GetHexDirection(skill.Caster.StageObject.Cell, unitThere.Cell);
                    var Hex = unitThere.Cell.GetCelInDirection((int) direction);
                    if (Hex == null || !Hex.ValidHexInCombat || Hex.IsTaken)
                    {
                        targets.RemoveAt(j--);
                    }
                }
            }
        }

        return targets;
    }

    public void KnockbackCharacter(Cell attackerCell)
    {
        // Takes the cell behind this unit as seen from the attacker, and moves there only if that
        // cell is valid and free.
        var cell = Cell.GetCellBehind(attackerCell, true);
        if (cell != null && cell.ValidHexInCombat && !cell.IsTaken)
        {                                                                                                                                                  
            AttemptMoveToNewCell( cell, false, 0 );
        }
    }

    public List<Cell> FindPath(List<Cell> cells, Cell destination)
    {
        // Paths always start at the unit's current Cell.
        return _pathfinder.FindPath( GetGraphEdges(cells), Cell, destination );
    }

    /// <summary>
    /// Gives a node to each traversable cell and to the unit's own cell. Its edges go to
    /// traversable neighbours, weighted by the neighbour's MovementCost, and those neighbours can
    /// lie outside cells without a node of their own.
    /// </summary>
    protected virtual Dictionary<Cell, Dictionary<Cell, int>> GetGraphEdges (List<Cell> cells)
    {
        var graph = new Dictionary<Cell, Dictionary<Cell, int>>();

        foreach (var c in cells)
        {
            if (IsCellTraversable(c) || c.Equals(Cell))
            {
                graph[c] = new Dictionary<Cell, int>();

                foreach (var neighbour in c.GetNeighbours().FindAll(IsCellTraversable))
                {
                    graph[c][neighbour] = neighbour.MovementCost;
                }
            }
        }

        return graph;
    }
}
