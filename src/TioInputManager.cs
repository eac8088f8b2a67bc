/*
 * Routes keyboard, mouse and controller input to on-screen handlers, and keeps the pointer and the
 * button-hint icons in step with the device in use. Handlers register a callback for each action.
 * Each LateUpdate walks the registry from newest to oldest and polls HandleInput for each action;
 * a callback that returns true stops older registrations from seeing that action this frame. The
 * screens reached in that walk decide which hints the hint bar shows, and any change in that set
 * rebuilds them. Awake fills the icon tables that the icon lookups read, and one frame later sets
 * up the cursor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using HardShellStudios.CompleteControl;

/// <summary>
/// A single scene component reached through Instance. The static flags UsingController and
/// BlockInput are shared by every reader, including this class's Update and LateUpdate.
/// </summary>
public class TioInputManager : MonoBehaviour
{
    /// <summary>
    /// The float is the value HandleInput returned for the action this frame, and it may be zero.
    /// Returning true keeps the action marked as taken, so older registrations skip it; returning
    /// false frees it for them.
    /// </summary>
    public delegate bool InputHandler(TioInputAction action, float inputValue);

    private static TioInputManager _instance;

    /// <summary>
    /// Awake fills this with number keys 1 to 7, then Z, X, C, V, Q and E. Nothing in this class
    /// reads it.
    /// </summary>
    public static List<KeyCode> CombatShortcutPC = new List<KeyCode>();

    /// <summary>
    /// Backing field for the HintBar property; it stays null until a lookup finds a bar.
    /// </summary>
    private HintBar mHintBar;
    /// <summary>
    /// Each key is the enum value whose number equals the sprite's index in the array loaded in
    /// Awake.
    /// </summary>
    public Dictionary<InputIcons, Sprite> ControllerIcons = new Dictionary<InputIcons, Sprite>();
    /// <summary>
    /// For each joystick button and platform, the icon to show. Only buttons 0 to 3 have a PC
    /// entry.
    /// </summary>
    public Dictionary<KeyCode, Dictionary<PlatformEnum, InputIcons>> ControllerBtnNameMappings = new Dictionary<KeyCode, Dictionary<PlatformEnum, InputIcons>>();
    /// <summary>
    /// For each axis and platform, a list of icons. GetControllerIcon only ever uses index 0; the
    /// d-pad axes hold two icons, one per direction.
    /// </summary>
    public Dictionary<AxisCode, Dictionary<PlatformEnum, List<InputIcons>>> ControllerAxisNameMappings = new Dictionary<AxisCode, Dictionary<PlatformEnum, List<InputIcons>>>();

    public Texture2D HandCursor;
    public Texture2D BootCursor;
    public Texture2D HoverCursor;

    /// <summary>
    /// True while the reticle drives the pointer. Update sets it back to false when the mouse moves
    /// far enough.
    /// </summary>
    public static bool UsingController = false;
    /// <summary>
    /// When true, LateUpdate calls no callbacks and the set of focused screens becomes empty, which
    /// clears the hints.
    /// </summary>
    public static bool BlockInput = false;

    /// <summary>
    /// Pointer position in canvas units, scaled from Input.mousePosition in mouse mode or moved by
    /// MoveCursor in controller mode. The Vector3 given here converts to a Vector2 by dropping z.
    /// </summary>
    public Vector2 CursorPosition = new Vector3(0, 0, 0);
    /// <summary>
    /// Holds the last value passed to SetReticleVisible; MoveCursor ignores movement while it is
    /// false.
    /// </summary>
    public bool ReticleVisible { get; private set; }

    /// <summary>
    /// Found by tag in InitControllerCursor; LateUpdate places it every frame in controller mode.
    /// </summary>
    private RectTransform ControllerCursor;
    /// <summary>
    /// The reticle's first child. In controller mode SetCursor shows it for BOOT and HOVER and
    /// hides it for HAND.
    /// </summary>
    private RectTransform ControllerCursorOver;
    private ReticleCursorInputModule ReticleInput;
    /// <summary>
    /// Looked up by the name "Canvas" the first time it is needed; its size and anchored position
    /// convert between mouse, canvas and reticle coordinates.
    /// </summary>
    private RectTransform Canvas;

    /// <summary>
    /// Searches the scene only while the cached bar is null, so a destroyed bar is looked up again
    /// on the next access. The result can still be null when the scene has no HintBar.
    /// </summary>
    private HintBar HintBar
    {
        get
        {
            if (mHintBar == null)
            {
                mHintBar = GameObject.FindObjectOfType<HintBar>();
            }
            return mHintBar;
        }
    }

    /// <summary>
    /// Becomes true once InitCursor or the UpdateReticle coroutine has found the reticle input
    /// module on the EventSystem object.
    /// </summary>
    public bool IsFullyLoaded { get { return this.ReticleInput != null; } }

    [HideInInspector]

    public List<TioInputAction> ActionsUsedThisFrame = new List<TioInputAction>();

    /// <summary>
    /// Returns the cached instance, or else the first one found in the scene. Failing both, it
    /// spawns the global prefab and takes its component, unless the game is shutting down, in which
    /// case null is returned.
    /// </summary>
    public static TioInputManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // The scene is searched only while nothing is cached; later calls reuse the
                // reference until the object is destroyed.
                _instance = GameObject.FindObjectOfType(typeof(TioInputManager)) as TioInputManager;
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    // Loads the global prefab from the Global bundle and spawns it at the origin;
                    // the manager is the component on that object.
                    GameObject obj = (GameObject)Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = obj.GetComponent<TioInputManager>();
                }
            }
            return _instance;
        }
    }

    public void AddHint(TioInputAction input, string hintText)
    {
        this.HintBar.AddHint(input, hintText);
    }

    /// <summary>
    /// The reverse of AddHint, but it does nothing when the scene has no hint bar.
    /// </summary>
    public void RemoveHint(TioInputAction input)
    {
        if (this.HintBar != null)
        {
            this.HintBar.RemoveHint(input);
        }
    }

    /// <summary>
    /// Picks an icon in two steps. A switch names the hInput input the action reads, then that
    /// input's current binding decides the lookup. For example, PREV_GUILD_CATEGORY names VERT; if
    /// VERT were bound to controller Axis7 on XBOX, the result would be the first Axis7 icon, the
    /// d-pad up sprite. Actions missing from the switch, and bindings of any other type, give null.
    /// </summary>
    public Sprite GetControllerIcon(TioInputAction action)
    {
        string inputType = string.Empty;

        switch (action)
        {
            case TioInputAction.HOTBAR_LEFT:
            case TioInputAction.HOTBAR_RIGHT:
                // Both hotbar directions share one axis, so they share its icon.
                inputType = tioInput.HORIZ;
                break;
            case TioInputAction.HOTBAR_UP:
            case TioInputAction.HOTBAR_DOWN:
                inputType = tioInput.VERT;
                break;
            case TioInputAction.OPEN_GUILD_MANAGEMENT:
                inputType = tioInput.TRIANGLE_ACTION;
                break;

            case TioInputAction.HORIZ:
                inputType = tioInput.HORIZ;
                break;
            case TioInputAction.VERT:
                inputType = tioInput.VERT;
                break;
            case TioInputAction.SPEED_UP:
                inputType = tioInput.SPEED_UP;
                break;
            case TioInputAction.CONFIRM:
                inputType = tioInput.CONFIRM;
                break;
            case TioInputAction.CANCEL:
                inputType = tioInput.CANCEL;
                break;
            case TioInputAction.MOVE_HORIZ:
                inputType = tioInput.MOVE_HORIZ;
                break;
            case TioInputAction.MOVE_VERT:
                inputType = tioInput.MOVE_VERT;
                break;
            case TioInputAction.UNDO_MOVEMENT:
                // Undo shows the CANCEL icon, because HandleInput also reads the CANCEL binding
                // for it.
                inputType = tioInput.CANCEL;
                break;
            case TioInputAction.MOVE_CAMERA_HORIZ:
                inputType = tioInput.CAMERA_HORIZ;
                break;
            case TioInputAction.MOVE_CAMERA_VERT:
            case TioInputAction.SCROLL_LIST_VERT:
                inputType = tioInput.CAMERA_VERT;
                break;
            case TioInputAction.AUGMENT_BUTTON:
                inputType = tioInput.AUGMENT_BUTTON;
                break;
            // All five of these actions read ALT_ACTION in HandleInput too, so they show the same
            // icon.
            case TioInputAction.SCOUT_DUNGEON:
            case TioInputAction.SORT:
            case TioInputAction.CUSTOMIZE:
            case TioInputAction.LOOT_ALL:
            case TioInputAction.DEPLOYMENTPHASE_START:
                inputType = tioInput.ALT_ACTION;
                break;

            case TioInputAction.PREV_CHAR:
                inputType = tioInput.L1_ACTION;
                break;
            case TioInputAction.NEXT_CHAR:
                inputType = tioInput.R1_ACTION;
                break;
            case TioInputAction.PREV_TAB:
                inputType = tioInput.L2_ACTION;
                break;
            case TioInputAction.NEXT_TAB:
                inputType = tioInput.R2_ACTION;
                break;
            // HandleInput returns the signed VERT value for both guild-category actions, so both
            // show the VERT icon.
            case TioInputAction.PREV_GUILD_CATEGORY:
            case TioInputAction.NEXT_GUILD_CATEGORY:
                inputType = tioInput.VERT;
                break;
        }

        // An empty string means the switch had no case for this action.
        if (inputType != string.Empty)
        {
            // The binding is read at call time, so a rebound input shows its new icon.
            hInputDetails inputDetails = hInput.GetInputDetails(inputType);
            switch (inputDetails.Type)
            {
                // Axis bindings show the first icon of the axis list, so a d-pad axis shows its
                // left or up sprite.
                case KeyType.ControllerAxis:
                    return this.GetAxisButton(inputDetails.Axis, 0);

                // Key bindings show the icon for the primary positive key. GetButtonIcon indexes
                // ControllerBtnNameMappings directly, so that key must be one of the joystick
                // buttons added in Awake.
                case KeyType.KeyPress:
                    return this.GetButtonIcon(inputDetails.Positive.Primary);
            }
        }
        return null;
    }

    /// <summary>
    /// The new entry goes on top, so it is consulted before every entry already registered.
    /// </summary>
    public TioInputRegister RegisterInput(TioInputAction input, InputHandler cb, InputHandlerBase go)
    {
        return this.RegisterInput(input, cb, go, false);
    }

    /// <summary>
    /// LateUpdate walks InputRegistry from the end. Add therefore puts the new entry first in line,
    /// while forceToBottom inserts at index 0 and puts it last. The returned entry is the handle
    /// that RemoveRegisteredInput needs.
    /// </summary>
    public TioInputRegister RegisterInput(TioInputAction input, InputHandler cb, InputHandlerBase go, bool forceToBottom)
    {
        TioInputRegister reg = new TioInputRegister();
        reg.Action = input;
        reg.Callback = cb;
        reg.Obj = go;

        if (forceToBottom)
        {
            this.InputRegistry.Insert(0, reg);
        }
        else
        {
            this.InputRegistry.Add(reg);
        }

        return reg;
    }

    /// <summary>
    /// Removes one entry by reference. A handle already gone, including one LateUpdate dropped for
    /// a destroyed owner, leaves the list unchanged.
    /// </summary>
    public void RemoveRegisteredInput(TioInputRegister r)
    {
        this.InputRegistry.Remove(r);
    }

    /// <summary>
    /// Shows or hides only the reticle; the OS cursor is forced visible.
    /// </summary>
    public void SetReticleVisible(bool visible)
    {
        this.SetReticleVisible(visible, false);
    }

    /// <summary>
    /// With alsoPcCursor set, the OS cursor follows vis; otherwise it is made visible whatever vis
    /// is. The reticle image is switched on or off, and a real change of state while the reticle
    /// input module is still missing starts a coroutine to find it.
    /// </summary>
    public void SetReticleVisible(bool vis, bool alsoPcCursor)
    {
        // The tagged cursor may not exist on earlier calls, so the lookup is retried here while it
        // is missing.
        if (ControllerCursor == null)
        {
            InitControllerCursor();
        }

        if (alsoPcCursor)
        {
            Cursor.visible = vis;
        }
        else
        {
            Cursor.visible = true;
        }

        bool visChange = false;

        if (ReticleVisible != vis)
        {
            visChange = true;
        }

        ReticleVisible = vis;
        // Between scenes (a screen closed as the scene unloads) there is no reticle to show or hide.
        if (ControllerCursor != null)
        {
            ControllerCursor.GetComponent<Image>().enabled = ReticleVisible;
        }

        // This only runs on a change, so repeated calls with the same value start no extra
        // coroutines.
        if (visChange && ReticleInput == null)
        {
            StartCoroutine(UpdateReticle());
        }
    }

    /// <summary>
    /// Waiting until the end of the frame lets objects created during this frame be found. If no
    /// EventSystem exists, ReticleInput stays null and the next visibility change tries again.
    /// </summary>
    private IEnumerator UpdateReticle()
    {
        yield return new WaitForEndOfFrame();

        GameObject go = GameObject.Find("EventSystem");

        if (go != null)
        {
            ReticleInput = GameObject.Find("EventSystem").GetComponent<ReticleCursorInputModule>();
        }
        yield break;
    }

    /// <summary>
    /// Finds the object tagged Cursor. If there is none, both reticle fields keep their old values.
    /// </summary>
    public void InitControllerCursor()
    {
        GameObject controllerCursor = GameObject.FindGameObjectWithTag("Cursor");

        if (controllerCursor != null)
        {
            ControllerCursor = controllerCursor.GetComponent<RectTransform>();
            // The reticle is active only in controller mode.
            ControllerCursor.gameObject.SetActive(UsingController);
            // The first child is the hover overlay. It starts hidden until SetCursor asks for BOOT
            // or HOVER.
            if (ControllerCursor.transform.childCount > 0)
            {
                Transform child = ControllerCursor.transform.GetChild(0);
                if (child != null)
                {
                    ControllerCursorOver = child.GetComponent<RectTransform>();
                    ControllerCursorOver.gameObject.SetActive(false);
                }
            }

        }
    }

    /// <summary>
    /// Builds the icon tables before any lookup can run, then schedules PostAwake for the next
    /// frame.
    /// </summary>
    public void Awake()
    {        
        var icons = Loader.Instance.LoadAllControllerIcons();
        // The i-th loaded sprite is stored under enum value i, so the loaded array's order must
        // match the InputIcons order. A shorter array leaves the later enum values with no entry,
        // and reading one of those throws.
        for (int i = 0; i < icons.Length; i++)
        {
            ControllerIcons[(InputIcons)i] = icons[i];
        }

        // Buttons 0 to 3 get four entries each, including a PC key or click. Buttons 4 to 9 have
        // no PC entry, so GetButtonIcon returns null for them on PC.
        ControllerBtnNameMappings[KeyCode.JoystickButton0] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[KeyCode.JoystickButton0][PlatformEnum.XBOX] = InputIcons.XboxOne_a;
        ControllerBtnNameMappings[KeyCode.JoystickButton0][PlatformEnum.PS4] = InputIcons.PS4_x;
        ControllerBtnNameMappings[KeyCode.JoystickButton0][PlatformEnum.SWITCH] = InputIcons.Switch_b;
        ControllerBtnNameMappings[KeyCode.JoystickButton0][PlatformEnum.PC] = InputIcons.PC_leftClick;

        ControllerBtnNameMappings[KeyCode.JoystickButton1] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[KeyCode.JoystickButton1][PlatformEnum.XBOX] = InputIcons.XboxOne_b;
        ControllerBtnNameMappings[KeyCode.JoystickButton1][PlatformEnum.PS4] = InputIcons.PS4_circle;
        ControllerBtnNameMappings[KeyCode.JoystickButton1][PlatformEnum.SWITCH] = InputIcons.Switch_a;
        ControllerBtnNameMappings[KeyCode.JoystickButton1][PlatformEnum.PC] = InputIcons.PC_esc;

        ControllerBtnNameMappings[KeyCode.JoystickButton2] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[KeyCode.JoystickButton2][PlatformEnum.XBOX] = InputIcons.XboxOne_x;
        ControllerBtnNameMappings[KeyCode.JoystickButton2][PlatformEnum.PS4] = InputIcons.PS4_square;
        ControllerBtnNameMappings[KeyCode.JoystickButton2][PlatformEnum.SWITCH] = InputIcons.Switch_x;
        ControllerBtnNameMappings[KeyCode.JoystickButton2][PlatformEnum.PC] = InputIcons.PC_e;

        ControllerBtnNameMappings[KeyCode.JoystickButton3] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[KeyCode.JoystickButton3][PlatformEnum.XBOX] = InputIcons.XboxOne_y;
        ControllerBtnNameMappings[KeyCode.JoystickButton3][PlatformEnum.PS4] = InputIcons.PS4_triangle;
        ControllerBtnNameMappings[KeyCode.JoystickButton3][PlatformEnum.SWITCH] = InputIcons.Switch_y;
        ControllerBtnNameMappings[KeyCode.JoystickButton3][PlatformEnum.PC] = InputIcons.PC_q;

        ControllerBtnNameMappings[KeyCode.JoystickButton4] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[KeyCode.JoystickButton4][PlatformEnum.XBOX] = InputIcons.XboxOne_lb;
        ControllerBtnNameMappings[KeyCode.JoystickButton4][PlatformEnum.PS4] = InputIcons.PS4_l1;
        ControllerBtnNameMappings[KeyCode.JoystickButton4][PlatformEnum.SWITCH] = InputIcons.Switch_l;

        ControllerBtnNameMappings[KeyCode.JoystickButton5] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[KeyCode.JoystickButton5][PlatformEnum.XBOX] = InputIcons.XboxOne_rb;
        ControllerBtnNameMappings[KeyCode.JoystickButton5][PlatformEnum.PS4] = InputIcons.PS4_r1;
        ControllerBtnNameMappings[KeyCode.JoystickButton5][PlatformEnum.SWITCH] = InputIcons.Switch_r;

        ControllerBtnNameMappings[KeyCode.JoystickButton6] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[KeyCode.JoystickButton6][PlatformEnum.XBOX] = InputIcons.XboxOne_view;
        ControllerBtnNameMappings[KeyCode.JoystickButton6][PlatformEnum.PS4] = InputIcons.PS4_touchpad;
        ControllerBtnNameMappings[KeyCode.JoystickButton6][PlatformEnum.SWITCH] = InputIcons.Switch_minus;

        ControllerBtnNameMappings[KeyCode.JoystickButton7] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[KeyCode.JoystickButton7][PlatformEnum.XBOX] = InputIcons.XboxOne_menu;
        ControllerBtnNameMappings[KeyCode.JoystickButton7][PlatformEnum.PS4] = InputIcons.PS4_options;
        ControllerBtnNameMappings[KeyCode.JoystickButton7][PlatformEnum.SWITCH] = InputIcons.Switch_plus;

        ControllerBtnNameMappings[KeyCode.JoystickButton8] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[KeyCode.JoystickButton8][PlatformEnum.XBOX] = InputIcons.XboxOne_lsClick;
        ControllerBtnNameMappings[KeyCode.JoystickButton8][PlatformEnum.PS4] = InputIcons.PS4_l3;
        ControllerBtnNameMappings[KeyCode.JoystickButton8][PlatformEnum.SWITCH] = InputIcons.Switch_lsClick;

        ControllerBtnNameMappings[KeyCode.JoystickButton9] = new Dictionary<PlatformEnum, InputIcons>();
        ControllerBtnNameMappings[KeyCode.JoystickButton9][PlatformEnum.XBOX] = InputIcons.XboxOne_rsClick;
        ControllerBtnNameMappings[KeyCode.JoystickButton9][PlatformEnum.PS4] = InputIcons.PS4_r3;
        ControllerBtnNameMappings[KeyCode.JoystickButton9][PlatformEnum.SWITCH] = InputIcons.Switch_rsClick;

        // Every listed axis gets a list for each platform. Stick and trigger axes have empty PC
        // lists, so GetAxisButton returns null for them on PC.
        ControllerAxisNameMappings[AxisCode.Axis1] = new Dictionary<PlatformEnum, List<InputIcons>>();
        ControllerAxisNameMappings[AxisCode.Axis1][PlatformEnum.XBOX] = new List<InputIcons> { InputIcons.XboxOne_ls };
        ControllerAxisNameMappings[AxisCode.Axis1][PlatformEnum.PS4] = new List<InputIcons> { InputIcons.PS4_ls };
        ControllerAxisNameMappings[AxisCode.Axis1][PlatformEnum.SWITCH] = new List<InputIcons> { InputIcons.Switch_ls };
        ControllerAxisNameMappings[AxisCode.Axis1][PlatformEnum.PC] = new List<InputIcons> { };

        ControllerAxisNameMappings[AxisCode.Axis2] = new Dictionary<PlatformEnum, List<InputIcons>>();
        ControllerAxisNameMappings[AxisCode.Axis2][PlatformEnum.XBOX] = new List<InputIcons> { InputIcons.XboxOne_ls };
        ControllerAxisNameMappings[AxisCode.Axis2][PlatformEnum.PS4] = new List<InputIcons> { InputIcons.PS4_ls };
        ControllerAxisNameMappings[AxisCode.Axis2][PlatformEnum.SWITCH] = new List<InputIcons> { InputIcons.Switch_ls };
        ControllerAxisNameMappings[AxisCode.Axis2][PlatformEnum.PC] = new List<InputIcons> { };

        ControllerAxisNameMappings[AxisCode.Axis4] = new Dictionary<PlatformEnum, List<InputIcons>>();
        ControllerAxisNameMappings[AxisCode.Axis4][PlatformEnum.XBOX] = new List<InputIcons> { InputIcons.XboxOne_rs };
        ControllerAxisNameMappings[AxisCode.Axis4][PlatformEnum.PS4] = new List<InputIcons> { InputIcons.PS4_rs };
        ControllerAxisNameMappings[AxisCode.Axis4][PlatformEnum.SWITCH] = new List<InputIcons> { InputIcons.Switch_rs };
        ControllerAxisNameMappings[AxisCode.Axis4][PlatformEnum.PC] = new List<InputIcons> { };

        ControllerAxisNameMappings[AxisCode.Axis5] = new Dictionary<PlatformEnum, List<InputIcons>>();
        ControllerAxisNameMappings[AxisCode.Axis5][PlatformEnum.XBOX] = new List<InputIcons> { InputIcons.XboxOne_rs };
        ControllerAxisNameMappings[AxisCode.Axis5][PlatformEnum.PS4] = new List<InputIcons> { InputIcons.PS4_rs };
        ControllerAxisNameMappings[AxisCode.Axis5][PlatformEnum.SWITCH] = new List<InputIcons> { InputIcons.Switch_rs };
        ControllerAxisNameMappings[AxisCode.Axis5][PlatformEnum.PC] = new List<InputIcons> { };

        ControllerAxisNameMappings[AxisCode.Axis6] = new Dictionary<PlatformEnum, List<InputIcons>>();
        // The d-pad axes hold two icons, left then right for Axis6 and up then down for Axis7 on
        // the consoles. Index 0 is the one GetControllerIcon shows.
        ControllerAxisNameMappings[AxisCode.Axis6][PlatformEnum.XBOX] = new List<InputIcons> { InputIcons.XboxOne_dpadLeft, InputIcons.XboxOne_dpadRight };
        ControllerAxisNameMappings[AxisCode.Axis6][PlatformEnum.PS4] = new List<InputIcons> { InputIcons.PS4_dpadLeft, InputIcons.PS4_dpadRight };
        ControllerAxisNameMappings[AxisCode.Axis6][PlatformEnum.SWITCH] = new List<InputIcons> { InputIcons.Switch_left, InputIcons.Switch_right };
        ControllerAxisNameMappings[AxisCode.Axis6][PlatformEnum.PC] = new List<InputIcons> { InputIcons.PC_a, InputIcons.PC_d };

        ControllerAxisNameMappings[AxisCode.Axis7] = new Dictionary<PlatformEnum, List<InputIcons>>();
        ControllerAxisNameMappings[AxisCode.Axis7][PlatformEnum.XBOX] = new List<InputIcons> { InputIcons.XboxOne_dpadUp, InputIcons.XboxOne_dpadDown };
        ControllerAxisNameMappings[AxisCode.Axis7][PlatformEnum.PS4] = new List<InputIcons> { InputIcons.PS4_dpadUp, InputIcons.PS4_dpadDown };
        ControllerAxisNameMappings[AxisCode.Axis7][PlatformEnum.SWITCH] = new List<InputIcons> { InputIcons.Switch_up, InputIcons.Switch_down };
        ControllerAxisNameMappings[AxisCode.Axis7][PlatformEnum.PC] = new List<InputIcons> { InputIcons.PC_a, InputIcons.PC_d };

        ControllerAxisNameMappings[AxisCode.Axis9] = new Dictionary<PlatformEnum, List<InputIcons>>();
        ControllerAxisNameMappings[AxisCode.Axis9][PlatformEnum.XBOX] = new List<InputIcons> { InputIcons.XboxOne_lt };
        ControllerAxisNameMappings[AxisCode.Axis9][PlatformEnum.PS4] = new List<InputIcons> { InputIcons.PS4_l2 };
        ControllerAxisNameMappings[AxisCode.Axis9][PlatformEnum.SWITCH] = new List<InputIcons> { InputIcons.Switch_zl };
        ControllerAxisNameMappings[AxisCode.Axis9][PlatformEnum.PC] = new List<InputIcons> { };

        ControllerAxisNameMappings[AxisCode.Axis10] = new Dictionary<PlatformEnum, List<InputIcons>>();
        ControllerAxisNameMappings[AxisCode.Axis10][PlatformEnum.XBOX] = new List<InputIcons> { InputIcons.XboxOne_rt };
        ControllerAxisNameMappings[AxisCode.Axis10][PlatformEnum.PS4] = new List<InputIcons> { InputIcons.PS4_r2 };
        ControllerAxisNameMappings[AxisCode.Axis10][PlatformEnum.SWITCH] = new List<InputIcons> { InputIcons.Switch_zr };
        ControllerAxisNameMappings[AxisCode.Axis10][PlatformEnum.PC] = new List<InputIcons> { };

        // Thirteen keys in a fixed order: Alpha1 to Alpha7, then Z, X, C, V, Q and E.
        CombatShortcutPC.Add(KeyCode.Alpha1);
        CombatShortcutPC.Add(KeyCode.Alpha2);
        CombatShortcutPC.Add(KeyCode.Alpha3);
        CombatShortcutPC.Add(KeyCode.Alpha4);
        CombatShortcutPC.Add(KeyCode.Alpha5);
        CombatShortcutPC.Add(KeyCode.Alpha6);
        CombatShortcutPC.Add(KeyCode.Alpha7);
        CombatShortcutPC.Add(KeyCode.Z);
        CombatShortcutPC.Add(KeyCode.X);
        CombatShortcutPC.Add(KeyCode.C);
        CombatShortcutPC.Add(KeyCode.V);
        CombatShortcutPC.Add(KeyCode.Q);
        CombatShortcutPC.Add(KeyCode.E);

        // PostAwake waits one frame before setting up the cursor.
        StartCoroutine(PostAwake());
    }

    /// <summary>
    /// Fetches the reticle module and sets OS cursor visibility only while the reticle transform is
    /// still unknown; the cursor image is set on every call. An object named EventSystem must exist
    /// at that point, because GetComponent is called on the lookup result.
    /// </summary>
    public void InitCursor()
    {
        if (ControllerCursor == null)
        {
            ReticleInput = GameObject.Find("EventSystem").GetComponent<ReticleCursorInputModule>();
            // The OS cursor is hidden in controller mode and shown in mouse mode.
            Cursor.visible = UsingController ? false : true;
        }

        this.SetCursor(CursorType.HAND);
    }

    /// <summary>
    /// Yielding 0 waits one frame, then sets up the cursor and shows the reticle, leaving the OS
    /// cursor visible.
    /// </summary>
    private IEnumerator PostAwake()
    {
        yield return 0;

        InitCursor();
        SetReticleVisible(true);
    }

    /// <summary>
    /// Looks up the key's per-platform table and returns the sprite for SystemsManager.Platform, or
    /// null if that platform has no entry. For example, JoystickButton4 on PC gives null, while a
    /// key that was never added throws.
    /// </summary>
    public Sprite GetButtonIcon(KeyCode key)
    {
        if (ControllerBtnNameMappings[key].ContainsKey(SystemsManager.Platform))
        {
            return ControllerIcons[ControllerBtnNameMappings[key][SystemsManager.Platform]];
        }

        return null;
    }

    /// <summary>
    /// Returns the icon at the given index in the axis list for the current platform, or null if
    /// the list is too short. For example, Axis6 on XBOX with index 1 gives the d-pad right sprite,
    /// and any stick axis on PC gives null because its list is empty.
    /// </summary>
    public Sprite GetAxisButton(AxisCode axis, int index)
    {
        var axisIcon = ControllerAxisNameMappings[axis][SystemsManager.Platform];
        if (axisIcon != null && axisIcon.Count > index)
        {
            return ControllerIcons[axisIcon[index]];
        }

        return null;
    }

    /// <summary>
    /// In mouse mode, swaps the OS cursor texture with its hotspot at the top-left corner. In
    /// controller mode it only toggles the hover overlay, and does nothing if the overlay was never
    /// found.
    /// </summary>
    public void SetCursor(CursorType cursor)
    {
        if (!TioInputManager.UsingController)
        {
            switch (cursor)
            {
                case CursorType.HAND:
                    Cursor.SetCursor(HandCursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CursorType.BOOT:
                    Cursor.SetCursor(BootCursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CursorType.HOVER:
                    Cursor.SetCursor(HoverCursor, Vector2.zero, CursorMode.Auto);
                    break;
            }
        }
        else
        {
            if (ControllerCursorOver != null)
            {
                switch (cursor)
                {
                    case CursorType.HAND:
                        ControllerCursorOver.gameObject.SetActive(false);
                        break;
                    case CursorType.BOOT:
                        ControllerCursorOver.gameObject.SetActive(true);
                        break;
                    case CursorType.HOVER:
                        ControllerCursorOver.gameObject.SetActive(true);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Detects a switch to the mouse and, in mouse mode, keeps CursorPosition in canvas units.
    /// </summary>
    public void Update()
    {
        // Uses the absolute value of the sum of the two axis readings. An X of 5 and a Y of -5
        // cancel to 0 and do not switch modes, while 6 and 2 give 8, which does.
        if (Mathf.Abs(Input.GetAxis("Mouse X") + Input.GetAxis("Mouse Y")) > 7)
        {
            // Leaving controller mode hides the reticle and shows the OS cursor; the reticle must
            // already have been found by this point.
            if (TioInputManager.UsingController)
                {
                    this.ControllerCursor.gameObject.SetActive(false);
                    Cursor.visible = true;
                }
                TioInputManager.UsingController = false;
            }

        // Mouse mode only; in controller mode CursorPosition changes only through MoveCursor.
        if (!TioInputManager.UsingController)
        {
            if (Canvas == null)
            {
                Canvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
            }
            // Scales screen pixels to canvas units on each axis. With a canvas 1920 wide on a
            // 3840-pixel screen the ratio is 0.5, so mouse x 2000 becomes 1000.
            float ratioX = Canvas.sizeDelta.x / Screen.width;
            float ratioY = Canvas.sizeDelta.y / Screen.height;
            CursorPosition = new Vector2(Input.mousePosition.x * ratioX, Input.mousePosition.y * ratioY);
        }
    }

    /// <summary>
    /// Empties the hint bar, then asks each screen found by the last LateUpdate walk to add its
    /// hints again. A hint bar must exist in the scene.
    /// </summary>
    public void ForceUpdateHints()
    {
        this.HintBar.ClearHints();
        foreach(InputHandlerBase screen in this.ScreensWithFocus)
        {
            screen.UpdateHints();
        }
    }

    public void ShowHintBar(bool visible)
    {
        this.HintBar.SetVisible(visible);
    }

    /// <summary>
    /// Adds the delta to CursorPosition only while a controller is in use and the reticle is shown.
    /// No bounds are applied here, and LateUpdate then draws the reticle at the new position.
    /// </summary>
    public void MoveCursor(Vector2 mouseMove)
    {
        if (TioInputManager.UsingController && this.ReticleVisible)
        {
            this.CursorPosition = this.CursorPosition + mouseMove;
        }
    }

    /// <summary>
    /// Entries later in the list are offered input first. Each holds an action, a callback and the
    /// owning screen.
    /// </summary>
    public List<TioInputRegister> InputRegistry = new List<TioInputRegister>();
    /// <summary>
    /// The screens reached by the last dispatch walk. Each LateUpdate compares against this set to
    /// decide whether the hints need rebuilding.
    /// </summary>
    private HashSet<InputHandlerBase> ScreensWithFocus = new HashSet<InputHandlerBase>();

    /// <summary>
    /// Runs the frame's dispatch after all Update calls. It then refreshes hints, lets the input
    /// library finish its frame, positions the reticle and clears the used-action list.
    /// </summary>
    public void LateUpdate()
    {
        // Walking a copy lets callbacks add or remove entries, and lets this loop drop dead ones,
        // without disturbing the walk. Changes made by callbacks take effect next frame.
        List<TioInputRegister> tempRegistry = new List<TioInputRegister>(this.InputRegistry);
        HashSet<InputHandlerBase> visibleScreens = new HashSet<InputHandlerBase>();

        if (!TioInputManager.BlockInput)
        {
            InputHandlerBase firstSoloScreen = null;
            // Walks newest first. Once a screen with solo focus is met, the walk stops at the
            // first entry owned by another screen. For example, with entries [A, B, B, C] and B
            // solo, C runs first, then both B entries, and A is never reached.
            for (int i = tempRegistry.Count - 1; i >= 0; i--)
            {
                // Unity reports a destroyed owner as null, so its entry is removed from the live
                // registry and skipped.
                if (tempRegistry[i].Obj == null)
                {
                    this.RemoveRegisteredInput(tempRegistry[i]);
                    continue;
                }

                if (firstSoloScreen != null && tempRegistry[i].Obj != firstSoloScreen)
                {
                    break;
                }

                if (firstSoloScreen == null && tempRegistry[i].Obj.HasSoloFocus)
                {
                    firstSoloScreen = tempRegistry[i].Obj;
                }

                // Every screen reached counts as focused for hints, even if its callback is
                // skipped below.
                visibleScreens.Add(tempRegistry[i].Obj);

                // HandleInput with justThisFrame true records a non-zero action as used, so the
                // first callback to see it owns it. A false return removes it again so the next
                // older entry can take it. An action already polled to non-zero earlier in the
                // frame is skipped entirely, while a zero value still reaches the callback.
                if (!this.ActionsUsedThisFrame.Contains(tempRegistry[i].Action) && !tempRegistry[i].Callback(tempRegistry[i].Action, this.HandleInput(tempRegistry[i].Action, true)))
                {
                    this.ActionsUsedThisFrame.Remove(tempRegistry[i].Action);
                }
            }
        }

        // With BlockInput set, the visible set stays empty, so the rebuild leaves the bar cleared.
        // While no hint bar exists nothing is stored, and the comparison is retried once one
        // appears.
        if (!this.ScreensWithFocus.SetEquals(visibleScreens) && this.HintBar != null)
        {
            this.ScreensWithFocus = visibleScreens;
            this.ForceUpdateHints();
        }

        // Runs once per frame, after every callback has polled input.
        hManager.Active().LateUpdate();

        // The reticle is drawn at CursorPosition, shifted by half the screen and by the canvas
        // anchor. With anchor (0, 0) on a 1920 by 1080 screen, CursorPosition (100, 50) gives
        // (-860, -490).
        if (TioInputManager.UsingController)
        {
            if (Canvas == null)
            {
                Canvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
            }
            ControllerCursor.position = Canvas.anchoredPosition - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f) + CursorPosition;
        }

        // The list is replaced only when something was recorded, so quiet frames allocate nothing.
        if (this.ActionsUsedThisFrame.Count > 0)
        {
            this.ActionsUsedThisFrame = new List<TioInputAction>();
        }
    }

    /// <summary>
    /// Passes false as justThisFrame to the axis reads that accept it.
    /// </summary>
    public float HandleInput(TioInputAction action)
    {
        return this.HandleInput(action, false);
    }

    /// <summary>
    /// Returns this frame's value for the action: raw axis values for axis actions, 1 or 0 for
    /// press actions, and -350 or 350 while a camera button is held. Any non-zero result records
    /// the action in ActionsUsedThisFrame, which LateUpdate uses to keep other handlers from taking
    /// it. Actions outside the switch return 0.
    /// </summary>
    public float HandleInput(TioInputAction action, bool justThisFrame)
    {
        float returnValue = 0f;

        switch (action)
        {
            case TioInputAction.HOTBAR_LEFT:
                {
                    // The direction actions turn the shared axis into 1 or 0 by its sign. An axis
                    // value of -0.3 gives HOTBAR_LEFT 1 and HOTBAR_RIGHT 0.
                    if (hInput.GetAxis(tioInput.HORIZ, justThisFrame) < 0)
                    {
                        returnValue = 1;
                    }
                    break;
                }

            case TioInputAction.HOTBAR_RIGHT:
                {
                    if (hInput.GetAxis(tioInput.HORIZ, justThisFrame) > 0)
                    {
                        returnValue = 1;
                    }
                    break;
                }

            case TioInputAction.HOTBAR_UP:
                {
                    if (hInput.GetAxis(tioInput.VERT, justThisFrame) < 0)
                    {
                        returnValue = 1;
                    }
                    break;
                }

            case TioInputAction.HOTBAR_DOWN:
                {
                    if (hInput.GetAxis(tioInput.VERT, justThisFrame) > 0)
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.OPEN_GUILD_MANAGEMENT:
                {
                    if (hInput.GetButtonDown(tioInput.TRIANGLE_ACTION))
                    {
                        returnValue = 1;
                    }
                    break;
                }

            case TioInputAction.HORIZ:
                {
                    returnValue = hInput.GetAxis(tioInput.HORIZ, justThisFrame);
                    break;
                }
            case TioInputAction.VERT:
            // Both guild category actions get the signed VERT value, and the callback receives the
            // sign.
            case TioInputAction.PREV_GUILD_CATEGORY:
            case TioInputAction.NEXT_GUILD_CATEGORY:
                {
                    returnValue = hInput.GetAxis(tioInput.VERT, justThisFrame);
                    break;
                }

            case TioInputAction.SPEED_UP:
                {
                    if (hInput.GetButtonDown(tioInput.SPEED_UP))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHOW_QUEST_JOURNAL:
                {
                    if (Input.GetKeyDown(KeyCode.J))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHOW_MAP:
                {
                    if (Input.GetKeyDown(KeyCode.M))
                    {
                        returnValue = 1;
                    }
                    break;
                }

            case TioInputAction.OPEN_CODEX:
                {
                    if (hInput.GetButtonDown(tioInput.SHOW_CODEX))
                    {
                        returnValue = 1;
                    }
                    break;
                }

            case TioInputAction.CONFIRM:
                {
                    // Either the bound confirm button or a left mouse press counts.
                    if (hInput.GetButtonDown(tioInput.CONFIRM) || Input.GetMouseButtonDown(0))
                    {
                        returnValue = 1;
                    }
                    break;
                }

            case TioInputAction.CANCEL:
                {
                    if (Input.GetKeyDown(KeyCode.Escape) || hInput.GetButtonDown(tioInput.CANCEL))
                    {
                        returnValue = 1;
                    }
                    break;
                }

            case TioInputAction.ZOOM:
                {
                    if (hInput.GetButtonDown(tioInput.ZOOM_MAP))
                    {
                        returnValue = 1;
                    }
                    break;
                }

            case TioInputAction.MOVE_HORIZ:
                {
                    returnValue = hInput.GetAxis(tioInput.MOVE_HORIZ, justThisFrame);
                    break;
                }

            case TioInputAction.MOVE_VERT:
                {
                    returnValue = hInput.GetAxis(tioInput.MOVE_VERT, justThisFrame);
                    break;
                }

            case TioInputAction.UNDO_MOVEMENT:
                {
                    // Right mouse or the CANCEL binding. Because CANCEL reads the same binding,
                    // whichever registration LateUpdate reaches first and keeps takes the press.
                    if (Input.GetMouseButtonDown(1) || hInput.GetButtonDown(tioInput.CANCEL))
                    {
                        returnValue = 1;
                    }
                    break;
                }

            case TioInputAction.MOVE_CAMERA_HORIZ:
                {
                    // Left wins when both buttons are held. The value stays at a fixed 350 for as
                    // long as the button is held, not just on the press.
                    if (hInput.GetButton(tioInput.CAMERA_LEFT))
                    {
                        returnValue = -350;
                    }
                    else if (hInput.GetButton(tioInput.CAMERA_RIGHT))
                    {
                        returnValue = 350;
                    }
                    break;
                }

            case TioInputAction.MOVE_CAMERA_VERT:
            case TioInputAction.SCROLL_LIST_VERT:
                {
                    if (hInput.GetButton(tioInput.CAMERA_UP))
                    {
                        returnValue = -350;
                    }
                    else if (hInput.GetButton(tioInput.CAMERA_DOWN))
                    {
                        returnValue = 350;
                    }
                    break;
                }
            case TioInputAction.ROTATE_AIM:
                {
                    if (hInput.GetButtonDown(tioInput.AIM_ROTATE))
                    {
                        returnValue = 1;
                    }
                    break;
                }

            case TioInputAction.AUGMENT_BUTTON:
                {
                    returnValue = hInput.GetAxis(tioInput.AUGMENT_BUTTON);
                    break;
                }

            case TioInputAction.SHORTCUT_1:
                {
                    if (Input.GetKeyDown(KeyCode.Alpha1))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHORTCUT_2:
                {
                    if (Input.GetKeyDown(KeyCode.Alpha2))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHORTCUT_3:
                {
                    if (Input.GetKeyDown(KeyCode.Alpha3))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHORTCUT_4:
                {
                    if (Input.GetKeyDown(KeyCode.Alpha4))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHORTCUT_5:
                {
                    if (Input.GetKeyDown(KeyCode.Alpha5))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHORTCUT_6:
                {
                    if (Input.GetKeyDown(KeyCode.Alpha6))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHORTCUT_7:
                {
                    if (Input.GetKeyDown(KeyCode.Alpha7))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHORTCUT_8:
                {
                    // From this shortcut on, the key comes from the primary positive key of an
                    // hInput binding, not a fixed key, so rebinding changes which key fires. Each
                    // reads the hotkey whose number is one lower than the shortcut's.
                    hInputDetails key = hInput.GetInputDetails(tioInput.HOTKEY_7);
                    if (Input.GetKeyDown(key.Positive.Primary))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHORTCUT_9:
                {
                    hInputDetails key = hInput.GetInputDetails(tioInput.HOTKEY_8);
                    if (Input.GetKeyDown(key.Positive.Primary))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHORTCUT_10:
                {
                    hInputDetails key = hInput.GetInputDetails(tioInput.HOTKEY_9);
                    if (Input.GetKeyDown(key.Positive.Primary))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHORTCUT_11:
                {
                    hInputDetails key = hInput.GetInputDetails(tioInput.HOTKEY_10);
                    if (Input.GetKeyDown(key.Positive.Primary))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHORTCUT_12:
                {
                    hInputDetails key = hInput.GetInputDetails(tioInput.HOTKEY_11);
                    if (Input.GetKeyDown(key.Positive.Primary))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHORTCUT_13:
                {
                    hInputDetails key = hInput.GetInputDetails(tioInput.HOTKEY_12);
                    if (Input.GetKeyDown(key.Positive.Primary))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.SHORTCUT_14:
                {
                    hInputDetails key = hInput.GetInputDetails(tioInput.HOTKEY_13);
                    if (Input.GetKeyDown(key.Positive.Primary))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            // Five actions share ALT_ACTION. Because used-action tracking is per action, one press
            // can give 1 to each of them.
            case TioInputAction.SCOUT_DUNGEON:
            case TioInputAction.SORT:
            case TioInputAction.LOOT_ALL:
            case TioInputAction.CUSTOMIZE:
            case TioInputAction.DEPLOYMENTPHASE_START:
                {
                    if (hInput.GetButtonDown(tioInput.ALT_ACTION))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.PREV_TAB:
                {
                    // The trigger axes are always read with the just-this-frame flag set, whatever
                    // the caller passed, and any positive value counts as a press.
                    returnValue = hInput.GetAxis(tioInput.L2_ACTION, true) > 0 ? 1 : 0;
                    break;
                }
            case TioInputAction.NEXT_TAB:
                {
                    returnValue = hInput.GetAxis(tioInput.R2_ACTION, true) > 0 ? 1 : 0;
                    break;
                }
            case TioInputAction.OPEN_INVENTORY:
                {
                    if (Input.GetKeyDown(KeyCode.I))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.START_CAMP:
                {
                    if (Input.GetKeyDown(KeyCode.C))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.TOGGLE_BORDERS:
                {
                    if (Input.GetKeyDown(KeyCode.Tab))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.DEBUG_GIVE_SPIRIT:
                {
                    // Debug actions need a right-mouse press while a key is held; for example, E
                    // held plus a right-mouse press gives DEBUG_GIVE_SPIRIT 1.
                    if (Input.GetMouseButtonDown(1) && Input.GetKey(KeyCode.E))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.DEBUG_GIVE_FOCUS:
                {
                    if (Input.GetMouseButtonDown(1) && Input.GetKey(KeyCode.F))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.DEBUG_KILL_UNIT:
                {
                    if (Input.GetMouseButtonDown(1) && Input.GetKey(KeyCode.Z))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.DEBUG_GIVE_SPEED:
                {
                    if (Input.GetMouseButtonDown(1) && Input.GetKey(KeyCode.Q))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.DEBUG_CHANGE_FACING_DIR:
                {
                    if (Input.GetMouseButtonDown(1) && Input.GetKey(KeyCode.X))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.DEBUG_MOVE_CHARACTER:
                {
                    if (Input.GetMouseButtonDown(1) && Input.GetKey(KeyCode.LeftControl))
                    {
                        returnValue = 1;
                    }
                    break;
                }
            case TioInputAction.DEBUG_STOP_MOVE_CHARACTER:
                {
                    // Fires on the frame the right mouse button is released, with no key needed.
                    if (Input.GetMouseButtonUp(1))
                    {
                        returnValue = 1;
                    }
                    break;
                }
        }

        // Recording only non-zero values keeps a zero poll from blocking other handlers, and the
        // Contains check keeps one entry per action.
        if (returnValue != 0 && !this.ActionsUsedThisFrame.Contains(action))
        {
            this.ActionsUsedThisFrame.Add(action);
        }

        return returnValue;
    }
}
