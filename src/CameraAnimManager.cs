/*
 * Drives the main orthographic camera. Each LateUpdate picks one source for the working position
 * cameraPos, moves cameraPos toward it, then writes it to the camera transform rounded to whole
 * units with z fixed at -700. Sources are checked in order: the head of a queue of focus and shake
 * entries (or a fallback focus when the queue is empty), a followed stage object, the combat focus
 * transform, a scripted event's camera position, and free panning in the tile view. Input handlers
 * only accumulate CameraMoveThisFrame, which LateUpdate adds in where allowed and resets at its
 * end. Update sets the orthographic size from the zoom table unless CameraEffects has taken over
 * zoom through EffectsZoomOverride.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TinyTween;
using TIO.Quests;
using UnityEngine;
using UnityEngine.Events;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
public class CameraAnimManager : InputHandlerBase
{
    private static CameraAnimManager _instance;
    /// <summary>
    /// Queue of camera focus and shake entries; index 0 is the active one, and LateUpdate removes
    /// it when it finishes.
    /// </summary>
    private List<CameraFocusObject> mCameraAnimations = new List<CameraFocusObject>();
    /// <summary>
    /// When false, the combat branch of LateUpdate does not pan to a new combat focus and hands
    /// control straight to free movement.
    /// </summary>
    public static bool FOLLOW_ENABLE = false;

    public bool CameraControlsEnabled { get; set; }
    /// <summary>
    /// Latches true once any camera-axis input in HandleInput is non-zero; the conditional form
    /// keeps a later zero input from clearing it.
    /// </summary>
    public static bool MovedCameraThisFrame = false;
    /// <summary>
    /// Pan delta summed from MoveCamera calls during the frame; LateUpdate applies it only in
    /// free-movement combat or DungeonTileView, then zeroes it.
    /// </summary>
    public Vector2 CameraMoveThisFrame = Vector2.zero;

    [SerializeField]
    public CameraEffects Effects;

    private static Camera MainCamera;
    /// <summary>
    /// Fallback focus used whenever the queue is empty; LateUpdate removes only queued entries, so
    /// this keeps holding the camera until replaced or set to null.
    /// </summary>
    private CameraFocusObject mEmptyQueueFocus;
    /// <summary>
    /// Update indexes mZoomLevels with this value, so it must stay within the table's length;
    /// ToggleZoomLevel keeps it there.
    /// </summary>
    public int CameraZoomLevel = 0;             // Index of %height, default 100%
    private Vector3 mOriginPosition;
    private Quaternion mOriginRotation;
    public float mShakeDecay;
    public float mShakeIntensity;
    private Vector3 mCamVelocity = Vector3.zero;
    public CameraAnimManager()
    {
        IsCombatCameraAnimating = false;
    }
    // Make our zoom levels based on how much screen we want visible and what the default height of the screen is.
    // screen height / multiplier
    private float[] mZoomLevels = new float[]
        {
            1.001f,
            0.50005f,
        };

    /// <summary>
    /// Lazily finds the first CameraAnimManager in the scene and caches it; while none exists it
    /// returns null, and each later call searches again.
    /// </summary>
    public static CameraAnimManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(CameraAnimManager)) as CameraAnimManager;
            }
            return _instance;
        }
    }
    /// <summary>
    /// With player cleared, ForceCameraToPlayersLocation re-reads the party leader and the combat
    /// branch treats the next combat focus as new.
    /// </summary>
    public void ClearPlayer()
    {
        player = null;
    }
    /// <summary>
    /// Caches Camera.main on first use; if the cached camera is destroyed, Unity's null check fails
    /// and it is looked up again.
    /// </summary>
    public static Camera GetCamera()
    {
        if (MainCamera == null)
        {
            MainCamera = Camera.main;
        }
        return MainCamera;
    }
    private Transform player;
    private bool mAllowCameraFreeMovement = false;

    private Vector3    cameraPos;
    public Vector3 CameraPosition
    {
        get { return cameraPos; }
        set { cameraPos = value; }
    }

    /// <summary>
    /// Sets both the working position and the transform, so the next LateUpdate continues from here
    /// instead of pulling the camera back.
    /// </summary>
    public void ForceCameraPositionImmediately(Vector3 pos)
    {
        CameraPosition = pos;
        GetCamera().transform.position = RoundToNearestPixel(pos);
    }

    /// <summary>
    /// True while queued focus or shake entries remain; the empty-queue fallback does not count.
    /// </summary>
    public bool GetIsAnimating()
    {
        return mCameraAnimations.Count > 0;
    }

    /// <summary>
    /// Registers the two cursor axes (with an extra true flag) and the two camera axes against
    /// HandleInput and keeps the registrations in Inputs.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        EventManager.Instance.OnCombatEnd += OnCombatEnd;
        Inputs = new List<TioInputRegister>();
        if (TioInputManager.Instance != null)
        {
            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_HORIZ, HandleInput, this, true));
            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT, HandleInput, this, true));
            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_CAMERA_HORIZ, HandleInput, this));
            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_CAMERA_VERT, HandleInput, this));
        }

    }
    protected override void OnDisable()
    {
        EventManager.Instance.OnCombatEnd -= OnCombatEnd;
        base.OnDisable();
    }
    /// <summary>
    /// Re-reads each axis from the input manager instead of using inputValue, and negates the
    /// vertical axes. Camera axes scale by 1.3 per second and only queue a pan; an axis value of 1
    /// at 60 fps gives about 0.02 units per frame. Cursor axes move the cursor at 1500 units per
    /// second and return true only when they moved it; every other path returns false.
    /// </summary>
    bool HandleInput(TioInputAction action, float inputValue)
    {
        switch (action)
        {
            case TioInputAction.MOVE_CAMERA_HORIZ:
                {
                    float value = TioInputManager.Instance.HandleInput(TioInputAction.MOVE_CAMERA_HORIZ) * 1.3f * Time.deltaTime;
                    MoveCamera(new Vector2(value, 0));
                    MovedCameraThisFrame = MovedCameraThisFrame ? true : value != 0;
                    break;
                }
            case TioInputAction.MOVE_CAMERA_VERT:
                {
                    float value = -TioInputManager.Instance.HandleInput(TioInputAction.MOVE_CAMERA_VERT) * 1.3f * Time.deltaTime;
                    MoveCamera(new Vector2(0, value));
                    MovedCameraThisFrame = MovedCameraThisFrame ? true : value != 0;
                    break;
                }
            case TioInputAction.MOVE_HORIZ:
                {
                    float speed = TioInputManager.Instance.HandleInput(TioInputAction.MOVE_HORIZ) * 1500;
                    if (speed != 0)
                    {
                        TioInputManager.Instance.MoveCursor(new Vector2(speed * Time.deltaTime, 0.0f));
                        return true;
                    }
                    break;
                }
            case TioInputAction.MOVE_VERT:
                {
                    float speed = -TioInputManager.Instance.HandleInput(TioInputAction.MOVE_VERT) * 1500;
                    if (speed != 0)
                    {
                        TioInputManager.Instance.MoveCursor(new Vector2(0.0f, speed * Time.deltaTime));
                        return true;
                    }
                    break;
                }
        }
        return false;
    }

    /// <summary>
    /// Resets maxY so ForceCameraBackOnTile re-seeds its vertical limit instead of easing it.
    /// Resolves the leader's character transform if none is cached, then places the camera 50 units
    /// above it; with no leader or stage object, only maxY changes.
    /// </summary>
    public void ForceCameraToPlayersLocation()
    {
        maxY = 0;
        if (player == null && PartyManager.Instance.GetLeader() != null && PartyManager.Instance.GetLeader().StageObject != null)
        {
            player = PartyManager.Instance.GetLeader().StageObject.GetStageObjectCharacterTransform();
        }
        if (player != null)
        {
            cameraPos = player.position + new Vector3(0, 50, 0);
            GetCamera().transform.position = RoundToNearestPixel(cameraPos);
        }

    }
    public bool IsCombatCameraAnimating { get; private set; }
    /// <summary>
    /// With the two-entry table this cycles 0, 1, 0; the next Update applies the new size.
    /// </summary>
    public void ToggleZoomLevel()
    {
        CameraZoomLevel = CameraZoomLevel + 1 >= mZoomLevels.Length ? 0 : CameraZoomLevel + 1;
    }

    /// <summary>
    /// Passing null clears the fallback focus.
    /// </summary>
    public void AddQueueEmptyFocus(CameraFocusObject obj)
    {
        mEmptyQueueFocus = obj;
    }

    /// <summary>
    /// The orthographic size is half the visible height: ScreenHeight / (2 × level × CameraZoom).
    /// With height 1080 and zoom 1, level 1.001 gives about 539.5 and level 0.50005 gives about
    /// 1079.9, showing twice as much.
    /// </summary>
    public void Update()
    {
        if (!EffectsZoomOverride)
        {
            GetCamera().orthographicSize = Utility.ScreenHeight / (2 * mZoomLevels[CameraZoomLevel] * Effects.CameraZoom);
        }
    }

    public void ForceCameraOrthosizeBackToDefault()
    {
        GetCamera().orthographicSize = Utility.ScreenHeight / (2 * mZoomLevels[CameraZoomLevel] * Effects.CameraZoom);

    }

    private float RoundToNearestPixel(float unityUnits)
    {
        float valueInPixels = (unityUnits) * 512;
        valueInPixels = Mathf.Round(valueInPixels);
        float roundedUnityUnits = valueInPixels * 0.001953125f;
        return roundedUnityUnits;
    }

    /// <summary>
    /// Snaps x and y to whole units and always sets z to -700, so (10.6, -3.4, 0) becomes (11, -3,
    /// -700).
    /// </summary>
    public Vector3 RoundToNearestPixel(Vector3 pos)
    {
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        pos.z = -700f;
        return pos;
    }

    /// <summary>
    /// Runs only in edit mode, where LateUpdate returns early and does not move the camera.
    /// </summary>
    public void OnGUI()
    {
        if (Application.isEditor && !Application.isPlaying) GetCamera().orthographicSize = Utility.ScreenHeight * CameraZoomLevel;
    }

    /// <summary>
    /// Clearing player makes the next combat pick up its focus transform as a new target.
    /// </summary>
    private void OnCombatEnd(EndOfCombatReason reason)
    {
        player = null;
    }

    public void MoveCamera(Vector2 mov)
    {
        CameraMoveThisFrame += mov;
    }

    BaseUnitStageObject ObjectToFollow;
    /// <summary>
    /// While set, and with no focus entry active, LateUpdate tracks this object; pass null to stop.
    /// </summary>
    public void FollowObject(BaseUnitStageObject t)
    {
        ObjectToFollow = t;
    }
    private void LateUpdate()
    {
        if (Application.isEditor && !Application.isPlaying) { return; }
        // The camera logic runs only in dungeon or combat view; in other states cameraPos is left
        // unchanged but is still written to the transform below.
        if (GetCamera() && (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON || GameSceneManager.Instance.CurrentWorldState == WorldState.COMBAT_VIEW))
        {
            CameraFocusObject focus = null;
            // The fallback focus applies only when the queue is empty; otherwise the head of the
            // queue is active.
            if (mCameraAnimations.Count == 0 && mEmptyQueueFocus != null)
            {
                focus = mEmptyQueueFocus;
            }
            else if (GetIsAnimating())
            {
                focus = mCameraAnimations[0];
            }

            if (focus != null)
            {
                // While CameraEffects is zooming, the active entry is frozen: no movement, no
                // timers and no removal.
                if (!Effects.IsZooming)
                {
                    // On an entry's first active frame it records where it started; shakes jitter
                    // around startPos, and rotation is restored from startQuat when the entry
                    // ends.
                    if (!focus.isRunning)
                    {
                        focus.startPos = cameraPos;
                        focus.startQuat = GetCamera().transform.rotation;
                        focus.isRunning = true;
                    }
                    Vector3 focusViewportPoint = GetCamera().WorldToViewportPoint(focus.pos);
                    // World offset from the screen centre to the focus point; adding it to
                    // cameraPos gives the position that centres the focus.
                    Vector3 viewportOffset = focus.pos - GetCamera().ViewportToWorldPoint(new Vector3(0.5f, 0.5f, focusViewportPoint.z));
                    Vector3 centeredPos = cameraPos + viewportOffset;

                    // Gaps over 3000 units snap at once. Beyond 10 units, measured in x and y
                    // only, the camera eases by 4 × deltaTime of the gap; within 10 units it moves
                    // at a steady 50 units per second. A 100-unit gap at 60 fps closes about 6.7
                    // units on the first frame.
                    if (Vector3.Distance(centeredPos, cameraPos) > 3000)
                    {
                        cameraPos = centeredPos;
                    }
                    else
                    {
                        if (Vector2.Distance(cameraPos, centeredPos) > 10)
                        {
                            cameraPos = Vector3.Lerp(cameraPos, centeredPos, Time.deltaTime * 4.0f);
                        }
                        else
                        {
                            cameraPos = Vector3.MoveTowards(cameraPos, centeredPos, Time.deltaTime * 50.0f);
                        }

                        // Within one unit the camera snaps to the target; until then focusLength
                        // does not count down, so the hold time starts once it arrives.
                        if (Vector2.Distance(cameraPos, centeredPos) < 1.0f)
                        {
                            cameraPos = centeredPos;
                        }
                        else
                        {
                            focus.focusLength += Time.deltaTime;
                        }
                    }

                    // A shake overrides the pan result with a random offset in the screen plane
                    // around startPos, scaled by the remaining intensity.
                    if (focus.shakeIntensity > 0.0f)
                    {
                        Vector3 randomness = UnityEngine.Random.insideUnitSphere;
                        randomness.z = 0;
                        cameraPos = focus.startPos + randomness * focus.shakeIntensity;
                    }

                    focus.focusLength -= Time.deltaTime;
                    // Decay is subtracted per frame, not per second, so intensity 10 with decay
                    // 0.5 runs out after 20 frames.
                    focus.shakeIntensity -= focus.shakeDecay;

                    if (mCameraAnimations.Count > 0)
                    {
                        // Plain entries end when their hold time runs out; shake entries ignore
                        // focusLength and end once intensity reaches zero. Removing index 0 lets
                        // the next entry start on the next frame.
                        if ((focus.focusLength <= 0 && !focus.endOnShake) || (focus.endOnShake && focus.shakeIntensity <= 0))
                        {
                            GetCamera().transform.rotation = focus.startQuat;
                            mCameraAnimations.RemoveAt(0);
                        }
                    }
                }
            }
            else if (ObjectToFollow != null)
            {
                // Tracks the object at up to 400 units per second, keeping the camera's own z,
                // then clamps to the current tile.
                Vector3 pos = ObjectToFollow.GetCameraFocusPosition();
                pos.z = cameraPos.z;
                cameraPos = Vector3.MoveTowards(cameraPos, pos, Time.deltaTime * 400.0f);
                //Camera back on tile math
                if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON || GameSceneManager.Instance.CurrentWorldState == WorldState.COMBAT_VIEW)
                {
                    DungeonTile tile = TioDungeons.Instance.CurrentTile;
                    if (tile != null)
                    {
                        cameraPos = ForceCameraBackOnTile(tile, cameraPos);
                    }
                }
            }

            //Combat Cam Choices
            else if (StateManager.Instance.CurrentGameState == GameState.Combat)
            {
                DungeonTile tile = TioDungeons.Instance.CurrentTile;
                Transform combatPos = CombatEngineTIO.Instance.GetCombatFocusTransform();
                // A new combat focus transform takes control away from free movement and marks the
                // combat camera as animating.
                if (combatPos != player)
                {
                    mAllowCameraFreeMovement = false;
                    player = combatPos;
                    IsCombatCameraAnimating = true;
                }
                if (!mAllowCameraFreeMovement && player != null)
                {
                    Vector3 pos = new Vector3(player.position.x, player.position.y + 15, cameraPos.z);
                    // With FOLLOW_ENABLE off, free movement is granted at once. With it on, the
                    // camera pans only in x, at 650 units per second toward the focus, and stays
                    // in follow mode.
                    if (!CameraAnimManager.FOLLOW_ENABLE)
                    {
                        mAllowCameraFreeMovement = true;
                        IsCombatCameraAnimating = false;
                    }
                    else
                    {
                        cameraPos = Vector3.MoveTowards(cameraPos, new Vector3(pos.x, cameraPos.y, cameraPos.z), Time.deltaTime * 650.0f);
                    }
                }

                // In free movement, the frame's accumulated pan is applied and then clamped to the
                // tile.
                if (mAllowCameraFreeMovement && CameraControlsEnabled && !EffectsZoomOverride)
                {
                    cameraPos = cameraPos + new Vector3(CameraMoveThisFrame.x, CameraMoveThisFrame.y, 0);
                    cameraPos = ForceCameraBackOnTile(tile, cameraPos);

                }
                else
                {
                    // Otherwise, camera controls are re-enabled once the horizontal camera axis
                    // reads zero.
                    if (TioInputManager.Instance.HandleInput(TioInputAction.MOVE_CAMERA_HORIZ) == 0)
                    {
                        Instance.CameraControlsEnabled = true;
                    }
                }
            }
            else if (StateManager.Instance.CurrentGameState == GameState.ScriptedEvent && NpcEventManager.Instance.CurrentEvent != null && !TioDungeons.Instance.MapManager.IsCamAnimating)
            {
                // Holds the camera still while the dialogue loader waits on an animation;
                // otherwise it jumps to the event's camera position, clamped to the tile.
                if (!QuestAndDialogueLoader.Instance.WaitOnAnimToFinish)
                {
                    cameraPos = NpcEventManager.Instance.CurrentEvent.CameraPosition;
                    DungeonTile tile = TioDungeons.Instance.CurrentTile;
                        if (tile != null)
                        {
                            cameraPos = ForceCameraBackOnTile(tile, cameraPos);
                        }
                  }
            }
            else if (StateManager.Instance.CurrentGameState == GameState.DungeonTileView)
            {
                // free pan over the dungeon floor map to see what the dungeon looks like
                cameraPos = cameraPos + new Vector3(CameraMoveThisFrame.x, CameraMoveThisFrame.y, 0);
            }

        }

        // Runs even outside dungeon and combat view, so the transform always tracks cameraPos
        // outside edit mode.
        GetCamera().transform.position = RoundToNearestPixel(cameraPos);

        CameraMoveThisFrame = Vector2.zero;
    }
    
    /// <summary>
    /// Clamps a position so the view stays on the tile. Horizontally: for a tile at x 0 with width
    /// 3000 and a 1920-wide screen, x is kept within 960 to 2040; when the width test passes, it
    /// centres on the tile instead. Vertically, the tile extends down from its y. A tile shorter
    /// than the screen is centred; otherwise, with tile y 0, maxY 2000 and screen height 1080, y is
    /// kept within -1460 to -540.
    /// </summary>
    private Vector3 ForceCameraBackOnTile(DungeonTile curTile, Vector3 pos)
    {
        Vector3 retVec = pos;
        //Camera back on tile math
        float screenWidth = (Utility.ScreenWidth * .5f);
        float right = curTile.transform.position.x + curTile.TileWidth;
        float left = curTile.transform.position.x;
        if (Utility.ScreenWidth > curTile.transform.localPosition.x + curTile.TileWidth) //I have no idea what i did here but it works?
        {
            retVec.x = curTile.transform.position.x + curTile.TileWidth * .5f;
        }
        else
        {
            retVec.x = Mathf.Min(right - Utility.ScreenWidth / 2, Mathf.Max(left + Utility.ScreenWidth / 2, retVec.x));
        }
        float height = curTile.transform.position.y;
        if (Utility.ScreenHeight > curTile.TileHeight)
        {
            retVec.y = -curTile.TileHeight / 2 + height;
        }
        else
        {
            // A maxY of 0 means unset, so the first tile seeds it directly; after that it eases
            // toward the tile height at 100 units per second, so the lower limit shifts gradually
            // between tiles.
            if (maxY == 0)
            {
                maxY = curTile.TileHeight;
            }
            else 
            {
                maxY = Mathf.MoveTowards(maxY, curTile.TileHeight, Time.deltaTime * 100.0f);
            }
            retVec.y = Mathf.Min(-Utility.ScreenHeight / 2 + height, Mathf.Max(-(maxY - Utility.ScreenHeight/2) + height, retVec.y));
        }
        return retVec;
    }
    float maxY = 0;

    public bool IsCameraFocusingOnSpot()
    {
        return mCameraAnimations.Count > 0;
    }

    /// <summary>
    /// The target is clamped to the current tile when it is queued, and the entry runs after any
    /// entries already queued.
    /// </summary>
    public void AddCameraFocus(Vector3 position, float panSpeed, float focusLength)
    {
        position = ForceCameraBackOnTile(TioDungeons.Instance.CurrentTile,position);
        mCameraAnimations.Add(new CameraFocusObject(position, panSpeed, focusLength));
    }

    public void AddCameraShake(Vector3 position, float intensity, float decay)
    {
        // Remove all previous shakes. Causes them to add up and look weird with static end.
        for (int i = 0; i < mCameraAnimations.Count; i++)
        {
            // Drops only the first shake that has already started; shakes still waiting in the
            // queue stay.
            if (mCameraAnimations[i].isRunning && mCameraAnimations[i].shakeIntensity > 0.0f)
            {
                mCameraAnimations.RemoveAt(i);
                break;
            }
        }

        // Zero hold time and endOnShake true, so the entry ends when its intensity decays to zero.
        mCameraAnimations.Add(new CameraFocusObject(position, 0, 0, intensity, decay, true));
    }

    /// <summary>
    /// Set by CameraEffects while it drives zoom; it stops Update resetting the size and blocks
    /// combat free movement.
    /// </summary>
    public bool EffectsZoomOverride = false;
    /// <summary>
    /// When combat is active, hides the combat UI canvas at once, then fades the extra canvas
    /// groups out over 0.1 s.
    /// </summary>
    public void HideUi()
    {
        if (CombatEngineTIO.Instance.IsCombatActive)
            CombatEngineTIO.Instance.CombatUi.gameObject.GetComponent<CanvasGroup>().alpha = 0;
        StartCoroutine(_doShowHideUi(0));
    }

    /// <summary>
    /// Tweens the groups' alpha from the opposite end to alpha over 0.1 s, and showing waits 1.5 s
    /// first. It does nothing outside dungeon or combat view.
    /// </summary>
    IEnumerator _doShowHideUi(float alpha)
    {
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON || GameSceneManager.Instance.CurrentWorldState == WorldState.COMBAT_VIEW)
        {
            CanvasGroup[] groups = CombatEngineTIO.Instance.CanvasGroupsToShowHideWhenUiHidden;
            FloatTween t = new FloatTween();
            if (alpha == 1)
            {
                yield return new WaitForSeconds(1.5f);

            }
            t.Start(alpha == 0 ? 1 : 0, alpha, .1f, ScaleFuncs.Linear);
            while (t.State == TweenState.Running)
            {
                t.Update(Time.deltaTime);
                foreach (CanvasGroup g in groups)
                {
                    g.alpha = t.CurrentValue;
                }
                yield return null;
            }
        }
    }
    
    /// <summary>
    /// Restores the UI only in combat view with combat active: the main canvas at once, then the
    /// groups after the delay.
    /// </summary>
    public void ShowUi()
    {
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.COMBAT_VIEW && CombatEngineTIO.Instance.IsCombatActive)
        {
            CombatEngineTIO.Instance.CombatUi.gameObject.GetComponent<CanvasGroup>().alpha = 1;
            StartCoroutine(_doShowHideUi(1));
        }
    }
}
