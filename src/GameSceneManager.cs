/*
 * Tracks which part of the game is active (boot flow, town, world map, dungeon) and switches Unity
 * scenes to match. It is a lazily created plain singleton rather than a component, so scene loads
 * run as coroutines hosted by SystemsManager. Each Load method sets the world state. Where the
 * scene changes, it also stops music and records or clears the active quest on PartyManager, then
 * queues the scene load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSceneManager
{
    private static GameSceneManager _instance;
    private WorldState mCurrentWorldState = WorldState.BOOTFLOW;
    
    public WorldState CurrentWorldState
    {
        get { return mCurrentWorldState; }
        set { mCurrentWorldState = value; }
    }
    /// <summary>
    /// Reports whether the singleton exists without creating it, unlike Instance.
    /// </summary>
    public static bool isActive
    {
        get { return _instance != null; }
    }
    
    public static GameSceneManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new GameSceneManager();
            
            return _instance;
        }
    }
    
    private void Start()
    {     
    }
    
    private void Update()
    {
        // A return of 0 from HandleInput is treated as no cancel input, and nothing changes.
        if (TioInputManager.Instance.HandleInput(TioInputAction.CANCEL) == 0)
        {
            return;
        }
        switch (CurrentWorldState)
        {
            case WorldState.BOOTFLOW:
                break;
            // Cancel while in town moves the state to the world map but loads no scene itself.
            case WorldState.TOWN:
                mCurrentWorldState = WorldState.WORLD_MAP;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The state becomes DUNGEON and the world simulation stops before the scene load, which
    /// _loadScene defers to the end of the frame.
    /// </summary>
    public void LoadDungeon (string questNodeName)
    {
        PartyManager.Instance.SetCurretlyActiveQuestWeOnPlaying(questNodeName);
        SystemsManager.Instance.ShowLoadingScreen();
        this.mCurrentWorldState = WorldState.DUNGEON;
        WorldInfo.Instance.StopSim ();
		SystemsManager.Instance.StartChildCoroutine (this._loadScene ("Dungeon"));
        FModSounds.Instance.StopMusic();
    }

    private System.Collections.IEnumerator _loadScene (string scene)
    {
        // Waiting for the end of the frame lets the current frame finish before SceneManager
        // replaces the scene.
        yield return new WaitForEndOfFrame ();
        SceneManager.LoadScene (scene);

    }
    
    /// <summary>
    /// Runs the same steps as LoadDungeon: the scripted event name is stored as the active quest
    /// and the Dungeon scene is loaded.
    /// </summary>
    public void LoadRegionalSpecificOutdoorTileset(string scriptedEvent)
    {
        PartyManager.Instance.SetCurretlyActiveQuestWeOnPlaying(scriptedEvent);
        SystemsManager.Instance.ShowLoadingScreen();
        this.mCurrentWorldState = WorldState.DUNGEON;
        WorldInfo.Instance.StopSim ();
		SystemsManager.Instance.StartChildCoroutine (this._loadScene ("Dungeon"));
        FModSounds.Instance.StopMusic();
    }

    public void LoadWorldMap ()
    {
        FModSounds.Instance.StopMusic();
        // An empty string clears the active quest before returning to the world map.
        PartyManager.Instance.SetCurretlyActiveQuestWeOnPlaying(string.Empty);
        this.mCurrentWorldState = WorldState.WORLD_MAP;
        SystemsManager.Instance.StartChildCoroutine (this._loadScene ("WorldMap"));
    }

    /// <summary>
    /// Switches the state and hands the city to TownUI without loading any scene.
    /// </summary>
    public void LoadTown (CityDetails city)
    {
        this.mCurrentWorldState = WorldState.TOWN;
        TownUI.Instance.InitTown(city);


    }
    
    public void LoadMainMenu ()
    {
        FModSounds.Instance.StopMusic();
        PartyManager.Instance.SetCurretlyActiveQuestWeOnPlaying(string.Empty);
        // BOOTFLOW is set before QuitGame, which delegates to SystemsManager.
        this.mCurrentWorldState = WorldState.BOOTFLOW;
        QuitGame();
    }

    public void QuitGame ()
    {
        SystemsManager.Instance.QuitGame ();
    }
}
