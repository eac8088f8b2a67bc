/*
 * Builds and runs the dungeon map for one floor. DisplayMap makes one map tile per occupied grid
 * cell, or replays the fly-in animation for a floor that is already built. SetNewCurrentTile and
 * TryMoveToMapTile move the party between the four orthogonal neighbours of a tile, and ScoutTile
 * reveals up to three further tiles in a line. TilePathObject is the visual link between two
 * adjacent tiles; the Add*Path methods create one only when the pair has none in either order, and
 * moves check its Blocked and Locked flags first. Grid lookups go through
 * TioDungeons.Instance.TileGrid and the TilesFromObject dictionary. Camera and tile animations run
 * as coroutines that gate input through IsReadyToMove and IsCamAnimating, while the static
 * AbortScouting flag lets path construction stop a scouting run.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TIO.Quests;

/// <summary>
/// One visual link between two grid-adjacent tiles. The constructor instantiates the path prefab,
/// places it from tile A, works out Blocked from the BlockedDirection of both tiles, and queues the
/// Show animation. TileA and TileB keep the order given, but every pair lookup matches either
/// order.
/// </summary>
public class TilePathObject
{
    /// <summary>
    /// TryMoveToMapTile treats a Locked path the same as a Blocked one: it refuses the move and
    /// starts ScriptedEvent.
    /// </summary>
    public bool Locked;
    public bool Blocked;
    /// <summary>
    /// Node name of the event started when a move across this path is refused. It is filled from a
    /// BlockedPath trap only when the path is blocked and such a trap exists; otherwise it stays
    /// empty.
    /// </summary>
    public string ScriptedEvent = string.Empty;

    public TioDungeonTile TileA;
    public TioDungeonTile TileB;
    public GameObject TilePath;
    public Animator TilePathAnimator;

    public TilePathObject(TioDungeonTile a, TioDungeonTile b, Directions dir, Transform t)
    {
        TileA = a;
        TileB = b;

        // Parented to t, which the manager passes as the MapGrid transform.
        TilePath = GameObject.Instantiate(TioDungeons.Instance.TilePathPrefab, t);
        TilePathAnimator = TilePath.GetComponent<Animator>();
        // The offsets put the path near the midpoint between the tiles in DisplayMap's isometric
        // layout. A step of +1 in grid x moves a tile (174, 106) in world space, so Right sits
        // near half of that at (89, 53) and Left is its negative. A step of +1 in grid y moves it
        // (174, -106), giving Down (89, -53) and Up (-89, 53).
        switch (dir)
        {
            case Directions.Up:
                TilePath.transform.position = a.transform.position + new Vector3(-89, 53, 0f);
                // Up and Down links run along the other diagonal, so the sprite is mirrored
                // horizontally.
                TilePath.transform.localScale = new Vector3(-1f, 1f, 1f);

                // The link is blocked if either end forbids it: tile A blocks toward dir, or tile
                // B blocks the opposite direction back toward A.
                if (a.TileObject.BlockedDirection == dir || b.TileObject.BlockedDirection == Directions.Down)
                {
                    // Creating any blocked path sets this static flag, which ends a running
                    // RunScoutingAnimations loop at its next check.
                    DungeonMapManager.AbortScouting = true;
                    Blocked = true;
                    TilePathAnimator.SetTrigger("Blocked");
                }
                break;
            case Directions.Down:
                TilePath.transform.position = a.transform.position + new Vector3(89, -53f, 0f);
                TilePath.transform.localScale = new Vector3(-1f, 1f, 1f);

                if (a.TileObject.BlockedDirection == dir || b.TileObject.BlockedDirection == Directions.Up)
                {
                    DungeonMapManager.AbortScouting = true;
                    Blocked = true;
                    TilePathAnimator.SetTrigger("Blocked");
                }
                break;
            case Directions.Left:
                TilePath.transform.position = a.transform.position + new Vector3(-89, -53f, 0f);


                if (a.TileObject.BlockedDirection == dir || b.TileObject.BlockedDirection == Directions.Right)
                {
                    DungeonMapManager.AbortScouting = true;
                    Blocked = true;
                    TilePathAnimator.SetTrigger("Blocked");
                }
                break;
            case Directions.Right:
                TilePath.transform.position = a.transform.position + new Vector3(89, 53f, 0f);

                if (a.TileObject.BlockedDirection == dir || b.TileObject.BlockedDirection == Directions.Left)
                {
                    DungeonMapManager.AbortScouting = true;
                    Blocked = true;
                    TilePathAnimator.SetTrigger("Blocked");
                }
                break;
        }

        if(Blocked) {
            // Blocked paths take the event of the BlockedPath trap at index 0, so that a refused
            // move has something to play.
            TrapObject trap = QuestAndDialogueLoader.Instance.TrapManager.GetTrap(TrapType.BlockedPath, 0);
            if (trap != null)
                ScriptedEvent = trap.TrapNodeName;
        }

        // Every new path animates in. Show defers the Animator change to the end of the frame.
        Show(true);

    }

    /// <summary>
    /// Searches the manager's path list for the pair in either order. Returns false when no path
    /// object exists yet, so a link that has not been built reads as open.
    /// </summary>
    public static bool IsPathBlocked(TioDungeonTile a, TioDungeonTile b)
    {
        List<TilePathObject> pathObjs = TioDungeons.Instance.MapManager.TilePaths;
        foreach (TilePathObject pathTile in pathObjs)
        {
            if ((pathTile.TileA == a && pathTile.TileB == b)
                || (pathTile.TileA == b && pathTile.TileB == a))
            {
                return pathTile.Blocked;
            }
        }
        return false;
    }

    /// <summary>
    /// Drives only the Animator's hover bool; it does not check Blocked itself.
    /// </summary>
    public void SetHighlightBlockedPath(bool mouseOver)
    {
        TilePathAnimator.SetBool("BlockedMouseOver", mouseOver);
    }

    /// <summary>
    /// The Animator change lands at the end of the frame, not during this call. Each call queues
    /// its own coroutine, so the last one to run sets the final state.
    /// </summary>
    public void Show(bool visible)
    {
        SystemsManager.Instance.StartChildCoroutine(_show(visible));
    }

    private IEnumerator _show(bool visible)
    {
        yield return new WaitForEndOfFrame();
        TilePathAnimator.SetBool("Show", visible);
    }
}
/// <summary>
/// Holds the map tiles and path objects for the current floor and the party's position on them. It
/// is built with the floor's DungeonTime, finds the MapGrid object once, and relies on
/// TioDungeons.Instance for the tile grid and the path prefab.
/// </summary>
public class DungeonMapManager
{
    public DungeonTime DungeonTime { get; private set; }
    public BountyTile BountyEvent { get; protected set; }
    public TioDungeonTile CurrentTile { get; private set; }
    /// <summary>
    /// Cleared while tiles animate in or out and set again when they finish. TryMoveToMapTile and
    /// IsIdle both require it.
    /// </summary>
    public bool IsReadyToMove;
    /// <summary>
    /// True only while AnimateTilesOut runs.
    /// </summary>
    public bool TilesAnimating;
    public bool ShowingMap;
    public bool IsCamAnimating;
    public List<TilePathObject> TilePaths = new List<TilePathObject>();

    /// <summary>
    /// Every displayed tile of the built floor, in the order of the occupiedTiles list DisplayMap
    /// received. DisplayMap checks Tiles[0] to tell which floor is built.
    /// </summary>
    List<TioDungeonTile> Tiles = new List<TioDungeonTile>();
    /// <summary>
    /// Maps each grid TileObject to its displayed tile. Neighbour lookups index it directly, so a
    /// grid cell with no entry throws KeyNotFoundException.
    /// </summary>
    Dictionary<TileObject, TioDungeonTile> TilesFromObject = new Dictionary<TileObject, TioDungeonTile>();
    /// <summary>
    /// Tiles used for the camera pan limits in Update. SetTileVisible keeps the list free of
    /// duplicates.
    /// </summary>
    public List<TioDungeonTile> VisibleTiles = new List<TioDungeonTile>();
    private Transform MapTransform;
    private Vector3 FocusOnPosition;
    /// <summary>
    /// Overwritten on each TryMoveToMapTile call; null when the two tiles have no path object.
    /// </summary>
    public TilePathObject LastTilePathAccessed;


    /// <summary>
    /// Reset to false at the start of each scouting run.
    /// </summary>
    public static bool AbortScouting;
    /// <summary>
    /// Set by SetNewCurrentTile to whether any path around the current tile is blocked. FocusOnTile
    /// reads it to decide on the blocked-path dialogue.
    /// </summary>
    private bool CurrentPathBlocked;

    public bool IsIdle
    {
        // Idle means no scripted event is running, moves are allowed, and the camera is not being
        // animated.
        get { return !ScriptedDialogueSceneManager.Instance.IsEventRunning && IsReadyToMove && !IsCamAnimating; }
    }

    public int CurrentTime
    {
        get { return DungeonTime.CurrentTime; }
    }
    public int MaxTime { get; private set; }

    public DungeonMapManager(DungeonTime time)
    {
        DungeonTime = time;

        MaxTime = 51;

        // MapGrid must exist in the scene when the manager is built. Otherwise GameObject.Find
        // returns null and reading .transform throws.
        MapTransform = GameObject.Find("MapGrid").transform;
    }

    /// <summary>
    /// Set the bounty event for the given dungeon level. Any event will have a unique trigger node and unique location on the dungeon map.
    /// </summary>
    public void SetBountyEvent()
    {
        // BountyEvent is replaced on each call and is never left null. Its Event survives only if
        // the bounty check returned one and a random tile was found, because the check below
        // clears Event whenever Tile is null.
        BountyEvent = new BountyTile();
        BountyEvent.Event = RealmSimManager.Instance.BountiesManager.DoDungeonEventCheck();

        if (BountyEvent.Event != null)
        {
            BountyEvent.Tile = TioDungeons.Instance.GetRandomTile(true);

            if (BountyEvent.Tile != null)
            {
                // The chosen tile takes the event's name as its scripted event.
                BountyEvent.Tile.scriptedEventName = BountyEvent.Event.EventName;
            }
        }

        if (BountyEvent.Tile == null)
        {
            BountyEvent.Event = null;
        }

    }


    /// <summary>
    /// Check the given tile if it's neighbors should be scouted/revealed.
    /// </summary>
    /// <param name="tile"></param>
    public void ScoutTile(TioDungeonTile tile)
    {
        // Tiles already scouted are ignored. For a new scout, the hint is removed before the
        // animation coroutine starts.
        if (!tile.BeenScouted)
        {
            tile.RemoveScoutHint();
            SystemsManager.Instance.StartChildCoroutine(RunScoutingAnimations(tile));
        }
    }

    /// <summary>
    /// Sets the given tile as visible or not. Updates it's direction connections.
    /// </summary>
    /// <param name="tile">Tile to be changed.</param>
    public void SetTileVisible(TioDungeonTile tile, bool visible, bool showPathsOffTile)
    {
        // Hiding a tile only drops it from VisibleTiles; its path objects stay as they are.
        if (!visible)
        {
            VisibleTiles.Remove(tile);
        }
        else
        {
            if (!VisibleTiles.Contains(tile))
            {
                VisibleTiles.Add(tile);
            }
			
			// Paths are made only when asked. ShowTilePaths adds any missing path objects around
			// the tile.
			if(showPathsOffTile) {
				ShowTilePaths(tile);
			}
        }
    }

    public bool TryMoveToMapTile(TioDungeonTile tile)
    {
        // The path check runs before any other test. A blocked or locked link therefore refuses
        // the move and plays its event even while the camera is animating.
        LastTilePathAccessed = GetTilePath(CurrentTile, tile);

        if (LastTilePathAccessed != null)
        {
            if (LastTilePathAccessed.Blocked || LastTilePathAccessed.Locked)
            {
                NpcEventManager.Instance.StartNpcEvent(QuestEngine.Instance.CurrentlyActiveQuest, LastTilePathAccessed.ScriptedEvent);
                return false;
            }
        }

        // The target must be one of the four grid neighbours of the current tile. An adjacent tile
        // with no path object still passes. On success the new tile becomes current and the move's
        // time cost is charged.
        if (tile != null && !IsCamAnimating && IsReadyToMove && GetNeighborTiles(CurrentTile).Contains(tile))
        {
            SetNewCurrentTile(tile);
            DungeonTime.AdvanceTime(TimeActionEnum.MoveTile);
            return true;
        }
        return false;
    }

    Directions GetTileDirection(TioDungeonTile a, TioDungeonTile b)
    {
        // Tests the four offsets in the order left, right, up, down, where up is y - 1. Returns
        // None when b is not adjacent or lies outside the bounds GetTileInDirection accepts.
        TioDungeonTile left = GetTileInDirection(a, -1, 0);
        if (left != null && left == b)
        {
            return Directions.Left;
        }

        TioDungeonTile right = GetTileInDirection(a, 1, 0);
        if (right != null && right == b)
        {
            return Directions.Right;
        }

        TioDungeonTile up = GetTileInDirection(a, 0, -1);
        if (up != null && up == b)
        {
            return Directions.Up;
        }

        TioDungeonTile down = GetTileInDirection(a, 0, 1);
        if (down != null && down == b)
        {
            return Directions.Down;
        }


        return Directions.None;
    }

    TilePathObject GetTilePath(TioDungeonTile a, TioDungeonTile b)
    {

        // Linear search matching the pair in either order; the first match wins.
        foreach (TilePathObject tilePath in TilePaths)
        {
            if ((tilePath.TileA == a && tilePath.TileB == b)
                || (tilePath.TileA == b && tilePath.TileB == a))
            {
                return tilePath;
            }
        }

        return null;
    }

    public TilePathObject DoesTilePathExists(TioDungeonTile a, TioDungeonTile b)
    {

        // Same pair search as GetTilePath, but public. The Add*Path methods use it so a pair never
        // gets a second path.
        foreach (TilePathObject tilePath in TilePaths)
        {
            if ((tilePath.TileA == a && tilePath.TileB == b)
                || (tilePath.TileA == b && tilePath.TileB == a))
            {
                return tilePath;
            }
        }

        return null;
    }

    public TilePathObject AddLeftPath(TioDungeonTile a, TioDungeonTile b)
    {
        // An existing path for the pair is returned as is, and the direction of this method is
        // ignored. Otherwise a new path is created, oriented from a toward b, and registered in
        // TilePaths.
        TilePathObject tp = DoesTilePathExists(a, b);

        if (tp == null)
        {
            tp = new TilePathObject(a, b, Directions.Left, MapTransform);
            TilePaths.Add(tp);
        }

        return tp;
    }

    public TilePathObject AddRightPath(TioDungeonTile a, TioDungeonTile b)
    {
        // Same rule as AddLeftPath, with the new path oriented to the right of a.
        TilePathObject tp = DoesTilePathExists(a, b);

        if (tp == null)
        {
            tp = new TilePathObject(a, b, Directions.Right, MapTransform);
            TilePaths.Add(tp);

        }

        return tp;
    }

    public TilePathObject AddUpPath(TioDungeonTile a, TioDungeonTile b)
    {
        // Same rule as AddLeftPath, with the new path oriented up from a.
        TilePathObject tp = DoesTilePathExists(a, b);

        if (tp == null)
        {
            tp = new TilePathObject(a, b, Directions.Up, MapTransform);
            TilePaths.Add(tp);
        }

        return tp;
    }

    public TilePathObject AddDownPath(TioDungeonTile a, TioDungeonTile b)
    {
        // Same rule as AddLeftPath, with the new path oriented down from a.
        TilePathObject tp = DoesTilePathExists(a, b);

        if (tp == null)
        {
            tp = new TilePathObject(a, b, Directions.Down, MapTransform);
            TilePaths.Add(tp);
        }

        return tp;
    }

    /// <summary>
    /// Starts an animation that reveals unseen tiles in a directions from the given scout tile.
    /// </summary>
    /// <param name="tile"></param>
    /// <returns></returns>
    IEnumerator RunScoutingAnimations(TioDungeonTile tile)
    {
        AbortScouting = false;

        // The scout direction is the offset from the current tile to the scouted tile. For
        // example, current (4, 5) and scouted (5, 5) gives xDir 1 and yDir 0. For a neighbour this
        // is a single step on one axis.
        int xDir = tile.TileObject.x - CurrentTile.TileObject.x;
        int yDir = tile.TileObject.y - CurrentTile.TileObject.y;

        List<TioDungeonTile> tilesToScout = new List<TioDungeonTile>();

        FModSounds.Instance.PlayOneShot(FModEvents.LightTorch);

        yield return new WaitForSeconds(0.3f);
        FModSounds.Instance.PlayOneShot(FModEvents.ScoutingTile);

        // tilesToScout holds the scouted tile first and then each tile revealed. Its last entry is
        // where the walk continues from.
        tilesToScout.Add(tile);

        tile.UpdateConnections(true);
        tile.ScoutCheck(0f);

        yield return new WaitForSeconds(0.4f);

        // At most three loop passes. The post-decrement in the condition also spends a pass on a
        // change of direction, so each turn leaves one fewer tile to reveal.
        int numLeftToScout = 3;
        TioDungeonTile previousTile = tile;

        while (numLeftToScout-- > 0 && !AbortScouting)
        {
            TioDungeonTile next = GetTileInDirection(tilesToScout[tilesToScout.Count - 1], xDir, yDir);

            // With no tile ahead, the walk tries to turn, reading GetNeighborTiles in the order
            // up, right, down, left. Moving horizontally, it turns down (yDir 1) if only down is
            // open, or up if only up is open. Moving vertically, it turns right if only right is
            // open, or left if only left is open. If both sides or neither are open, the walk
            // ends.
            if (next == null)
            {
                List<TioDungeonTile> surrtiles = GetNeighborTiles(tilesToScout[tilesToScout.Count - 1]);
                if (xDir != 0)
                {
                    if (surrtiles[0] == null && surrtiles[2] != null)
                    {
                        xDir = 0;
                        yDir = 1;
                    }
                    else if (surrtiles[2] == null && surrtiles[0] != null)
                    {
                        xDir = 0;
                        yDir = -1;
                    }
                    else
                        break;
                }

                else if (yDir != 0)
                {
                    if (surrtiles[3] == null && surrtiles[1] != null)
                    {
                        xDir = 1;
                        yDir = 0;
                    }
                    else if (surrtiles[1] == null && surrtiles[3] != null)
                    {
                        xDir = -1;
                        yDir = 0;
                    }
                    else
                        break;
                }

                continue;
            }

            // Reaching a tile that is already scouted ends the walk.
            if (next.BeenScouted)
                break;

            // Secrets on a revealed tile are searched automatically.
            if (next.TileObject.secret != null)
            {
                next.TileObject.secret.DoSearch();
            }

            FModSounds.Instance.PlayOneShot(FModEvents.ScoutingTile);
            next.UpdateConnections(true, true);
            next.ScoutCheck(0f);
            tilesToScout.Add(next);
            previousTile = next;
            yield return new WaitForSeconds(0.4f);

        }

        // Time is charged per tile, capped at three. tilesToScout includes the starting tile, so
        // its count runs from 1 to 4; for example, the scouted tile plus two revealed tiles
        // charges 3. A run that was aborted is still charged for what it reached.
        DungeonTime.AdvanceTime(TimeActionEnum.Scouting, Mathf.Min(3, tilesToScout.Count));
    }

    /// <summary>
    /// Set the current tile that the party figures are on.
    /// </summary>
    /// <param name="tile"></param>
    public void SetNewCurrentTile(TioDungeonTile tile)
    {
        // The first current tile snaps the camera into place; later tiles are reached by the focus
        // tween.
        if (CurrentTile == null)
        {
            CameraAnimManager.Instance.ForceCameraPositionImmediately(tile.CachedWorldPosition);
            SetParticlesEnabled(true);
        }

        if (CurrentTile != null)
        {
            // The previous tile loses its current marker before the field changes.
            CurrentTile.SetAsCurrent(false);
        }
        CurrentTile = tile;
        if (CurrentTile != null)
        {
            FocusOnPosition = CurrentTile.CachedWorldPosition;
            SystemsManager.Instance.StartChildCoroutine(FocusOnTile(CurrentTile));
            CurrentTile.UpdateConnections(true);
            // Creates any missing paths around the new tile and records whether one is blocked,
            // for FocusOnTile's dialogue check.
            CurrentPathBlocked = ShowTilePaths(CurrentTile);
        }
    }

    /// <summary>
    /// Show and update the connections that can move in all directions from the given tile.
    /// </summary>
    /// <param name="tile"></param>
    public bool ShowTilePaths(TioDungeonTile tile)
    {
        // Returns true if any path touching the tile is blocked. Neighbours get their connections
        // updated as reachable only when this tile is the current one.
        bool pathBlocked = false;

        List<TioDungeonTile> neighbors = GetNeighborTiles(tile);
        foreach (TioDungeonTile neighbor in neighbors)
        {
            if (neighbor != null)
            {
                neighbor.UpdateConnections(CurrentTile == tile);

                TilePathObject tpObj = null;

                // The neighbour's grid offset picks the Add method, so a new path is oriented from
                // tile toward that neighbour. A path already made from the other side keeps its
                // own orientation.
                if (neighbor.TileObject.x < tile.TileObject.x)       //left
                {
                    tpObj = TioDungeons.Instance.MapManager.AddLeftPath(tile, neighbor);
                }
                else if (neighbor.TileObject.x > tile.TileObject.x)   //right
                {
                    tpObj = TioDungeons.Instance.MapManager.AddRightPath(tile, neighbor);
                }
                else if (neighbor.TileObject.y < tile.TileObject.y)   //up
                {
                    tpObj = TioDungeons.Instance.MapManager.AddUpPath(tile, neighbor);
                }
                else if (neighbor.TileObject.y > tile.TileObject.y)   //down
                {
                    tpObj = TioDungeons.Instance.MapManager.AddDownPath(tile, neighbor);
                }

                // Once one blocked path is found, later paths do not reset the result.
                if (!pathBlocked)
                {
                    pathBlocked = tpObj.Blocked;
                }
            }
        }

        return pathBlocked;
    }

    /// <summary>
    /// Animate the camera position to the given tile.
    /// </summary>
    /// <param name="tile"></param>
    /// <returns></returns>
    IEnumerator FocusOnTile(TioDungeonTile tile)
    {
        // Waits for DungeonTime to stop blocking input both before and after the camera move. The
        // tile is marked current, and the dialogue plays, only once input is free.
        IsCamAnimating = true;

        while (DungeonTime.IsBlockingInput())
        {
            yield return null;
        }

        // One-second linear tween from the present camera position to the tile.
        TinyTween.Vector3Tween tween = new TinyTween.Vector3Tween();
        tween.Start(CameraAnimManager.Instance.CameraPosition, tile.CachedWorldPosition, 1f, TinyTween.ScaleFuncs.Linear);

        FocusOnPosition = tile.CachedWorldPosition;

        // The first arrival at an entrance snaps the camera with no tween. If that tile has a
        // scripted event, the party figures are hidden; otherwise their active state is left as it
        // was.
        if (tile.TileObject.isEntrance && !tile.TileObject.hasPartyVisitedHere)
        {
            CameraAnimManager.Instance.CameraPosition = tile.CachedWorldPosition;

            if (tile.TileObject.scriptedEventName != string.Empty)
            {
                TioDungeons.Instance.PartyFigures.gameObject.SetActive(false);
            }
        }
        else
        {
            TioDungeons.Instance.PartyFigures.gameObject.SetActive(true);

            // Moves the camera each frame until the tween leaves the Running state.
            while (tween.State == TinyTween.TweenState.Running)
            {
                tween.Update(Time.deltaTime);

                CameraAnimManager.Instance.CameraPosition = tween.CurrentValue;

                yield return 0;
            }
        }


        while (DungeonTime.IsBlockingInput())
        {
            yield return null;
        }

        tile.SetAsCurrent(true);

        // The blocked-path dialogue plays only while the tile's DialoguePlayed is false, with the
        // first living party member as the speaker.
        if (CurrentPathBlocked && !CurrentTile.TileObject.DialoguePlayed)
        {
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.BLOCKED_PATH_TILE, PartyManager.Instance.GetCurrentAliveParty()[0]);
            DynamicDialogueManager.Instance.PlayDialogue();
        }
    }

    public TioDungeonTile GetTileInDirection(TioDungeonTile tile, int x, int y)
    {
        TioDungeons dungeon = TioDungeons.Instance;

        // The low bound is strict: the target coordinates must be greater than 0 and less than the
        // grid size. Row and column 0 therefore count as outside and return null, like an empty
        // cell. For example, a tile at x 1 with offset -1 reaches 0 and returns null.
        if (tile.TileObject.x + x > 0 && tile.TileObject.x + x < dungeon.TileGrid.GetLength(0)
            && tile.TileObject.y + y > 0 && tile.TileObject.y + y < dungeon.TileGrid.GetLength(1))
        {
            TileObject tileObj = dungeon.TileGrid[tile.TileObject.x + x, tile.TileObject.y + y];

            return tileObj == null ? null : TilesFromObject[tileObj];

        }

        return null;
    }



    public List<TioDungeonTile> GetNeighborTiles(TioDungeonTile tile)
    {
        // Always returns four entries, in the order up (y - 1), right, down, left, with null for
        // empty cells; scouting reads them by index. There is no bounds check, so a tile on the
        // outer edge of TileGrid makes the array access throw IndexOutOfRangeException.
        List<TioDungeonTile> neighbors = new List<TioDungeonTile>();

        TioDungeons dungeon = TioDungeons.Instance;
        TileObject up = dungeon.TileGrid[tile.TileObject.x, tile.TileObject.y - 1];
        TileObject right = dungeon.TileGrid[tile.TileObject.x + 1, tile.TileObject.y];
        TileObject down = dungeon.TileGrid[tile.TileObject.x, tile.TileObject.y + 1];
        TileObject left = dungeon.TileGrid[tile.TileObject.x - 1, tile.TileObject.y];

        if (up != null)
        {
            neighbors.Add(TilesFromObject[up]);
        }
        else
        {
            neighbors.Add(null);
        }

        if (right != null)
        {
            neighbors.Add(TilesFromObject[right]);
        }
        else
        {
            neighbors.Add(null);
        }

        if (down != null)
        {
            neighbors.Add(TilesFromObject[down]);
        }
        else
        {
            neighbors.Add(null);
        }

        if (left != null)
        {
            neighbors.Add(TilesFromObject[left]);
        }
        else
        {
            neighbors.Add(null);
        }

        return neighbors;
    }

    /// <summary>
    /// Return the current exit tile found in the tiles list.
    /// </summary>
    /// <returns></returns>
    public TioDungeonTile GetExitTile()
    {
        // Returns the first exit tile in Tiles order, or null if there is none.
        foreach (TioDungeonTile tile in Tiles)
        {
            if (tile.TileObject.isExit)
            {
                return tile;
            }
        }

        return null;
    }
    /// <summary>
    /// Return the map tile that displays the given tile object.
    /// </summary>
    /// <returns></returns>
    public TioDungeonTile GetMapTile(TileObject tile)
    {
        // Throws KeyNotFoundException for a tile object that has no map tile on the built floor.
        return TilesFromObject[tile];
    }

    /// <summary>
    /// Update the map tile grid camera panning limits.
    /// </summary>
    public void Update()
    {
        // The limits form a box around the visible tiles, padded by 35% of the screen size. For
        // example, a single visible tile at x 0 on a screen 1920 pixels wide allows camera x from
        // -672 to 672.
        if (!IsCamAnimating)
        {
            float minX = 99999.0f;
            float maxX = -99999.0f;
            float maxY = -99999.0f;
            float minY = 99999.0f;

            foreach (TioDungeonTile tile in VisibleTiles)
            {
                if (tile.transform.position.x < minX)
                {
                    minX = tile.transform.position.x - Screen.width * 0.35f;
                }
                if (tile.transform.position.x > maxX)
                {
                    maxX = tile.transform.position.x + Screen.width * 0.35f;
                }

                if (tile.transform.position.y < minY)
                {
                    minY = tile.transform.position.y - Screen.height * 0.35f;
                }

                if (tile.transform.position.y > maxY)
                {
                    maxY = tile.transform.position.y + Screen.height * 0.35f;
                }
            }

            Vector3 cameraPos = CameraAnimManager.Instance.CameraPosition;

            // Clamps x and y with Max and then Min, and keeps z unchanged.
            cameraPos = new Vector3(Mathf.Min(maxX, Mathf.Max(minX, cameraPos.x)), Mathf.Min(maxY, Mathf.Max(minY, cameraPos.y)), cameraPos.z);

            CameraAnimManager.Instance.CameraPosition = cameraPos;
        }
    }

    /// <summary>
    /// Instantiate all MapTileObjects from the occupied generated tiles list with a visual map object.
    /// </summary>
    /// <param name="occupiedTiles"></param>
    /// <param name="curTile"></param>
    public void DisplayMap(List<TileObject> occupiedTiles, TileObject curTile)
    {
		FModSounds.Instance.PlayMusic(FModEvents.MusicDungeonExploration);

        // The tiles are built once for each floor: a new floor's tiles replace the old floor's. Later calls for the same
        // floor only animate the existing tiles back in.
        if (Tiles == null || Tiles.Count == 0 || !occupiedTiles.Contains(Tiles[0].TileObject))
        {
            // Old tiles and path objects are destroyed and every lookup is cleared before the new
            // floor is built, so no entries from the previous floor remain.
            foreach (TioDungeonTile old in Tiles)
                GameObject.Destroy(old.gameObject);
            foreach (TilePathObject path in TilePaths)
                GameObject.Destroy(path.TilePath);
            TilePaths.Clear();
            TilesFromObject.Clear();
            VisibleTiles.Clear();
            Tiles = new List<TioDungeonTile>();
            int hOffset = 174;
            int vOffset = 106;

            Transform parentTransform = GameObject.Find("MapGrid").transform;


            TioDungeonTile tempCurTile = null;

            GameObject tempForInstantiate = Loader.Instance.LoadAsset("Prefabs/Dungeons/_Tiles/MapTileNormal.prefab", BundleEnum.Dungeons);

            int tileCount = 0;
            foreach (TileObject tile in occupiedTiles)
            {
                float nativeX = tile.x;
                float nativeY = tile.y;

                // Isometric projection. For example, tile (3, 1) lands at x (3 + 1) * 174 = 696
                // and y (3 - 1) * 106 = 212. Positions are floored to whole units and cached for
                // the later animations.
                float worldSpaceX = (nativeX + nativeY) * hOffset;
                float worldSpaceY = (nativeX - nativeY) * vOffset;

                GameObject tempObj = GameObject.Instantiate(tempForInstantiate, parentTransform);
                tempObj.transform.position = new Vector3(Mathf.Floor(worldSpaceX), Mathf.Floor(worldSpaceY));

                TioDungeonTile mapTileObject = tempObj.GetComponent<TioDungeonTile>();
                mapTileObject.TileObject = tile;
                mapTileObject.CachedWorldPosition = tempObj.transform.position;

                Tiles.Add(mapTileObject);
                TilesFromObject[tile] = mapTileObject;

                // New tiles start with their connections shown as not reachable.
                mapTileObject.UpdateConnections(false);

                if (curTile == tile)
                {
                    tempCurTile = mapTileObject;

                    // On a floor with only one occupied tile, the current tile takes the running
                    // quest name as its scripted event.
                    if (occupiedTiles.Count == 1)
                    {
                        tempCurTile.TileObject.scriptedEventName = PartyManager.Instance.CurrentlActiveQuestBeingRun;
                    }
                }
                tileCount++;
            }

            // Setting the current tile also creates the paths around it and starts the camera
            // focus.
            SetNewCurrentTile(tempCurTile);

            TioDungeons.Instance.SetPartyFiguresPosition(tempCurTile, true);

            IsReadyToMove = true;
            ShowingMap = true;

            DungeonTime.SetVisible(true);
        }
        else
        {
            SystemsManager.Instance.StartCoroutine(AnimateTilesIn());
        }

    }

    /// <summary>
    /// Animate the tiles into position, set the particles enabled, and move the camera into position.
    /// </summary>
    /// <returns></returns>
    public IEnumerator AnimateTilesIn()
    {
        // Input stays off until every tile has landed.
        IsReadyToMove = false;

        List<TinyTween.Vector3Tween> tweens = new List<TinyTween.Vector3Tween>();

        // tempTileList and tweens are parallel lists, so index i means the same tile in both. They
        // are removed from together, and i is stepped back so the next entry is not skipped.
        List<TioDungeonTile> tempTileList = new List<TioDungeonTile>(Tiles);

        foreach (TioDungeonTile mapTile in Tiles)
        {
            mapTile.transform.localScale = Vector3.one;
            // Each tile starts 1300 units below its cached position and rises over 1.5 seconds.
            // All tweens start together, so all tiles land together.
            mapTile.transform.position = new Vector3(mapTile.CachedWorldPosition.x, mapTile.CachedWorldPosition.y - 1300);
            mapTile.FadeIn();

            TinyTween.Vector3Tween tween = new TinyTween.Vector3Tween();
            tween.Start(mapTile.transform.position, mapTile.CachedWorldPosition, 1.5f, TinyTween.ScaleFuncs.SineEaseInOut);

            tweens.Add(tween);
        }

        // The party figures and the camera are placed on the current tile while the tiles rise.
        TioDungeons.Instance.SetPartyFiguresPosition(CurrentTile, true);
        SystemsManager.Instance.StartCoroutine(FocusOnTile(CurrentTile));

        while (tweens.Count > 0)
        {
            for (int i = 0; i < tweens.Count; ++i)
            {
                TinyTween.Vector3Tween tween = tweens[i];

                if (tween.State != TinyTween.TweenState.Running)
                {
                    tweens.RemoveAt(i);
                    tempTileList.RemoveAt(i--);
                    continue;
                }

                if (tempTileList[i] == null)
                {
                    // A null entry ends this frame's pass early; the remaining tweens are updated
                    // on a later frame.
                    break;
                }

                tween.Update(Time.deltaTime);
                tempTileList[i].transform.position = tween.CurrentValue;
            }
            yield return null;
        }

        // Paths reappear only after all tiles have landed.
        foreach (TilePathObject tileObject in TilePaths)
        {
            tileObject.Show(true);
        }

        IsReadyToMove = true;

        foreach (TioDungeonTile tile in Tiles)
        {
            // Tiles the party has visited, scouted or can see get their connections shown; the
            // rest are reset.
            tile.UpdateConnections(tile.TileObject.hasPartyVisitedHere || tile.BeenScouted || tile.IsVisible);
        }

        DungeonTime.SetVisible(true);
        ShowingMap = true;

        // The map dialogue is triggered with the first living party member.
        EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.DISPLAY_MAP, PartyManager.Instance.GetCurrentAliveParty()[0]);
        DynamicDialogueManager.Instance.PlayDialogue();
    }


    /// <summary>
    /// Returns an integer value indicating distance from t0 to t1. 
    /// </summary>
    /// <param name="t0"></param>
    /// <param name="t1"></param>
    /// <returns></returns>
    public int TileDistance(TioDungeonTile t0, TioDungeonTile t1)
    {
        // Straight-line grid distance, truncated toward zero. For example, (0, 0) to (3, 4) gives
        // 5, and (1, 1) to (2, 2) gives 1.414 and so 1.
        return (int)Vector2.Distance(new Vector2(t1.TileObject.x, t1.TileObject.y), new Vector2(t0.TileObject.x, t0.TileObject.y));
    }

    /// <summary>
    /// How far below its position each tile drops when animating out.
    /// </summary>
    private static float ANIM_OUT_OFFSET = 2500f;

    void SetParticlesEnabled(bool enabled)
    {
    }

    /// <summary>
    /// Animates the tiles out of position and fades out the current tile.
    /// </summary>
    /// <returns></returns>
    public IEnumerator AnimateTilesOut()
    {
        // The clock display, map flag and input are all turned off before any tile moves.
        DungeonTime.SetVisible(false);
        ShowingMap = false;

        IsReadyToMove = false;

        TilesAnimating = true;

        foreach (TilePathObject tileObject in TilePaths)
        {
            tileObject.Show(false);
        }

        List<TweenTileObj> tweens = new List<TweenTileObj>();
        List<TioDungeonTile> tempTileList = new List<TioDungeonTile>(Tiles);


        // The current tile is left out of the list, because ShowCurTileAnimOut animates it.
        tempTileList.Remove(CurrentTile);

        CurrentTile.UpdateConnections(false);

        float highestDistance = 0;
        for (int i = 0; i < tempTileList.Count; ++i)
        {
            TioDungeonTile mapTile = tempTileList[i];

            // Tiles that are not visible get no animation here.
            if (mapTile.IsVisible)
            {
                mapTile.UpdateConnections(false);

				int dist = TileDistance(mapTile, CurrentTile);
				// Visible tiles five or more units from the current tile fade out at once and are
				// not tweened, so highestDistance counts only tiles within four units.
				if (dist >= 5) {
					mapTile.FadeOut();
					continue;
				}

                if (dist > highestDistance)
                {
                    highestDistance = dist;
                }

                TweenTileObj tweenTileObj = new TweenTileObj();
                tweenTileObj.Tween.Start(mapTile.transform.position, 
                                         new Vector3(mapTile.transform.position.x, mapTile.transform.position.y - ANIM_OUT_OFFSET, 
                                         mapTile.transform.position.z), 1.5f, TinyTween.ScaleFuncs.SineEaseInOut);
                
                
                // Delay stores dist + 1; the start time below turns it into a stagger.
                tweenTileObj.Delay = dist + 1;

                tweenTileObj.Tile = mapTile;

                tweens.Add(tweenTileObj);
            }
        }

        float startTimer = Time.time;
        bool showCurTileAnimOut = true;
        while (tweens.Count > 0)
        {
            int totalRunning = 0;
            for (int i = 0; i < tweens.Count; ++i)
            {
                TweenTileObj tweenObj = tweens[i];

                // A finished tween fades its tile and is removed, with i stepped back to stay on
                // the next entry.
                if (tweenObj.Tween.State != TinyTween.TweenState.Running)
                {
                    tweenObj.Tile.FadeOut();
                    tweens.RemoveAt(i--);
                    continue;
                }

                // Start time is (highestDistance + 1 - (dist + 1)) * 0.25 = (highestDistance -
                // dist) * 0.25 seconds, so the farthest tiles drop first. With highestDistance 4,
                // a tile at distance 4 starts at 0 s and one at distance 1 starts at 0.75 s.
                float delayTime = ((highestDistance + 1) - tweenObj.Delay) * 0.25f;

                if((Time.time - startTimer) >= delayTime) {
                        totalRunning++;
                        tweenObj.Tween.Update(Time.deltaTime);
                        tweenObj.Tile.transform.position = tweenObj.Tween.CurrentValue;
                }


            }

            // The current tile starts its scale-out once every remaining tween has started. If no
            // visible tile lies within four units, the loop never runs and the current tile
            // animates out after it.
            if(totalRunning == tweens.Count && showCurTileAnimOut) {
                showCurTileAnimOut = false;
                SystemsManager.Instance.StartChildCoroutine(ShowCurTileAnimOut());
            }

            yield return null;
        }

        if (showCurTileAnimOut)
        {
            SystemsManager.Instance.StartChildCoroutine(ShowCurTileAnimOut());
        }

        // Clears when the other tiles finish; the current tile's own coroutine may still be
        // running.
        TilesAnimating = false;
    }

    IEnumerator ShowCurTileAnimOut()
    {
        // Grows the current tile's scale by 1.5 on each axis over one second while it fades; for
        // example, scale 1 ends at 2.5.
        Transform mapTransform = CurrentTile.transform;

        TinyTween.Vector3Tween tween = new TinyTween.Vector3Tween();
        tween.Start(mapTransform.localScale, mapTransform.localScale + new Vector3(1.5f, 1.5f, 1.5f), 1f, TinyTween.ScaleFuncs.SineEaseIn);

        CurrentTile.FadeOut();
        while (tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);

            mapTransform.localScale = tween.CurrentValue;

            yield return null;
        }

    }



    /// <summary>
    /// Pairs a tile with its drop tween and its stagger value for AnimateTilesOut.
    /// </summary>
    private class TweenTileObj
    {
        public TinyTween.Vector3Tween Tween = new TinyTween.Vector3Tween();
        public float Delay;
        public TioDungeonTile Tile;
    }
}
