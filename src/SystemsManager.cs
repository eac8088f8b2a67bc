/*
 * Serves as the game-wide hub: a singleton that is found or spawned on demand. It exposes data
 * folder paths under StreamingAssets, opens and closes menu and popup screens, and checks
 * per-frame input for the codex and quest journal. It also relays delayed skill steps:
 * DelaySkillCall records the active skill and a pending count, a coroutine waits for the camera
 * zoom and the skill's pause to end, and each relayed step decrements the count and clears the
 * skill at zero. SlowTimeDown ramps Time.timeScale down, holds it, and ramps it back up to 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class SystemsManager : MonoBehaviour
{
    class AnimTestObj
    {
        public AnimTestObj(string name, string type)
        {
            this.name = name;
            this.type = type;
        }
        public string name;
        public string type;
    }
    
    public static PlatformEnum Platform = PlatformEnum.PC;

    private static SystemsManager _instance = null;

    /// <summary>
    /// Set by SceneInit for the world map and shown again by ShowLoadingScreen.
    /// </summary>
    private GameObject mLoadingScreen = null;
    /// <summary>
    /// Found by OnEnterDungeon; until then ShowHideEditControls does nothing.
    /// </summary>
    private EditControlsUi mEditControlsScreen = null;

    private OptionsUi mOptionsScreen = null;
    [SerializeField]
    private GameObject OptionsScreenPrefab;
    public GameObject WorldViewGameObject;

    [SerializeField]
    private GameObject DemoAdScreenPrefab;

    /// <summary>
    /// Skill whose delayed steps are being relayed; numCallsToDelay counts the steps still pending,
    /// and this is cleared only when that count returns to zero.
    /// </summary>
    private BaseSkill mCurrentlyInUseSkill = null;
    private int numCallsToDelay = 0;

    bool timeSlowedDown = false;

    public string CHARACTER_PREFAB_FOLDER = "Prefabs/CharacterClasses/";
	public string ENEMY_PREFAB_FOLDER = "Prefabs/Enemies/";

    /// <summary>
    /// Resolves the singleton on demand: first any SystemsManager already in the scene, otherwise
    /// it spawns the Global prefab and takes its component. While the game is shutting down it
    /// spawns nothing, so callers can get null then.
    /// </summary>
    public static SystemsManager Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = (SystemsManager)FindObjectOfType(typeof(SystemsManager));
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    var go = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    
                    _instance = go.GetComponent<SystemsManager>();
                }
            }
            return _instance;
        }
    }

    //FILE READING
    public string BASE_FOLDER { get { return DATA_FOLDER; } }
    /// <summary>
    /// Ends in a slash so the folder properties below can append subpaths directly, as in
    /// DATA_FOLDER + "Items/Art/".
    /// </summary>
    public string DATA_FOLDER { get { return Application.streamingAssetsPath + "/Data/"; } }

	public string DATA_PLAYER_FOLDER { get { return DATA_FOLDER + "Actors/CharacterClasses/"; } }
	public string DATA_ENEMY_FOLDER { get { return DATA_FOLDER + "Actors/Enemies/"; } }

    public string DATA_PORTRAIT_FOLDER { get { return DATA_FOLDER + "UI/DynamicPortraits/"; } }
    public string DATA_OTHER_PORTRAIT_FOLDER { get { return DATA_FOLDER + "UI/Portraits/"; } }

    public string DATA_ITEMS_ART_FOLDER { get { return DATA_FOLDER + "Items/Art/"; } }
    public string DATA_ABILITIES_ART_FOLDER { get { return DATA_FOLDER + "UI/Abilities/Art/"; } }
    public string DATA_COMBATGROUPINGS_FOLDER { get { return DATA_FOLDER + "Dungeons/CombatGroupings/"; } }

    public string DATA_HOUSE_FLAGS_ART_FOLDER { get { return DATA_FOLDER + "UI/HouseFlags/"; } }
    public string DATA_CITY_ART_FOLDER { get { return DATA_FOLDER + "UI/CityImages/"; } }
    
    public void Awake()
    {
        Debug.Log("Setting up the SystemsManager");

        // Resets the shared loot counter each time a SystemsManager wakes.
        LootableObject.NUM_LOOTS = 0;
    }

    public void OnEnable()
    {
        EventManager.Instance.OnStartCombatTurnEvent += Instance_OnStartCombatTurnEvent; ;
    }

    /// <summary>
    /// Runs at the start of each combat turn. The first time a good-guy unit starts a turn below
    /// half HP, it shows the low-health tooltip and unsubscribes itself, so the tip appears at most
    /// once per enable.
    /// </summary>
    private void Instance_OnStartCombatTurnEvent(BaseClass user)
    {
        if (user.IsGoodGuy && user.GetCurStatPercent(CharacterEnums.CharacterSubStats.HP) < 0.5f)
        {
            TutorialTooltip.CreateTutorialTooltip(TutorialToolTipType.LOW_HEALTH);
            EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent;
        }
    }

    public void OnDisable()
    {
        // Removing a handler that the self-unsubscribe already removed has no effect on a C#
        // event.
        EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent; ;
    }

    #region ENTRY_FUNCTIONS

    public void OnEnterDungeon()
    {
        // Needs an object named "EditControlsUi" in the scene. It is hidden here and later toggled
        // by ShowHideEditControls.
        mEditControlsScreen = GameObject.Find("EditControlsUi").GetComponent<EditControlsUi>();
        mEditControlsScreen.gameObject.SetActive(false);
        Instance.WorldViewGameObject.SetActive(false);

    }
    #endregion
    #region PUBLIC_FUNCTIONS
    /// <summary>
    /// Lets code that is not a MonoBehaviour run coroutines on this object.
    /// </summary>
    public void StartChildCoroutine(IEnumerator coroutineMethod)
    {
        StartCoroutine(coroutineMethod);
    }

    /// <summary>
    /// Refuses exit while a combat in the combat view is active and in the WAITING state, or during
    /// a scripted event; in every other case it returns true.
    /// </summary>
    public bool GetCanExitCleanly()
    {
        WorldState state = GameSceneManager.Instance.CurrentWorldState;
        switch (state)
        {
            case WorldState.COMBAT_VIEW:
                if (CombatEngineTIO.Instance.IsCombatActive && CombatEngineTIO.Instance.CurrentCombatState == CombatState.WAITING)
                    return false;
                break;
            default:
                break;
        }
        if (StateManager.Instance.CurrentGameState == GameState.ScriptedEvent)
        {
            return false;
        }

        return true;
    }

	public void ShowEscapeOptions()
    {
        // Builds a four-button popup; only Cancel shuts it, and the other buttons act without
        // closing it.
        GenPop pop = PopupManager.Instance.SpawnGenPop("Exit", "Options");
        pop.AddButton("Cancel", delegate
        {
            pop.Shutdown();
        });

        pop.AddButton("Change Resolution", delegate
        {
            ShowOptionsScreen();
        });

        pop.AddButton("Restart Demo", delegate
        {
            Loader.Instance.RelaunchDemo();
        });

        pop.AddButton("Quit To Desktop", delegate
        {
            GameSceneManager.Instance.QuitGame();
        });
        pop.Show();
    }

    public void ShowOptionsScreen()
    {
        // The screen is parented to the object named "Canvas" and centred by zeroing its anchored
        // position.
        GameObject screen = Instantiate(OptionsScreenPrefab, Vector3.zero, Quaternion.identity, GameObject.Find("Canvas").transform);
        screen.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    public void QuitGame()
    {
        // Shows the DemoAdScreenPrefab over the canvas; this method does not stop the application
        // itself.
        GameObject screen = Instantiate(DemoAdScreenPrefab, Vector3.zero, Quaternion.identity, GameObject.Find("Canvas").transform);
        screen.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }


    /// <summary>
    /// For "WorldMap" a loading screen must be passed in: it is kept for ShowLoadingScreen and
    /// hidden now.
    /// </summary>
    public void SceneInit(string sceneLoaded, GameObject loadingScreen = null)
    {
        switch (sceneLoaded)
        {
            case "WorldMap":
                mLoadingScreen = loadingScreen;
                mLoadingScreen.SetActive(false);
                break;
            case "BootFlow":
                break;
        }
    }

    #endregion
    #region UNITY_FUNCTIONS

    // Update is called once per frame
    public void Update()
    {
        // In the editor only, the Home key toggles a camera test mode. Turning it on hides the
        // canvas, stops camera following and moves the camera to a fixed point; turning it off
        // restores the canvas and following.
        if (Application.isEditor && Input.GetKeyDown(KeyCode.Home))
        {
            if (CameraAnimManager.FOLLOW_ENABLE)
            {
                GameObject.Find("Canvas").SetActive(false);
                TestEveryPlayerCharacterAnimation();
                CameraAnimManager.FOLLOW_ENABLE = false;
                CameraAnimManager.GetCamera().transform.position = new Vector3(-780, 100, 0);
                
            }
            else
            {
                GameObject.Find("Canvas").SetActive(true);
                CameraAnimManager.FOLLOW_ENABLE = true;

            }
        }

        // These inputs form one else-if chain. Opening the codex takes priority, and a SHOW_MAP
        // press in the PlayerControl or ViewMap state skips the quest journal check for that
        // frame.
        if (TioInputManager.Instance.HandleInput(TioInputAction.OPEN_CODEX) != 0)
        {
            CodexDatabase.Instance.ShowCodex();
        }
        else if(TioInputManager.Instance.HandleInput(TioInputAction.SHOW_MAP) != 0 && (StateManager.Instance.CurrentGameState == GameState.PlayerControl || StateManager.Instance.CurrentGameState == GameState.ViewMap))
        {
        }
        
        else if (TioInputManager.Instance.HandleInput(TioInputAction.SHOW_QUEST_JOURNAL) != 0)
        {
            // The journal opens or closes only from normal play or while it is already showing.
            if (StateManager.Instance.CurrentGameState == GameState.PlayerControl || StateManager.Instance.CurrentGameState == GameState.ViewQuestJournal)
                Instance.ShowHideQuestJournal();

        }

    }
    public void ShowLoadingScreen()
    {
        if (mLoadingScreen != null)
        {
            mLoadingScreen.SetActive(true);
        }
    }

    #endregion


    #region ANIMATION_TESTS
    public void TestEveryPlayerCharacterAnimation()
    {
        // Starts the coroutine by its name on this object; PlayerAnimTest only logs a warning and
        // ends.
        StartCoroutine("PlayerAnimTest");
    }

    IEnumerator PlayerAnimTest()
    {
        Debug.LogWarning("Disabled the ability to do anim tests for now");
        yield return null;
    }

    #endregion

    #region POPUPS
    public void ShowDemoBuildPopup()
    {
        GenPop pop = PopupManager.Instance.SpawnGenPop("DEMO BUILD", "This functionality not available in the demo");
        pop.AddButton("Confirm", PopupManager.Instance.ShutdownCurrentPop);
        pop.Show();
    }
    #endregion

    #region MENU_UIS

    public void ShowHideCharacterSystem()
    {
        ShowDemoBuildPopup();
    }

    public void StartEnterDungeonScreenFlow(string questNodeName, bool allowExit)
    {
        StartEnterDungeonScreenFlow(questNodeName, allowExit, false);
    }
    /// <summary>
    /// The static fields on PrepareForDungeonScreen are set before the screen is created, so it can
    /// read them. With skipScreen, SkipScreen is called on it right after creation.
    /// </summary>
    public void StartEnterDungeonScreenFlow(string questNodeName, bool allowExit, bool skipScreen)
    {
        PrepareForDungeonScreen.QuestNodeName = questNodeName;
        PrepareForDungeonScreen.AllowExit = allowExit;
        ShowEnterDungeonScreen(true, skipScreen);
    }

    /// <summary>
    /// Passing visible as false does nothing.
    /// </summary>
    public void ShowEnterDungeonScreen(bool visible, bool skipScreen)
    {
        if(visible)
        {
            PrepareForDungeonScreen screen = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/WorldMap/DungeonPrepScreens/PrepareForDungeonScreen.prefab", BundleEnum.Prefabs), GameObject.Find("Canvas").transform).GetComponent<PrepareForDungeonScreen>();
            if(skipScreen)
            {
                screen.SkipScreen();
            }
        }
    }

    public void ShowHideGuildManagement()
    {
        GameObject.FindGameObjectWithTag("Canvas").GetComponent<WorldCanvasUi>().ShowGuildManagement();
    }

    public void ShowHideInventory()
    {
        GameObject party = GameObject.FindGameObjectWithTag("Party");
        party.GetComponent<PlayerInventory>().OpenInventory();
    }

    public void ShowHideMapView()
    {
        ShowDemoBuildPopup();
    }

    public void ShowHideQuestJournal()
    {
        ShowHideQuestJournal(false);
    }

    /// <summary>
    /// In a demo build only the demo popup appears. If an object tagged "QuestLogUi" exists, it is
    /// toggled and destroyed. Otherwise a new journal is created under "Canvas", unless closeWindow
    /// is true, so closeWindow never opens a journal.
    /// </summary>
    public void ShowHideQuestJournal(bool closeWindow)
    {
        if(ConsoleInitializer.mDemoBuild)
        {
            ShowDemoBuildPopup();
            return;
        }

        GameObject go = GameObject.FindGameObjectWithTag("QuestLogUi");
        if(go != null)
        {
            go.GetComponent<QuestLogUi>().ToggleVisibility();
            Destroy(go);
        }
        else if (closeWindow == false)
        {
            QuestLogUi screen = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/QuestLog.prefab")).GetComponent<QuestLogUi>();
            // Passing false for worldPositionStays keeps the prefab's local layout relative to the
            // canvas.
            screen.transform.SetParent(GameObject.Find("Canvas").transform, false);
            screen.ToggleVisibility();
        }
    }

    public void ShowHideOptions()
    {
        ShowEscapeOptions();
    }

    public void ShowHideEditControls()
    {
        // Works only after OnEnterDungeon has found the screen. Showing it sets ChangingOptions
        // and hiding it sets ViewOptionsMenu; either way, the escape options popup is spawned
        // afterwards.
        if (mEditControlsScreen)
        {
            mEditControlsScreen.gameObject.SetActive(!mEditControlsScreen.gameObject.activeInHierarchy);
            if (mEditControlsScreen.gameObject.activeInHierarchy == true)
            {
                StateManager.Instance.ChangeGameState(GameState.ChangingOptions);
            }
            else
            {
                StateManager.Instance.ChangeGameState(GameState.ViewOptionsMenu);
            }
            ShowHideOptions();
        }
    }

    #endregion

    public void DelaySkillCall(BaseSkill skill, string func, float delay = 0)
    {
        // A call for a different skill while another has steps pending logs an error, but still
        // replaces the current skill and adds to the same count.
        if(mCurrentlyInUseSkill != null && skill != mCurrentlyInUseSkill)
        {
            Debug.LogError("We tried to invoke a method before the other is finished! Check in your skills class! Shits fucked yo");
        }
        mCurrentlyInUseSkill = skill;
        numCallsToDelay++;
        StartCoroutine(DelaySkillWait());
    }

    /// <summary>
    /// Waits frame by frame until the camera stops zooming and the skill is no longer paused, then
    /// runs DoAnimation, which accounts for one pending call.
    /// </summary>
    IEnumerator DelaySkillWait()
    {
        CameraEffects ef = CameraAnimManager.Instance.Effects;
        while (ef.IsZooming)
        {
            yield return null;
        }
        while (mCurrentlyInUseSkill.AnimationPaused)
        {
            yield return null;
        }
        DoAnimation();
    }

    /// <summary>
    /// Each relay method calls the skill and decrements the count. After two DelaySkillCall calls
    /// the count is 2: the first relay leaves it at 1 and keeps the skill, and the second brings it
    /// to 0 and clears the skill so another can start.
    /// </summary>
    private void SkillCallback1()
    {
        mCurrentlyInUseSkill.SkillCallback1();
        numCallsToDelay--;
        if(numCallsToDelay == 0)
        {
            mCurrentlyInUseSkill = null;
        }
    }

    private void DoAnimation()
    {
        mCurrentlyInUseSkill.DoAnimation();
        numCallsToDelay--;
        if (numCallsToDelay == 0)
        {
            mCurrentlyInUseSkill = null;
        }
    }

    private void PrepareDamage()
    {
        mCurrentlyInUseSkill.PrepareDamage();
        numCallsToDelay--;
        if (numCallsToDelay == 0)
        {
            mCurrentlyInUseSkill = null;
        }
    }

    private void DoDebuffs()
    {
        mCurrentlyInUseSkill.DoDebuffs();
        numCallsToDelay--;
        if (numCallsToDelay == 0)
        {
            mCurrentlyInUseSkill = null;
        }
    }

    //HELP METHODS
    public void HandleLog(string message, string stackTrace, LogType type)
    {
    }

    public void SetTimeScale(float newTimescale)
    {
        Time.timeScale = newTimescale;
        // Passes the same value to FModSounds.SetPitch so audio follows the game speed.
        FModSounds.Instance.SetPitch(newTimescale);
    }


    //ANIMATIONS
    public IEnumerator SlowTimeDown(float rate, float speedUpSpeed, float speedDownSpeed, float timeSlowed)
    {
        // The whole effect runs only while timeSlowedDown is false.
        if (!timeSlowedDown)
        {
            bool slowingDown = true;
            while (true)
            {
                if (slowingDown)
                {
                    // Each frame lowers the scale by speedDownSpeed until it reaches rate. For
                    // example, from 1 with speedDownSpeed 0.25 and rate 0.5, it goes to 0.75, then
                    // 0.5, where it is clamped.
                    Time.timeScale -= speedDownSpeed;
                    if (Time.timeScale <= rate)
                    {
                        Time.timeScale = rate;
                        slowingDown = false;
                        float curTime = Time.time;
                        // Holds for timeSlowed seconds of Time.time, which is scaled time, so a
                        // hold of 1 at scale 0.5 lasts about two real seconds.
                        while (Time.time - curTime < timeSlowed)
                        {
                            // At a scale of zero Time.time stops advancing. In that case the
                            // thread sleeps for timeSlowed real seconds and the scale is raised by
                            // speedUpSpeed before the ramp up begins.
                            if (Time.timeScale <= 0)
                            {
                                System.Threading.Thread.Sleep((int)(timeSlowed * 1000));
                                Time.timeScale += speedUpSpeed;
                                break;
                            }
                            yield return null;
                        }
                    }
                }
                else
                {
                    // Each frame raises the scale by speedUpSpeed, clamping it to 1 and ending the
                    // coroutine there.
                    Time.timeScale += speedUpSpeed;
                    if (Time.timeScale >= 1)
                    {
                        Time.timeScale = 1;
                        break;
                    }
                }
                yield return null;
            }
        }
    }
}
