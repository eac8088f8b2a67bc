/*
 * Runs the turn state for a selected unit on the combat grid: it previews walk and sprint ranges,
 * draws the hovered path, steers that path away from attack-of-opportunity cells and cells to
 * avoid, and issues a move or a basic attack on release. Entering the state builds a
 * half-transparent ghost of the unit and computes the ranges. Press sets a held flag that blocks
 * path previews until release. A finished move applies injury effects, then either ends the turn
 * or opens a fresh state of this class so ranges are recomputed from the new cell. The range
 * lists, current path and icons are shared by all handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal class CellGridStateUnitSelected : CellGridState
{
	public CellGridStateUnitSelected(CellGrid cellGrid, Unit unit) : base(cellGrid)
	{
		this._unit = unit;
		this._pathsInRange = new List<Cell>();
		this._pathsInRangeSprint = new List<Cell>();
		this._allPathsInRange = new List<Cell>();
	}

	/// <summary>
	/// Handles the release half of a click; it clears the held flag first so later hover events can
	/// preview paths again.
	/// </summary>
	public override void OnCellClickedReleased(Cell cell)
	{
		if (cell.Selectable)
		{
			this.mMouseHeld = false;
			if (this.AttackableCells.Contains(cell))
			{
				if (this._unit.isMoving)
				{
					return;
				}
				// Attacks always use the first skill of the class; the state switches to waiting
				// before the target is reported.
				BaseSkill action = this._unit.CharacterClass.GetSkills()[0];
				CombatEngineTIO.Instance.SetQueuedAbility(action);
				this._cellGrid.CellGridState = new CellGridStateWaitingForInput(this._cellGrid, this._unit);
				CombatEngineTIO.Instance.CombatTargetSelected(cell);
				FModSounds.Instance.PlayOneShot(FModEvents.MouseClick);
				return;
			}
			else
			{
				// With no previewed path, the release only computes a preview for the hovered cell
				// and returns, so a later release is needed to move.
				if (this.mPath.Count == 0)
				{
					this.OnCellSelected(this.CurrentCellMouseOver);
					return;
				}
				if (this._unit.isMoving)
				{
					return;
				}
				if (cell.IsTaken)
				{
					this._cellGrid.CellGridState = new CellGridStateWaitingForInput(this._cellGrid, this._unit);
					TioInputManager.Instance.SetCursor(CursorType.HAND);
					return;
				}
				// The sprint list holds only cells beyond walk range, so a cell found there alone
				// means the move needs sprint points.
				bool inWalkRange = this._pathsInRange.Contains(cell);
				bool inSprintRange = this._pathsInRangeSprint.Contains(cell);
				if (!inWalkRange && !inSprintRange)
				{
					this._cellGrid.CellGridState = new CellGridStateWaitingForInput(this._cellGrid, this._unit);
				}
				else
				{
					// The callback is subscribed before Move so the finish event is caught; it
					// unsubscribes itself when it runs.
					this._unit.UnitFinishedMoving += this.FinishedMovingCallback;
					if (!inWalkRange)
					{
						this.didWeSprint = true;
						this._unit.CharacterClass.CanUndoMovement = false;
					}
					else
					{
						this.didWeSprint = false;
					}
					cell.PlayClickToMove();
					this._unit.Move(cell, this.mPath);
				}
			}
		}
		TioInputManager.Instance.SetCursor(CursorType.HAND);
	}

	public override void OnCellClicked(Cell cell)
	{
		if (cell.Selectable)
		{
			this.ClickedCell = cell;
			cell.OnClick();
			this.mMouseHeld = true;
		}
	}

	/// <summary>
	/// Uses the cell stored at state entry, so it must run after delayedStateEnter sets it. For
	/// example, with range 1, only enemies on cells at distance 1 or 0 are marked.
	/// </summary>
	public void _CheckForAttackableTargets()
	{
		BaseSkill baseSkill = this._unit.CharacterClass.GetSkills()[0];
		this.AttackableCells.Clear();
		foreach (BaseEnemy baseEnemy in CombatEngineTIO.Instance.GetEnemies())
		{
			if (baseEnemy.StageObject.Cell.GetDistance(this._unitCell) <= baseSkill.Range)
			{
				this.AttackableCells.Add(baseEnemy.StageObject.Cell);
				baseEnemy.StageObject.Cell.MarkAsAttackable();
			}
		}
	}

	/// <summary>
	/// Sprinting sums both damage effects and always ends the turn; for example, amounts 2 and 3
	/// give 5 crushing damage. A walk sums only MovingTakesDamage, and any MovingEndsTurn effect
	/// ends the turn.
	/// </summary>
	private void FinishedMovingCallback(object sender, EventArgs e)
	{
		this._unit.UnitFinishedMoving -= this.FinishedMovingCallback;
		CombatEngineTIO.Instance.MovedCharacter(this._unit.CharacterClass);
		if (this.didWeSprint)
		{
			List<InjuryEffectReasonObject> sprintEffects = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[]
			{
				InjuryEffectEnum.SprintingTakesDamage,
				InjuryEffectEnum.MovingTakesDamage
			}, this._unit.CharacterClass);
			float sprintDamage = 0f;
			for (int i = 0; i < sprintEffects.Count; i++)
			{
				sprintDamage += sprintEffects[i].InjuryEffect.Amount;
			}
			if (sprintDamage > 0f)
			{
				this._unit.CharacterClass.TakeDamage(null, DamageType.CRUSHING, sprintDamage, null, false);
			}
			CombatEngineTIO.Instance.GoToNextTurn();
			return;
		}
		List<InjuryEffectReasonObject> moveEffects = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[]
		{
			InjuryEffectEnum.MovingTakesDamage,
			InjuryEffectEnum.MovingEndsTurn
		}, this._unit.CharacterClass);
		float moveDamage = 0f;
		bool endsTurn = false;
		for (int j = 0; j < moveEffects.Count; j++)
		{
			if (moveEffects[j].InjuryEffect.TypeEnum == InjuryEffectEnum.MovingEndsTurn)
			{
				endsTurn = true;
			}
			else
			{
				moveDamage += moveEffects[j].InjuryEffect.Amount;
			}
		}
		if (moveDamage > 0f)
		{
			this._unit.CharacterClass.TakeDamage(null, DamageType.CRUSHING, moveDamage, null, false);
		}
		if (endsTurn)
		{
			CombatEngineTIO.Instance.GoToNextTurn();
			return;
		}
		GameObject.Find("Canvas/CombatUI/Skillbar").GetComponent<SkillbarUI>().SetCurrentlySelectedCharacter(this._unit.CharacterClass);
		// Starting a new state of this class re-runs state entry, so ranges and highlights are
		// rebuilt from the unit's new cell.
		this._cellGrid.CellGridState = new CellGridStateUnitSelected(this._cellGrid, this._unit);
	}

	public override void OnUnitClicked(Unit unit)
	{
	}

	public override void OnCellDeselected(Cell cell)
	{
		if (!this._unit.isMoving)
		{
			// Clears the path so a release on a cell that is no longer previewed falls into the
			// empty-path branch.
			this.mPath = new List<Cell>();
			foreach (Cell reachableCell in this._pathsInRange)
			{
				reachableCell.MarkAsReachable(false);
			}
			foreach (Cell sprintCell in this._pathsInRangeSprint)
			{
				sprintCell.MarkAsReachableWithSprint(false);
			}
			// Re-marks occupied cells on the old preview as obstructed after the range highlights
			// are reset.
			foreach (Cell pathCell in this.mCurrentTargetPath)
			{
				if (pathCell.IsTaken)
				{
					pathCell.MarkAsObstructed();
				}
			}
			if (this.AttackableCells.Contains(cell))
			{
				cell.MarkAsAttackable();
			}
			TioInputManager.Instance.SetCursor(CursorType.HAND);
		}
		if (this.MovementPreviewGhost != null)
		{
			this.MovementPreviewGhost.gameObject.SetActive(false);
		}
	}

	public override void OnCellSelected(Cell cell)
	{
		this.CurrentCellMouseOver = cell;
		if (this.AttackableCells.Contains(cell))
		{
			cell.MarkAsAttackableTarget();
			TioInputManager.Instance.SetCursor(CursorType.HOVER);
		}
		// Path previews are skipped while the unit moves, while a press is held, or outside
		// combat.
		if (!this._unit.isMoving && !this.mMouseHeld && StateManager.Instance.CurrentGameState == GameState.Combat)
		{
			this.DestroyAooIcons();
			this.mCurrentTargetPath = new List<Cell>();
			List<Cell> aooCells = new List<Cell>();
			if (!this._allPathsInRange.Contains(cell))
			{
				return;
			}
			// FindPath appears to return the destination at index 0, since that cell is the one
			// marked as the move target below.
			List<Cell> path = this._unit.FindPath(this._cellGrid.Cells, cell);
			List<Cell> alternativePath = new List<Cell>();
			if (path.Count > 0)
			{
				aooCells = this.CheckForAttackOfOpportunity(path, CombatEngineTIO.Instance.GetEnemies());
				if (aooCells.Count > 0)
				{
					// Attack-of-opportunity cells are made invalid only for the second search and
					// restored at once. The detour is taken only if it has the same length and
					// fewer such cells.
					for (int i = 0; i < aooCells.Count; i++)
					{
						aooCells[i].ValidHexInCombat = false;
					}
					alternativePath = this._unit.FindPath(this._cellGrid.Cells, cell);
					for (int j = 0; j < aooCells.Count; j++)
					{
						aooCells[j].ValidHexInCombat = true;
					}
					if (path.Count == alternativePath.Count)
					{
						List<Cell> alternativeAooCells = this.CheckForAttackOfOpportunity(alternativePath, CombatEngineTIO.Instance.GetEnemies());
						if (alternativeAooCells.Count < aooCells.Count)
						{
							path = alternativePath;
							aooCells = alternativeAooCells;
						}
					}
				}
				if (path.Count > 0)
				{
					IList<Cell> cellsToAvoid = CombatEngineTIO.Instance.CellGrid.CellsToAvoid;
					if (cellsToAvoid.Count > 0)
					{
						foreach (Cell avoidCell in cellsToAvoid)
						{
							avoidCell.ValidHexInCombat = false;
						}
						if (aooCells.Count > 0)
						{
							for (int k = 0; k < aooCells.Count; k++)
							{
								aooCells[k].ValidHexInCombat = false;
							}
						}
						alternativePath = this._unit.FindPath(this._cellGrid.Cells, cell);
						if (aooCells.Count > 0)
						{
							for (int l = 0; l < aooCells.Count; l++)
							{
								aooCells[l].ValidHexInCombat = true;
							}
						}
						foreach (Cell avoidCell in cellsToAvoid)
						{
							avoidCell.ValidHexInCombat = true;
						}
						// A detour from the cells-to-avoid search must fit the points the target
						// needs: walk points for a walk cell, walk plus sprint points otherwise.
						// It is accepted when it has no more attack-of-opportunity cells than the
						// current path.
						int maxPathLength = this._pathsInRange.Contains(cell) ? this._unit.CharacterClass.MovementPoints : (this._unit.CharacterClass.SprintPoints + this._unit.CharacterClass.MovementPoints);
						if (alternativePath.Count > 0 && alternativePath.Count <= maxPathLength)
						{
							List<Cell> avoidingAooCells = this.CheckForAttackOfOpportunity(alternativePath, CombatEngineTIO.Instance.GetEnemies());
							if (avoidingAooCells.Count <= aooCells.Count)
							{
								path = alternativePath;
								aooCells = avoidingAooCells;
							}
						}
					}
				}
				TioInputManager.Instance.SetCursor(CursorType.BOOT);
			}
			// One icon is spawned per entry, and a cell appears once per threat it leaves.
			for (int m = 0; m < aooCells.Count; m++)
			{
				GameObject aooIcon = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/Combat/HexPrefabs/AttackofOpportunity.prefab"), Vector3.zero, Quaternion.identity);
				aooIcon.transform.SetParent(aooCells[m].transform, false);
				this.aooIcons.Add(aooIcon);
			}
			if (aooCells.Count > 0)
			{
				this._unit.CharacterClass.StageObject.ShowFriendlyFireWarning();
			}
			this.mPath = path;
			if (path.Count > 0)
			{
				if (this._pathsInRange.Contains(path[0]))
				{
					path[0].MarkMoveTarget();
				}
				else
				{
					path[0].MarkAsSprintTarget();
				}
				if (this.MovementPreviewGhost != null)
				{
					this.MovementPreviewGhost.gameObject.SetActive(true);
					this.MovementPreviewGhost.CharacterSprite.color = new Color(this.MovementPreviewGhost.CharacterSprite.color.r, this.MovementPreviewGhost.CharacterSprite.color.g, this.MovementPreviewGhost.CharacterSprite.color.b, 0.5f);
					this.MovementPreviewGhost.transform.position = path[0].transform.position;
					this.MovementPreviewGhost.SetFacing(this.MovementPreviewGhost.transform.position.x > this._unit.transform.position.x);
				}
			}
			// Except also drops duplicates. Cells beyond walk range are drawn as sprint path, and
			// the rest as normal path; both go into mCurrentTargetPath for deselection.
			foreach (Cell sprintPathCell in path.Except(this._pathsInRange))
			{
				sprintPathCell.MarkAsSprintPath();
				this.mCurrentTargetPath.Add(sprintPathCell);
			}
			foreach (Cell pathCell in path.Except(this._pathsInRangeSprint))
			{
				pathCell.MarkAsPath();
				this.mCurrentTargetPath.Add(pathCell);
			}
		}
	}

	/// <summary>
	/// Walks the path from the first step to the destination, starting from the unit's cell.
	/// Whenever an adjacent enemy able to make an attack of opportunity is no longer adjacent after
	/// a step, the cell being left is recorded. For example, if an enemy is next to the start and
	/// the first step leaves it, the unit's own cell is returned. Each neighbour cell counts at
	/// most one enemy.
	/// </summary>
	private List<Cell> CheckForAttackOfOpportunity(List<Cell> path, IList<BaseEnemy> enemyUnits)
	{
		List<Cell> aooCells = new List<Cell>();
		List<BaseClass> previousThreats = new List<BaseClass>();
		path = new List<Cell>(path);
		// Reversed on a copy so the caller's path keeps its destination-first order.
		path.Reverse();
		Cell previousCell = null;
		List<Cell> neighbours = this._unit.Cell.GetNeighbours();
		for (int i = 0; i < neighbours.Count; i++)
		{
			for (int j = 0; j < enemyUnits.Count; j++)
			{
				if (enemyUnits[j].CanAttack && enemyUnits[j].CanDoAttackOfOpportunity && enemyUnits[j].StageObject.CharacterUnit.Cell == neighbours[i])
				{
					previousCell = this._unit.Cell;
					previousThreats.Add(enemyUnits[j]);
					break;
				}
			}
		}
		for (int k = 0; k < path.Count; k++)
		{
			Cell currentCell = path[k];
			List<BaseClass> currentThreats = new List<BaseClass>();
			neighbours = currentCell.GetNeighbours();
			for (int l = 0; l < neighbours.Count; l++)
			{
				for (int m = 0; m < enemyUnits.Count; m++)
				{
					if (enemyUnits[m].CanAttack && enemyUnits[m].CanDoAttackOfOpportunity && enemyUnits[m].StageObject.CharacterUnit.Cell == neighbours[l])
					{
						currentThreats.Add(enemyUnits[m]);
						break;
					}
				}
			}
			for (int n = 0; n < previousThreats.Count; n++)
			{
				if (!currentThreats.Contains(previousThreats[n]))
				{
					aooCells.Add(previousCell);
				}
			}
			previousCell = currentCell;
			previousThreats = currentThreats;
		}
		return aooCells;
	}

	private void DestroyAooIcons()
	{
		// Clears the warning flag together with the icons, since hovering recreates both.
		this._unit.CharacterClass.StageObject.ShowingFriendlyFireWarning = false;
		for (int i = 0; i < this.aooIcons.Count; i++)
		{
			UnityEngine.Object.Destroy(this.aooIcons[i]);
		}
		this.aooIcons = new List<GameObject>();
	}

	/// <summary>
	/// Any ghost left from an earlier entry is destroyed before delayedStateEnter builds a new one,
	/// so a refresh never leaves two ghosts.
	/// </summary>
	public override void OnStateEnter()
	{
		base.OnStateEnter();
		if (this.MovementPreviewGhost != null)
		{
			UnityEngine.Object.Destroy(this.MovementPreviewGhost.gameObject);
		}
		this.delayedStateEnter();
	}

	private void delayedStateEnter()
	{
		// The ghost is a copy of the unit's prefab with animation and collision off, hidden until
		// a path is previewed.
		this.MovementPreviewGhost = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset(this._unit.CharacterClass.ResourceObject, BundleEnum.CharacterClasses), Vector3.zero, Quaternion.identity).GetComponent<BaseUnitStageObject>();
		this.MovementPreviewGhost.transform.SetParent(GameObject.Find("Floor").transform);
		this.MovementPreviewGhost.SetStageObject(this.MovementPreviewGhost.gameObject);
		this.MovementPreviewGhost.GetAnimator().enabled = false;
		this.MovementPreviewGhost.CharacterSprite.color = new Color(this.MovementPreviewGhost.CharacterSprite.color.r, this.MovementPreviewGhost.CharacterSprite.color.g, this.MovementPreviewGhost.CharacterSprite.color.b, 0.5f);
		this.MovementPreviewGhost.DisableCollision();
		this.MovementPreviewGhost.gameObject.SetActive(false);
		this._unit.OnUnitSelected();
		this._unitCell = this._unit.Cell;
		this._unitCell.MarkAsCurrentTurn(this._unit.CharacterClass.IsGoodGuy, true);
		int sprintPoints = this._unit.CharacterClass.SprintPoints;
		int movementPoints = this._unit.CharacterClass.MovementPoints;
		List<InjuryEffectReasonObject> injuryEffects = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[]
		{
			InjuryEffectEnum.UnableToSprint,
			InjuryEffectEnum.DisableMovementChance
		}, this._unit.CharacterClass);
		foreach (InjuryEffectReasonObject injuryEffectReasonObject in injuryEffects)
		{
			InjuryEffectEnum typeEnum = injuryEffectReasonObject.InjuryEffect.TypeEnum;
			// UnableToSprint zeroes sprint points while the current combat round is at most its
			// amount. DisableMovementChance zeroes both kinds of points when a roll in 0 to 1 is
			// at most its amount, so an amount of 0.25 blocks movement about a quarter of the
			// time.
			if (typeEnum != InjuryEffectEnum.UnableToSprint)
			{
				if (typeEnum == InjuryEffectEnum.DisableMovementChance)
				{
					if (UnityEngine.Random.Range(0f, 1f) <= injuryEffectReasonObject.InjuryEffect.Amount)
					{
						movementPoints = 0;
						sprintPoints = 0;
					}
				}
			}
			else if (this._unit.CharacterClass.CurrentCombatRound <= injuryEffectReasonObject.InjuryEffect.Amount)
			{
				sprintPoints = 0;
			}
		}
		if (!this._unit.CanStillMove)
		{
			sprintPoints = 0;
			movementPoints = 0;
		}
		this._pathsInRange = this._unit.GetAvailableDestinations(this._cellGrid.Cells, movementPoints);
		// The second search uses the combined budget, and the walk cells are then removed from it,
		// leaving only the cells that sprinting adds.
		this._pathsInRangeSprint = this._unit.GetAvailableDestinations(this._cellGrid.Cells, movementPoints + sprintPoints);
		IEnumerable<Cell> cellsOutOfWalkRange = this._cellGrid.Cells.Except(this._pathsInRange);
		this._pathsInRangeSprint = this._pathsInRangeSprint.Except(this._pathsInRange).ToList<Cell>();
		this._allPathsInRange = new List<Cell>();
		this._allPathsInRange.AddRange(this._pathsInRange);
		this._allPathsInRange.AddRange(this._pathsInRangeSprint);
		// Cells beyond walk range are dimmed only when the unit can walk somewhere. Sprint cells
		// are among them but are re-marked as sprint-reachable afterwards, so that order matters.
		if (this._pathsInRange.Count > 0)
		{
			foreach (Cell otherCell in cellsOutOfWalkRange)
			{
				if (otherCell.IsTaken)
				{
					if (otherCell != this._unitCell)
					{
						otherCell.MarkAsObstructed();
					}
				}
				else
				{
					otherCell.MarkAsOutOfRange();
				}
			}
		}
		foreach (Cell reachableCell in this._pathsInRange)
		{
			reachableCell.MarkAsReachable(true);
		}
		foreach (Cell sprintCell in this._pathsInRangeSprint)
		{
			sprintCell.MarkAsReachableWithSprint(true);
		}
		this._CheckForAttackableTargets();
		this.DestroyAooIcons();
		List<BaseSkill> skills = CombatEngineTIO.Instance.GetCurrentCharactersTurn().GetSkills();
		CombatEngineTIO.Instance.SkillBarUiObject.ShowSelection(skills.Find((BaseSkill s) => s is MoveSkill));
		SystemsManager.Instance.StartChildCoroutine(this.RecheckCellsForMouseOver());
		// If the state was exited during entry, the new ghost is removed again.
		if (this.HasExited && this.MovementPreviewGhost != null)
		{
			UnityEngine.Object.Destroy(this.MovementPreviewGhost.gameObject);
		}
	}

	/// <summary>
	/// Turns off the collider of every reachable cell, yields once, and then turns them on again;
	/// as a Unity coroutine, that spans one frame.
	/// </summary>
	private IEnumerator RecheckCellsForMouseOver()
	{
		foreach (Cell reachableCell in this._pathsInRange)
		{
			reachableCell.gameObject.GetComponent<PolygonCollider2D>().enabled = false;
		}
		foreach (Cell sprintCell in this._pathsInRangeSprint)
		{
			sprintCell.gameObject.GetComponent<PolygonCollider2D>().enabled = false;
		}
		yield return null;
		foreach (Cell reachableCell in this._pathsInRange)
		{
			reachableCell.gameObject.GetComponent<PolygonCollider2D>().enabled = true;
		}
		foreach (Cell sprintCell in this._pathsInRangeSprint)
		{
			sprintCell.gameObject.GetComponent<PolygonCollider2D>().enabled = true;
		}
		yield break;
	}

	public override void OnStateExit()
	{
		this.HasExited = true;
		if (this.MovementPreviewGhost != null)
		{
			UnityEngine.Object.Destroy(this.MovementPreviewGhost.gameObject);
		}
		this.DestroyAooIcons();
		this._unit.OnUnitDeselected();
		// If unmarking throws, the remaining cells keep their marks, but the skill bar selection
		// is still hidden.
		try
		{
			foreach (Cell cell in this._cellGrid.Cells)
			{
				cell.UnMark();
			}
		}
		catch (Exception)
		{
		}
		CombatEngineTIO.Instance.SkillBarUiObject.HideSelection();
	}

	/// <summary>
	/// Re-entering rebuilds the ghost, ranges and highlights from the unit's current cell and
	/// points.
	/// </summary>
	public override void RefreshCellStates()
	{
		this.OnStateEnter();
	}

	private Unit _unit;

	/// <summary>
	/// Enemy cells within reach of the first skill, filled at state entry.
	/// </summary>
	private List<Cell> AttackableCells = new List<Cell>();

	public List<Cell> mCurrentTargetPath = new List<Cell>();

	/// <summary>
	/// The previewed path to the hovered cell, with the destination first; it is empty when there
	/// is no preview.
	/// </summary>
	public List<Cell> mPath = new List<Cell>();

	/// <summary>
	/// Cells reachable with walk points alone.
	/// </summary>
	private List<Cell> _pathsInRange;

	/// <summary>
	/// After state entry, holds only the cells reachable with sprint points added; this list shares
	/// no cells with the walk list.
	/// </summary>
	private List<Cell> _pathsInRangeSprint;

	private List<Cell> _allPathsInRange;

	private bool didWeSprint;

	private List<GameObject> aooIcons = new List<GameObject>();

	/// <summary>
	/// True between press and release; blocks path previews.
	/// </summary>
	private bool mMouseHeld;

	private BaseUnitStageObject MovementPreviewGhost;

	/// <summary>
	/// The unit's cell when the state was entered; attack range is measured from it.
	/// </summary>
	private Cell _unitCell;

	private Cell ClickedCell;

	private Cell CurrentCellMouseOver;

	private bool HasExited;
}
