/*
 * Routes two world-view inputs, OPEN_GUILD_MANAGEMENT and CANCEL, through HandleInput. It opens
 * and closes a guild management screen built from a prefab, and otherwise toggles the options
 * menu. The held GuildManagementUiScreen reference is the shared state: null means no screen is
 * open. Every frame the UI camera's zoom is kept equal to the main camera's zoom.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldCanvasUi : InputHandlerBase
{
    [SerializeField]
    private GameObject GuildManagementPrefab;
    /// <summary>
    /// Holds the open screen, or null when none is open. HandleInput and ShowGuildManagement check
    /// this value to decide whether to open or close.
    /// </summary>
    private GuildManagementUi GuildManagementUiScreen;

    [SerializeField]
    private Camera UiCamera;
    [SerializeField]
    private CanvasGroup Fader;

    public override void OnEnable()
    {
        base.OnEnable();
        HasSoloFocus = false;

        // In demo builds the open input is never registered, and ShowGuildManagement also does
        // nothing.
        if (!ConsoleInitializer.mDemoBuild)
        {
            Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.OPEN_GUILD_MANAGEMENT, HandleInput, this));
        }
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CANCEL, HandleInput, this));
    }

    public void Awake()
    {
        Utility.FadeInOutCanvasGroup(Fader, 3, 1f, 0, 1f);
    }

    // Update is called once per frame
    public void Update()
    {
        UiCamera.orthographicSize = Camera.main.orthographicSize;
    }

    public void ShowGuildManagement()
    {
        if (!ConsoleInitializer.mDemoBuild)
        {
            // ShowGuildManagement works as a toggle. A first call instantiates the screen under
            // this canvas. A second call closes it and drops the reference.
            if (GuildManagementUiScreen == null)
            {
                GameObject tempmanagementgobj = Instantiate(GuildManagementPrefab, transform);
                GuildManagementUiScreen = tempmanagementgobj.GetComponent<GuildManagementUi>();
            }
            else
            {
                GuildManagementUiScreen.OnClose();
                GuildManagementUiScreen = null;
            }
        }
    }

    public bool HandleInput(TioInputAction action, float inputValue)
    {
        bool result = false;
        if (action == TioInputAction.OPEN_GUILD_MANAGEMENT)
        {
            // A nonzero value filters out releases. The null check means this key only opens the
            // screen and never closes it.
            if (GuildManagementUiScreen == null && inputValue != 0)
            {
                ShowGuildManagement();
                result = true;
            }
        }
        else if (action == TioInputAction.CANCEL)
        {
            if (inputValue != 0)
            {
                // Cancel closes an open management screen first. Only when none is open does it
                // toggle the options menu.
                if (GuildManagementUiScreen != null)
                {
                    GuildManagementUiScreen.OnClose();
                }
                else
                {
                    SystemsManager.Instance.ShowHideOptions();
                }
                result = true;
            }
        }
        return result;
    }
}
