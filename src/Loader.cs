/*
 * Boots the game by loading the asset bundles listed in BundleNames into the shared Bundles
 * dictionary, with a percentage readout, while a disclaimer fades in and hides on a key press.
 * Once loading is done, Enter, Return or Space (or the skip-prologue button) fades out and loads
 * the WorldMap scene. LoadScene then waits for quest, dynamic and item data; for a new game it
 * seeds a starting party, the tutorial quest and a potion before chaining into the Dungeon scene.
 * Other code pulls prefabs, sprites and objects from the bundles through LoadAsset and its
 * siblings. Screen transitions go through FadeOut and FadeIn, which share one tween on the Fader
 * canvas group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TIO.Quests;
using TinyTween;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityWebRequest = UnityEngine.Networking.UnityWebRequest;

public class Loader : MonoBehaviour
{
    public delegate void LoadImageDoneCb(Sprite sprite, string[] meta, GameObject[] objects);
    public delegate void OnFadeComplete();

    private static Loader _instance;

    [SerializeField]
    private TMPro.TextMeshProUGUI Text;

    [SerializeField]
    private UnityEngine.UI.Text Text2;

    [SerializeField]
    private TMPro.TextMeshProUGUI PressAnyKeyText;

    [SerializeField]
    private CanvasGroup Fader;

    [SerializeField]
    private AudioSource Music;

    [SerializeField]
    private UnityEngine.UI.Button SkipPrologueBtn;

    [SerializeField]
    private CanvasGroup DisclaimerBackground;
    [SerializeField]
    private CanvasGroup DisclaimerText;

    // bundle loading
    public static Dictionary<BundleEnum, AssetBundle> Bundles = new Dictionary<BundleEnum, AssetBundle>();
    /// <summary>
    /// Loading order sets each bundle's key: the bundle at position i is stored under
    /// (BundleEnum)i, so this list must stay in step with BundleEnum's values.
    /// </summary>
    private string[] BundleNames = new string[]
    {
       "main",
       "controllericons",
       "global",
       "art",
       "uiart",
       "art2",
       "anims",
        "characterclasses",
        "enemyclasses",
        "dungeons",
        "art3",
        "art4",
        "art5",
        "audio",
        "prefabs",
        "shaders",
        "oldart",
    };

    public bool IsNewGame = true;

    // loading status
    private bool IsFinishedLoading = false;
    private TinyTween.FloatTween FaderTransitionTween = new TinyTween.FloatTween();

    private bool ShowingDisclaimer = true;

    /// <summary>
    /// Only finds an existing Loader and caches it; returns null if none is in the scene.
    /// </summary>
    public static Loader Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(Loader)) as Loader;
            }
            return _instance;
        }
    }

    public void Awake()
    {
        SkipPrologueBtn.gameObject.SetActive(false);
        PressAnyKeyText.gameObject.SetActive(false);
        // Kept across scene loads, so the bundles, fades and start flow survive the scene changes
        // this class triggers.
        DontDestroyOnLoad(this.gameObject);
        // An orthographic size is half the view height, so the camera shows Utility.ScreenHeight
        // world units vertically.
        Camera.main.orthographicSize = Utility.ScreenHeight / 2.0f;
    }

    public void LoadAllAssets()
    {
        StartCoroutine(_loadAssets());
    }

    public IEnumerator _loadAssets()
    {
        IsFinishedLoading = false;

        Music.PlayDelayed(.25f);
        // load asset bundles

        int loadedBundleCount = Bundles.Keys.Count;
        // A reload first unloads the earlier bundles with Unload(false), which leaves assets
        // already taken from them alive. The dictionary entries are then overwritten below.
        if (loadedBundleCount > 0)
        {
            Debug.LogError("loading bundles error");
            foreach (var KeyValue in Bundles)
            {
                KeyValue.Value.Unload(false);
            }
        }

        int BundleCount = 0;
        foreach (String BundleName in BundleNames)
        {
            // Progress is shown before each bundle loads. With 17 bundles, the text reads Round(5
            // / 17 * 100) = "29% Loaded" after 5, and the last reading before 100% is 94%.
            Text.SetText((Mathf.Round(((float)BundleCount / BundleNames.Length) * 100).ToString() + "% Loaded"));
            // wait till start of new frame and update text
            yield return new WaitForEndOfFrame();

            AssetBundleCreateRequest BundleRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, BundleName));


            while (!BundleRequest.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            // The position counter doubles as the enum key, so the fifth name, "uiart", is stored
            // under (BundleEnum)4.
            Bundles[(BundleEnum)BundleCount] = BundleRequest.assetBundle;
            BundleCount++;
            yield return null;
        }

        Text.SetText("100% Loaded");

        yield return new WaitForSeconds(0.5f);
        // finished loading load main menu
        IsFinishedLoading = true;

        Text.gameObject.SetActive(false);
        PressAnyKeyText.gameObject.SetActive(true);

        // The press-any-key prompt replaces the progress text, and the skip-prologue button
        // appears only outside demo builds.
        if (!ConsoleInitializer.mDemoBuild)
        {
            SkipPrologueBtn.gameObject.SetActive(true);
        }
    }

    public void RelaunchDemo()
    {
        FModSounds.Instance.StopMusic();
        this.FadeOut(_ReadyToRestart);
    }

    private void _ReadyToRestart()
    {
        // Setting ShuttingDown before destroying the Global object keeps
        // ConversationManager.Instance from spawning the Global prefab again.
        SceneManager.LoadScene("Empty");
        StateManager.Instance.ChangeGameState(GameState.ShuttingDown);

        GameObject globalRemove = GameObject.FindGameObjectWithTag("Global");
        GameObject.DestroyImmediate(globalRemove);

        this.FadeIn(null);
    }

    public void RelaunchDemoReadyToGo()
    {
        this.FadeOut(_DoTheStartFlowNow);
    }

    private void _DoTheStartFlowNow()
    {
        StartCoroutine(WaitForUnloadBeforeLaunching());
    }

    IEnumerator WaitForUnloadBeforeLaunching()
    {
        // Polls each frame until the Global-tagged object from the previous run is gone, then
        // waits a second before rebuilding state.
        while (GameObject.FindGameObjectWithTag("Global") != null)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        StateManager.Instance.InitializeState();

        // end of frame
        yield return new WaitForEndOfFrame();

        IsNewGame = true;
        FinishedLoading();
    }

    private void FinishedLoading()
    {
        StartCoroutine(LoadScene("WorldMap"));
    }

    public GameObject LoadAsset(string loc)
    {
        return LoadAsset(loc, BundleEnum.Prefabs);
    }

    public GameObject LoadAsset(string loc, BundleEnum bundle)
    {
        // A path without the prefab extension gets ".prefab" appended. Paths are lowercased under
        // assets/bundledassets/, so "Prefabs/UI/Foo" looks up
        // "assets/bundledassets/prefabs/ui/foo.prefab". A bundle missing from Bundles makes the
        // dictionary indexer throw.
        if (!loc.EndsWith("prefab"))
        {
            Debug.LogWarning("TELL MORGAN TO FIX THIS PREFAB! " + loc);
            Debug.LogWarning("Attempting to auto fix the prefab loading");
            loc += ".prefab";
        }
        return Bundles[bundle].LoadAsset<GameObject>("assets/bundledassets/" + loc.ToLower());
    }

    public UnityEngine.Object LoadObjectAsset(string loc, BundleEnum bundle)
    {
        return Bundles[bundle].LoadAsset("assets/bundledassets/" + loc.ToLower());
    }

    public Sprite LoadSpriteAsset(string loc, BundleEnum bundle)
    {
        return Bundles[bundle].LoadAsset<Sprite>("assets/bundledassets/" + loc.ToLower());
    }

    public Sprite[] LoadAllControllerIcons()
    {
        return Bundles[BundleEnum.ControllerIcons].LoadAllAssets<Sprite>();
    }

    IEnumerator LoadScene(string sceneName)
    {
        Debug.LogWarning("Load Scene " + sceneName + " " + Time.time);
        // wait till start of new frame and update text
        yield return new WaitForEndOfFrame();

        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(sceneName);
        // Activation is held off until Unity reports 0.9 progress, where loading pauses while
        // activation is disallowed. It is then released so the scene switches in.
        asyncOperation.allowSceneActivation = false;

        do
        {
            if (asyncOperation.progress >= 0.9f)
                asyncOperation.allowSceneActivation = true;
            yield return null;
        } while (!asyncOperation.isDone);

        // After the scene switches, waits for quest and dialogue data, dynamic data and the item
        // database before any setup continues.
        while (!QuestAndDialogueLoader.IS_FULLY_LOADED ||
                !DynamicDataManager.Instance.FinishedLoading || 
                !GuildManager.Instance.ItemDataBase.ItemsLoaded)
        {
            yield return null;
        }

        // A new game waits for the map's player icon, then adds three fixed recruits to the guild
        // and party, makes the tutorial quest active and current, and gives a health potion. It
        // then loads Dungeon through a nested LoadScene, which takes the fade-in branch because
        // IsNewGame is now false.
        if (IsNewGame)
        {
            // wait for the map ui object loaded
            while (GameObject.FindGameObjectWithTag("PlayerMapIcon") == null)
            {
                // yield a frame
                yield return new WaitForEndOfFrame();
            }

            Debug.LogWarning("Loading quest data " + Time.time);
            Debug.LogWarning("Finished quest data " + Time.time);

            BaseClass NewPlayer = null;

            NewPlayer = new Pyrolancer();
            GuildManager.Instance.AddNewRecruit(NewPlayer, 100);
            PartyManager.Instance.AddPartyMember(NewPlayer);
            NewPlayer.CharacterInfo.FirstName = "Euric";
            NewPlayer.CharacterInfo.LastName = "Redwater";

            NewPlayer = new Guardian();
            GuildManager.Instance.AddNewRecruit(NewPlayer, 100);
            PartyManager.Instance.AddPartyMember(NewPlayer);
            NewPlayer.CharacterInfo.FirstName = "Agele";
            NewPlayer.CharacterInfo.LastName = "Seerside";

            NewPlayer = new Grappler();
            GuildManager.Instance.AddNewRecruit(NewPlayer, 100);
            PartyManager.Instance.AddPartyMember(NewPlayer);
            NewPlayer.CharacterInfo.FirstName = "Ruu";
            NewPlayer.CharacterInfo.LastName = "Tahjin";

            IsNewGame = false;
            GuildManager.Instance.AddActiveQuest(QuestEngine.Instance.GetQuestByNodeName("Quest.TutorialQuest").ID);
            PartyManager.Instance.SetCurretlyActiveQuestWeOnPlaying(QuestEngine.Instance.GetQuestByNodeName("Quest.TutorialQuest").NodeName);

            PartyManager.Instance.AddItemToInventory(GuildManager.Instance.ItemDataBase.getItemByGUID("tioHealthPotion"));

            yield return new WaitForEndOfFrame();
            StartCoroutine(LoadScene("Dungeon"));
        }
        else
        {
            this.FadeIn(null, 3f);
        }

        // Only SkipPrologueButton sets this flag; every LoadScene run after that adds five fixed
        // recruits to the guild.
        if (DebugSkipPrologue)
        {
            GuildManager.Instance.AddNewRecruit(new Guardian(), 100, "Agele", "Seerside");
            GuildManager.Instance.AddNewRecruit(new Pyrolancer(), 100, "Euric", "Redwater");
            GuildManager.Instance.AddNewRecruit(new Stormcaller(), 100, "Jorgen", "Brimsyg");
            GuildManager.Instance.AddNewRecruit(new Valkyrie(), 100, "Gita", "Rhea");
            GuildManager.Instance.AddNewRecruit(new Grappler(), 100, "Ruu", "Tahjin");

        }

        Debug.LogWarning("Finished Loading Scene " + sceneName + " " + Time.time);
    }

    public void LoadDynamicImage(string file, LoadImageDoneCb cb)
    {
        LoadDynamicImage(file, cb, null, null);
    }

    public void LoadDynamicImage(string file, LoadImageDoneCb cb, string[] meta)
    {
        StartCoroutine(_loadDynamicImage(file, cb, meta, null));
    }

    public void LoadDynamicImage(string file, LoadImageDoneCb cb, string[] meta, GameObject[] objects)
    {
        StartCoroutine(_loadDynamicImage(file, cb, meta, objects));
    }

    IEnumerator _loadDynamicImage(string file, LoadImageDoneCb cb, string[] meta, GameObject[] objects)
    {
        Texture2D img = null;
        Sprite sprite = null;
        // The path is read as a local file URL. On success, the texture uses point filtering and
        // becomes a full-size sprite pivoted at its bottom-left corner. On failure, the error is
        // logged and the callback still runs with a null sprite.
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture("file://" + file))
        {
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.LogError("Failed to load dynamic image file " + file + " | " + uwr.error);
            }
            else
            {
                img = DownloadHandlerTexture.GetContent(uwr);
                img.filterMode = FilterMode.Point;
                sprite = Sprite.Create(img, new Rect(0f, 0f, img.width, img.height), Vector2.zero);
            }
        }

        cb(sprite, meta, objects);
    }

    public void FadeOut(OnFadeComplete callback)
    {
        FadeOut(callback, 0.75f);
    }

    public void FadeOut(OnFadeComplete callback, float time)
    {
        StartCoroutine(_fadeOut(callback, time));
    }

    public void FadeIn(OnFadeComplete callback)
    {
        FadeIn(callback, 0.75f);
    }

    public void FadeIn(OnFadeComplete callback, float time)
    {
        StartCoroutine(_fadeIn(callback, time));
    }

    IEnumerator _fadeOut(OnFadeComplete callback, float time)
    {
        // Blocks clicks while the screen goes dark. It stops the shared tween, waits a frame, then
        // tweens alpha linearly from its current value to 1 over the given time (0.75 seconds by
        // default).
        Fader.blocksRaycasts = true;

        // fade out
        FaderTransitionTween.Stop(TinyTween.StopBehavior.AsIs);
        yield return null;
        FaderTransitionTween.Start(Fader.alpha, 1.0f, time, ScaleFuncs.Linear);
        while (FaderTransitionTween.State == TinyTween.TweenState.Running)
        {
            FaderTransitionTween.Update(Time.deltaTime);
            Fader.alpha = FaderTransitionTween.CurrentValue;
            yield return null;
        }
        // The callback runs once the tween ends, before alpha is pinned to exactly 1.
        if (callback != null)
        {
            callback();
        }
        Fader.alpha = 1;
    }

    IEnumerator HideDisclaimer()
    {
        // fade out
        TinyTween.FloatTween tween = new TinyTween.FloatTween();
        tween.Start(DisclaimerBackground.alpha, 0.0f, 1f, ScaleFuncs.Linear);
        while (tween.State == TinyTween.TweenState.Running)
        {
            tween.Update(Time.deltaTime);
            DisclaimerBackground.alpha = tween.CurrentValue;
            DisclaimerText.alpha = tween.CurrentValue;
            yield return null;
        }
    }

    void Update()
    {
        // While the disclaimer is visible, its text fades in at 0.5 alpha per second (fully shown
        // after 2 seconds), and the first key press starts hiding it. Enter, Return or Space start
        // the game only once the disclaimer is gone and loading has finished.
        if (DisclaimerBackground != null && DisclaimerBackground.alpha > 0)
        {
            if (ShowingDisclaimer)
            {
                if (Input.anyKeyDown)
                {
                    ShowingDisclaimer = false;
                    StartCoroutine(HideDisclaimer());
                }

                DisclaimerText.alpha += Time.deltaTime * 0.5f;
                DisclaimerText.alpha = Mathf.Min(1f, DisclaimerText.alpha);
            }
        }
        else if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space))
        {
            if (IsFinishedLoading)
            {
                StartGame();
            }
        }
    }

    private void StartGame()
    {
        Music.Stop();
        PressAnyKeyText.gameObject.SetActive(false);
        // Clearing the flag stops further key presses from starting the game a second time during
        // the fade.
        IsFinishedLoading = false;
        this.FadeOut(FinishedLoading);
    }

    public void OnWishlist()
    {
        // Records an analytics event, then opens a fixed web page in the browser.
        Analytics.CustomEvent("Wishlist clicked");
        Application.OpenURL("https://store.steampowered.com/app/699330/The_Iron_Oath/");
    }

    public void OnDiscord()
    {
        Analytics.CustomEvent("Discord clicked");
        Application.OpenURL("https://discord.gg/theironoath");
    }

    private IEnumerator _fadeIn(OnFadeComplete callback, float time)
    {
        // Fade-in snaps to fully dark, lets clicks through at once, and holds dark for 1.5 seconds
        // before tweening alpha to 0.
        Fader.alpha = 1;
        Fader.blocksRaycasts = false;

        // fade in
        FaderTransitionTween.Stop(TinyTween.StopBehavior.AsIs);
        yield return new WaitForSeconds(1.5f);
        FaderTransitionTween.Start(Fader.alpha, 0, time, ScaleFuncs.Linear);
        while (FaderTransitionTween.State == TinyTween.TweenState.Running)
        {
            FaderTransitionTween.Update(Time.deltaTime);
            Fader.alpha = FaderTransitionTween.CurrentValue;
            yield return null;
        }
        if (callback != null)
        {
            callback();
        }
        Fader.alpha = 0;
    }

    bool DebugSkipPrologue = false;
    public void SkipPrologueButton()
    {
        // Marks the game as not new, so LoadScene takes the fade-in branch and instead adds the
        // five recruits guarded by DebugSkipPrologue.
        DebugSkipPrologue = true;
        IsNewGame = false;
        StartGame();
    }
}
