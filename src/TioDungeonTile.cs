/*
 * One clickable tile on the dungeon map, owning its randomly chosen image, fog layers, highlight,
 * scout icon and event icon. Its TileObject supplies grid coordinates and visit state. TioDungeons
 * and its MapManager decide visibility, neighbours and the current tile, and this class calls back
 * into them on hover, when it becomes visible and when the party arrives. Pointer input is handled
 * only while IsVisible is set, which UpdateConnections turns on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class TioDungeonTile : MonoBehaviour,IPointerClickHandler,IPointerEnterHandler,IPointerExitHandler {

    [SerializeField]
    public GameObject Highlight;
    [SerializeField]
    public GameObject ScoutIcon;
    [SerializeField]
    public DungeonTileEventIcon EventIcon;
    [SerializeField]
    public GameObject FogCollision;
    private TileObject mTileObject;
    private bool TopFogVisible = true;
    public TioTileImage Image;
    [SerializeField]
    public Animator AnimController;
    [SerializeField]
    public Transform ImageHolder;
    [SerializeField]
    public Animator FogAnimator;
    [SerializeField]
    public Animator FogAnimatorTop;
    TinyTween.Vector2Tween EventTween = new TinyTween.Vector2Tween();
    public GameObject TilePathPrefab;
    public bool IsVisible;
    private bool mBeenScouted;
    [SerializeField]
    private SpriteRenderer[] FogMats;

    public TileObject TileObject {
        get {
            return mTileObject;
        }
        set {
            mTileObject = value;
            if (value != null) {
                // Depth is x minus y: a tile at x=3, y=1 gets z=2, so tiles on one diagonal share
                // depth.
                this.transform.position = new Vector3 (this.transform.position.x, this.transform.position.y, (mTileObject.y - mTileObject.x) * -1);
            }
        }
    }


    public bool BeenScouted {
        get {
            // A visited tile counts as scouted even if the flag was never set.
            return this.mBeenScouted || this.TileObject.hasPartyVisitedHere;
        }
        set {
            mBeenScouted = value;
        }
    }

    public Vector3 CachedWorldPosition;

    public void Awake ()
    {
        this.Highlight.SetActive (false);
        this.ScoutIcon.SetActive (false);
        FogCollision.SetActive (false);
        // The image comes from the first tile prefab of the current dungeon's tileset and is
        // parented under ImageHolder.
        this.Image = Instantiate (TileEngineHelper.Instance.GetTilesetDetails (TioDungeons.Instance.GetTileType ()).TilePrefabs [0])
            .GetComponent<TioTileImage> ();
        this.Image.transform.SetParent (ImageHolder);

        // A random normalized start time keeps neighbouring tiles' fog animations out of step.
        this.FogAnimator.Play ("TileFogAnim",0, UnityEngine.Random.Range (0f, 1f));

        foreach (var spriteRenderer in FogMats) {
            // Reading material gives each renderer its own instance, so the values below differ
            // per tile.
            Material m = spriteRenderer.material;

            // The start value lies between 4.5 and 6.25 and is negated half the time. Speed is ±1
            // times a value between 0.08 and 0.16.
            float startingValue = 6.25f - UnityEngine.Random.Range (0f, 1.75f);
            if (UnityEngine.Random.Range (0f, 1f) > .5f) {
                startingValue = startingValue*-1;
            }
            float speed = UnityEngine.Random.Range (0f, 1f) > 0.5f ? 1 : -1;
            m.SetFloat ("DistortionUV_WaveY_1", startingValue);
            m.SetFloat ("DistortionUV_Speed_1", speed * (.16f-UnityEngine.Random.Range(0f,.08f)));

        }
    }

    /// <summary>
    /// Marks the tile scouted and shows its event icon unless the party has already visited it.
    /// </summary>
    public void ScoutCheck (float perception)
    {
        BeenScouted = true;
        if (!this.TileObject.hasPartyVisitedHere) {
            EventIcon.ShowIcon (this.TileObject);
        }
    }

    public void UpdateConnections (bool show)
    {
        UpdateConnections (show, false);
    }

    public void UpdateConnections (bool show, bool showTilePaths)
    {
        // Fog collision is turned off whenever the tile is hidden or not yet visible; the show
        // branch turns it back on.
        if (!show || !IsVisible) {
            FogCollision.SetActive (false);
        }
        // MapManager is told in both cases. Only the show case fades the image in, sets IsVisible
        // and fires the Show trigger; hiding leaves IsVisible as it was.
        TioDungeons.Instance.MapManager.SetTileVisible (this, show, showTilePaths);
        if (show) {
           
            this.Image.FadeIn();
            FogCollision.SetActive (true);
            IsVisible = true;
            AnimController.SetTrigger ("Show");
            return;

        }

        

    }

    public void FadeOut ()
    {
        this.Image.FadeOut ();
    }
    public void FadeIn ()
    {
        
    }


    public void SetAsCurrent (bool isCurrent)
    {
        this.ScoutIcon.SetActive (false);
        // The event icon slides to y=145 on the current tile and y=71 otherwise.
        this.StartCoroutine (_PositionEventIcon (isCurrent ? new Vector2 (0f, 145f) : new Vector2 (0f, 71f)));
        if (!this.TileObject.hasPartyVisitedHere) {
            EventIcon.ShowIcon (TileObject);
            // NewTileExplored runs before hasPartyVisitedHere is set, so during that call the tile
            // still reads as unvisited.
            TioDungeons.Instance.NewTileExplored (this);
            this.TileObject.hasPartyVisitedHere = true;
        } else {
            this.EventIcon.MarkAsVisited (isCurrent);
            // Revisits clear MapManager's IsCamAnimating flag here.
            TioDungeons.Instance.MapManager.IsCamAnimating = false;
        }
        EventManager.Instance.TriggerPlayerMoveToNewTile (this);
    }

    private IEnumerator _PositionEventIcon (Vector2 endPos)
    {
        // After a 0.3 second delay, any running tween is stopped where it is, so the new 0.5
        // second sine ease starts from the icon's current local position.
        yield return new WaitForSeconds (0.3f);
        this.EventTween.Stop (TinyTween.StopBehavior.AsIs);
        yield return new WaitForEndOfFrame ();
        this.EventTween.Start (this.EventIcon.transform.localPosition, endPos, 0.5f, TinyTween.ScaleFuncs.SineEaseInOut);
        while (this.EventTween.State == TinyTween.TweenState.Running) {
            EventTween.Update (Time.deltaTime);
            this.EventIcon.transform.localPosition = this.EventTween.CurrentValue;
            yield return null;
        }

        yield break;
    }

    void IPointerClickHandler.OnPointerClick (UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (!this.IsVisible) {
            return;
        }
        TioInputManager.Instance.SetCursor (CursorType.HAND);
    }

    public void ClearFog ()
    {
        // The flag makes the ClearFog trigger fire only once per tile.
        if (TopFogVisible) {
            TopFogVisible = false;
            this.FogAnimatorTop.SetTrigger ("ClearFog");          
        }
        
    }

    public void MoveToTile ()
    {
        this.Highlight.SetActive (false);
        TioDungeons.Instance.SetPartyFiguresPosition (this);
        // Uses the same icon height that SetAsCurrent uses for the current tile.
        this.StartCoroutine (_PositionEventIcon (new Vector2 (0, 145)));
        this.RemoveHints ();
    }

    public void RemoveHints ()
    {
        TioInputManager.Instance.RemoveHint (TioInputAction.CONFIRM);
        TioInputManager.Instance.RemoveHint (TioInputAction.SCOUT_DUNGEON);
    }

    public void RemoveScoutHint ()
    {
        TioInputManager.Instance.RemoveHint (TioInputAction.SCOUT_DUNGEON);
    }

    void IPointerEnterHandler.OnPointerEnter (PointerEventData eventData)
    {
        if (!this.IsVisible) {
            return;
        }

        // Hover only reacts to neighbours of the current tile that are not already highlighted.
        if (TioDungeons.Instance.CurHighlightedTile == this 
            || TioDungeons.Instance.MapManager.GetNeighborTiles(TioDungeons.Instance.MapManager.CurrentTile).Contains(this)==false) {
            return;
        }
        FModSounds.Instance.PlayOneShot(FModEvents.HoverOverTile);
        this.Highlight.SetActive (true);

        TioInputManager.Instance.SetCursor (CursorType.BOOT);
        TioDungeons.Instance.SetHighlightedTile (this);
        TioInputManager.Instance.AddHint (TioInputAction.CONFIRM, "Move");
        TilePathObject tpo = TioDungeons.Instance.MapManager.DoesTilePathExists (this, TioDungeons.Instance.MapManager.CurrentTile);
        // If the path between this tile and the current one is blocked, it is highlighted instead.
        // Scout is offered only for tiles neither scouted nor visited.
        if (tpo != null && tpo.Blocked) {
            tpo.SetHighlightBlockedPath (true);
        } else if (!this.BeenScouted && !this.TileObject.hasPartyVisitedHere) {
            TioInputManager.Instance.AddHint (TioInputAction.SCOUT_DUNGEON, "Scout");
        }
    }

    void IPointerExitHandler.OnPointerExit (PointerEventData eventData)
    {
        if (!this.IsVisible) {
            return;
        }
        TioDungeons.Instance.SetHighlightedTile (null);
        this.ScoutIcon.SetActive (false);
        this.Highlight.SetActive (false);
        TioInputManager.Instance.SetCursor (CursorType.HAND);
        this.RemoveHints ();
        // Undoes the blocked-path highlight set on enter.
        TilePathObject tpo = TioDungeons.Instance.MapManager.DoesTilePathExists (this, TioDungeons.Instance.MapManager.CurrentTile);
        if (tpo != null && tpo.Blocked) {
            tpo.SetHighlightBlockedPath (false);
        }
    }



}
