/*
 * Builds and shows the dungeon map in two modes chosen by IsMinimap: a small minimap, or a
 * full-screen map that can be dragged. CreateMinimap spawns one tile prefab per occupied tile
 * under a render canvas and shifts them so the lowest corner sits at the origin. It then has a
 * shared render camera draw them into the content texture and, through CreateFogOfWarMask, into a
 * mask texture handed to the soft mask. Visibility changes fade the CanvasGroup in a coroutine,
 * and requests are ignored while a fade runs. In full-map mode, showing switches the game state to
 * ViewMap, and pointer down/up with Update track a drag offset.
 */
using System.Collections;
using System.Collections.Generic;
using RandomchaosLtd.SAUIM;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MinimapOverlay : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Static, so it is shared by all overlays; each CreateMinimap call replaces it with the newly
    /// built list.
    /// </summary>
    private static List<MinimapGameObject> mMiniMapObjects = new List<MinimapGameObject>();
    private bool mIsShowing = false;
    private bool mIsMouseDown = false;
    private GameObject mPlayerIcon;
    /// <summary>
    /// Accumulated drag offset; set to (-270, 20) when the full map is shown and grown by cursor
    /// movement in Update.
    /// </summary>
    private Vector2 mOffset = Vector3.zero;
    private Vector2 mLastPosition = Vector3.zero;
    private List<TileObject> mTilesVisited = new List<TileObject>();
    public bool IsMinimap = true;
    /// <summary>
    /// Tiles are spaced mTileSize + 2 = 18 units apart, scaled by mMinMapSize.
    /// </summary>
    private float mTileSize = 16;
    private Vector2 mLowestXYCoord;
    private SoftMaskScript mMaskScript;
    private bool HideFromView = false;
    /// <summary>
    /// Orthographic size used by both the map image render and the fog mask render.
    /// </summary>
    private static float orthoSizeForRender = 7.95f;
    private bool mPlayerIsVertical = false;
    private DungeonTile CurrentTile;
    private float mMinMapSize = 1.0f;
    private bool IsAnimatingInOrOut = false;

    /// <summary>
    /// Setting this re-applies the icon rotation with a direction of 1, giving 270 degrees when
    /// vertical and 0 otherwise.
    /// </summary>
    public bool PlayerIsVertical
    {
        get { return mPlayerIsVertical; }
        set
        {
            mPlayerIsVertical = value;
            SetPartyDirection(1);
        }
    }

    public void OnEnable()
    {

    }

    public void OnDisable()
    {

    }


    private void Awake()
    {
        // Looked up by hierarchy path, so renaming or moving these children breaks Awake.
        mMaskScript = transform.Find("MapContainer/FogOfWar/Draggable/Content").GetComponent<SoftMaskScript>();

        if (mPlayerIcon == null)
        {
            // The player icon is created once and parented under the FogOfWar container.
            mPlayerIcon = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Minimap/PlayerMinimapIcon.prefab"), Vector3.zero, Quaternion.identity);
            mPlayerIcon.transform.SetParent(transform.Find("MapContainer/FogOfWar/"), false);
        }

        // The minimap fades in at once; the full map is centered on screen, started hidden and its
        // alpha forced to 0.
        if (IsMinimap)
        {
            SetVisbility(true);
        }
        else
        {
            transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
            SetVisbility(false);
            GetComponent<CanvasGroup>().alpha = 0;
        }
        // The container's Mask and Image only turn on three seconds after Awake.
        StartCoroutine(EnableMapMaskAfterDelay());
    }

    IEnumerator EnableMapMaskAfterDelay()
    {
        yield return new WaitForSeconds(3);
        var tr = transform.Find("MapContainer");
        tr.GetComponent<Mask>().enabled = true;
        tr.GetComponent<Image>().enabled = true;
    }

    /// <summary>
    /// The whole call is dropped while a fade runs, so a toggle made mid-fade is lost and
    /// mIsShowing keeps its old value.
    /// </summary>
    public void SetVisbility(bool visibility)
    {
        if (!IsAnimatingInOrOut)
        {
            // HideFromView, set for single-tile dungeons, turns any show request into a hide.
            if (HideFromView == true)
                visibility = false;

            mIsShowing = visibility;

            // Only the full map changes game state and raycast blocking, and it enables or
            // disables this component, which also starts or stops Update and therefore dragging.
            if (!IsMinimap)
            {
                if (visibility == true)
                {
                    StateManager.Instance.ChangeGameState(GameState.ViewMap);
                    GetComponent<CanvasGroup>().blocksRaycasts = true;
                    enabled = true;

                    // Move the center of the map 
                    mOffset = new Vector2(-270, 20);

                    CreateFogOfWarMask();
                    OnPlayerMoveToNewTile(TioDungeons.Instance.CurrentTile);
                }
                else
                {
                    StateManager.Instance.ChangeGameState(GameState.PlayerControl);
                    GetComponent<CanvasGroup>().blocksRaycasts = false;
                    enabled = false;
                }
            }
            StartCoroutine(ShowHide(visibility, GetComponent<CanvasGroup>(), 3.0f));
        }
    }
    /// <summary>
    /// Alpha moves by speed times frame time each frame, so a speed of 3 takes about a third of a
    /// second from 0 to 1, then snaps to the exact end value.
    /// </summary>
    IEnumerator ShowHide(bool show, CanvasGroup group, float speed)
    {
        IsAnimatingInOrOut = true;
        if (show)
        {
            while (group.alpha < 1)
            {
                group.alpha += speed * Time.deltaTime;
                yield return null;
            }
            group.alpha = 1;
        }
        else
        {
            while (group.alpha > 0)
            {
                group.alpha -= speed * Time.deltaTime;
                yield return null;
            }
            group.alpha = 0;
        }
        IsAnimatingInOrOut = false;
    }

    /// <summary>
    /// Destroys the tile objects but leaves the list; CreateMinimap assigns a new one.
    /// </summary>
    private void UnloadMinimap()
    {
        for (int i = 0; i < mMiniMapObjects.Count; i++)
        {
            Destroy(mMiniMapObjects[i].obj);
        }
    }

    /// <summary>
    /// Records the visited tile, but the mask itself reads hasPartyVisitedHere from the dungeon's
    /// tiles; the redraw is skipped while the map is hidden from view.
    /// </summary>
    public void UpdateFogOfWar(TileObject obj)
    {
        mTilesVisited.Add(obj);
        if (!HideFromView)
            CreateFogOfWarMask();
    }

    public void CreateMinimap(List<TileObject> occupiedTiles, TileObject[,] tileGrid)
    {
        UnloadMinimap();

        // A dungeon with a single tile hides the map and sets HideFromView, which nothing in this
        // class resets.
        if (occupiedTiles.Count == 1)
        {
            HideFromView = true;
            SetVisbility(false);
            return;
        }

        var content = transform.Find("MapContainer/FogOfWar/Draggable/Content").gameObject;
        var obj = gameObject;
        List<MinimapGameObject> minimapObjects = new List<MinimapGameObject>();
        // Sentinels beyond any expected tile position, replaced by the first tile's values.
        Vector2 lowestXY = new Vector2(99999, 99999);
        Vector2 highestXY = new Vector2(-99999, -99999);
        mLowestXYCoord = new Vector2(99999, 99999);

        int count = 0;
        foreach (TileObject data in occupiedTiles)
        {
            // Tile (3, 2) at size 1 gives xMod 54 and yMod 36.
            float xMod = data.x * (mTileSize + 2) * mMinMapSize;
            float yMod = data.y * (mTileSize + 2) * mMinMapSize;

            if (data.x < mLowestXYCoord.x)
                mLowestXYCoord.x = data.x;
            if (data.y < mLowestXYCoord.y)
                mLowestXYCoord.y = data.y;

            if (xMod < lowestXY.x)
                lowestXY.x = xMod;
            if (xMod > highestXY.x)
                highestXY.x = xMod;

            if (yMod < lowestXY.y )
                lowestXY.y = yMod;
            if (yMod > highestXY.y)
                highestXY.y = yMod;

            // Any left or right neighbour picks the horizontal prefab, only up or down neighbours
            // the vertical one, and a tile with no neighbours falls back to horizontal.
            bool left  = TioDungeons.Instance.IsTileOccupied(data.x - 1, data.y);     
            bool right = TioDungeons.Instance.IsTileOccupied(data.x + 1, data.y);     
            bool up    = TioDungeons.Instance.IsTileOccupied(data.x, data.y - 1);     
            bool down  = TioDungeons.Instance.IsTileOccupied(data.x, data.y + 1);

            
            GameObject minimapObj = null;
            if (left || right)
                minimapObj = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Minimap/MinimapHoriz.prefab"), Vector3.zero, Quaternion.identity);
            else if (up || down)
                minimapObj = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Minimap/MinimapVert.prefab"), Vector3.zero, Quaternion.identity);

            if (minimapObj == null)
                minimapObj = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Minimap/MinimapHoriz.prefab"), Vector3.zero, Quaternion.identity); 

            // Tiles are parented under a scene object found by name, not under this overlay; y is
            // negated because UI y grows upward while grid y grows downward.
            minimapObj.GetComponent<RectTransform>().SetParent(GameObject.Find("RenderCanvas/Map").transform, false);
            minimapObj.GetComponent<RectTransform>().localPosition = new Vector3(xMod, -yMod);

            MinimapGameObject mObj = new MinimapGameObject(minimapObj, data.x, data.y);
            minimapObjects.Add(mObj);


            // Tiles are marked revealed only in minimap mode.
            if (IsMinimap)
                mObj.revealed = true;

            count++;
        }

        mMiniMapObjects = minimapObjects;


        // Shifts every tile by the smallest offsets, so with lowest xMod 18 and lowest yMod 36 the
        // tile at (18, -36) moves to (0, 0).
        float xResult =  -lowestXY.x;
        float yResult = lowestXY.y;

        for (int i = 0; i < minimapObjects.Count; i++)
        {
            RectTransform rt = minimapObjects[i].obj.GetComponent<RectTransform>();
            // The z of i gives each tile its own depth, and oldObjPos keeps the shifted position.
            rt.localPosition += new Vector3(xResult, yResult, i);
            minimapObjects[i].oldObjPos = minimapObjects[i].obj.GetComponent<RectTransform>().localPosition;
        }
        // The map image is rendered before the fog mask.
        CreateImageOfMap();
        CreateFogOfWarMask();

    }

    public void ShowHideMapView()
    {
        SetVisbility(!mIsShowing);
    }

    /// <summary>
    /// Vertical maps use 270 degrees for positive and 90 for negative direction, horizontal ones 0
    /// and 180; a direction of 0 leaves the rotation at 0.
    /// </summary>
    public void SetPartyDirection(int dir)
    {
        if (mPlayerIcon != null)
        {
            float rot = 0;

            if (PlayerIsVertical && dir > 0)
                rot = 270;
            else if (PlayerIsVertical && dir < 0)
                rot = 90;
            else if (!PlayerIsVertical && dir < 0)
                rot = 180;
            else if (!PlayerIsVertical && dir > 0)
                rot = 0;

            mPlayerIcon.GetComponent<RectTransform>().localEulerAngles = new Vector3(0, 0, rot);
        }
    }

    private void OnPlayerMoveToNewTile(DungeonTile tile)
    {

    }

    /// <summary>
    /// While dragging the full map, each frame adds the cursor movement since the last frame to
    /// mOffset.
    /// </summary>
    private void Update()
    {
        if (IsMinimap == false && mIsMouseDown == true)
        {
            var diff = TioInputManager.Instance.CursorPosition - mLastPosition;

            mOffset += diff;
            mLastPosition = TioInputManager.Instance.CursorPosition;
            OnPlayerMoveToNewTile(TioDungeons.Instance.CurrentTile);
        }
    }

    /// <summary>
    /// Renders the map tiles into the content RawImage's RenderTexture; the camera is enabled only
    /// for this manual Render and then disabled again.
    /// </summary>
    public void CreateImageOfMap()
    {
        var rawImage = transform.Find("MapContainer/FogOfWar/Draggable/Content").GetComponent<RawImage>();
        rawImage.enabled = true;

        int TexWidth = rawImage.texture.width;
        int TexHeight = rawImage.texture.height;

        var cam = GameObject.Find("RenderCamera").GetComponent<Camera>();
        cam.enabled = true;
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = new Color(0, 0, 0, 0);
        cam.orthographicSize = orthoSizeForRender;

        var currentTex = rawImage.texture as RenderTexture;
        cam.targetTexture = currentTex;
        cam.Render();
        cam.targetTexture = null;

        cam.enabled = false;
    }

    /// <summary>
    /// Tiles are paired by index with mMiniMapObjects, so that list must be at least as long as
    /// OccupiedTiles and in the same order.
    /// </summary>
    public void CreateFogOfWarMask()
    {
        var tileObjects = TioDungeons.Instance.OccupiedTiles;

        for (int i = 0; i < tileObjects.Count; i++)
        {
            var obj = tileObjects[i];
            var minimapO = mMiniMapObjects[i].obj;
            // The tile's own image is hidden and its FogOfWar child shown only for visited tiles,
            // so the render draws just the explored area.
            minimapO.GetComponent<Image>().enabled = false;
            minimapO.transform.Find("FogOfWar").gameObject.SetActive(obj.hasPartyVisitedHere);
        }


        // The mask image is sized to its texture and enabled only while the mask is being
        // rendered.
        var rawImage = transform.Find("MapContainer/FogOfWar/Draggable/Mask").GetComponent<RawImage>();
        rawImage.SetNativeSize();
        rawImage.enabled = true;

        int TexWidth = rawImage.texture.width;
        int TexHeight = rawImage.texture.height;

        var cam = GameObject.Find("RenderCamera").GetComponent<Camera>();
        cam.enabled = true;
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = new Color(0, 0, 0, 0);
        cam.orthographicSize = orthoSizeForRender;

        var currentTex = rawImage.mainTexture as RenderTexture;
        cam.targetTexture = currentTex;
        
        cam.Render();
        // The active render texture is set during the render and cleared afterwards along with the
        // camera target.
        RenderTexture.active = currentTex;

        // The freshly rendered texture becomes the soft mask's alpha mask.
        mMaskScript.AlphaMask = rawImage.texture;

        cam.targetTexture = null;
        RenderTexture.active = null;

        cam.enabled = false;
        rawImage.enabled = false;
    }

    /// <summary>
    /// Records the start position so the first drag frame adds no jump.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        mIsMouseDown = true;
        mLastPosition = TioInputManager.Instance.CursorPosition;

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        mIsMouseDown = false;
    }
}
