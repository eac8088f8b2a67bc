/*
 * Tests that drive game services through a simulated player loop and check what the player or the
 * code sees. Most tests start from PlayerLoop.Reset or a full GameHost boot, build scene objects
 * by hand, then run frames and assert on scene, registry or service state. Several tests change
 * static or singleton state, such as the combat flag or the game state, and set it back at the end
 * so later tests start from the same defaults.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CoreServicesTests
{
    /// <summary>
    /// The screen registers itself to close on cancel each time it is enabled, and its Closed count
    /// rises only in OnCloseButton, after the base handling. The test can therefore see whether an
    /// Escape press reached it.
    /// </summary>
    class CancelCountingScreen : InputHandlerBase
    {
        public int Closed;

        public override void OnEnable()
        {
            base.OnEnable();
            AddCloseOnCancel();
            HasSoloFocus = true;
        }

        protected override void OnCloseButton()
        {
            base.OnCloseButton();
            Closed++;
        }
    }

    [Fact]
    public void RegisteredInputReachesItsScreenUntilTheScreenIsDisabled()
    {
        GameHost.Boot(false);
        Input.PressKey(KeyCode.Space);
        PlayerLoop.RunFrames(200);
        Input.PressKey(KeyCode.Return);
        // The wait passes only once both the world map object exists and the input manager reports
        // it is fully loaded, within 3000 frames. The screen is created after that.
        Assert.True(PlayerLoop.RunUntil(() => GameObject.FindGameObjectWithTag("WorldMap") != null && TioInputManager.Instance.IsFullyLoaded, 3000));

        CancelCountingScreen screen = new GameObject("TestScreen").AddComponent<CancelCountingScreen>();
        Input.PressKey(KeyCode.Escape);
        PlayerLoop.RunFrame();
        Assert.Equal(1, screen.Closed);

        // Deactivating the object must remove its registry entry, so a second Escape leaves Closed
        // at 1 rather than 2.
        screen.gameObject.SetActive(false);
        Assert.DoesNotContain(TioInputManager.Instance.InputRegistry, r => r.Obj == screen);
        Input.PressKey(KeyCode.Escape);
        PlayerLoop.RunFrame();
        Assert.Equal(1, screen.Closed);
    }

    [Fact]
    public void EventRaisedByGameCallerReachesGameSubscriber()
    {
        PlayerLoop.Reset();
        // The EventManager sits on an object tagged Global and the tooltip's parent on one tagged
        // UiTop, both set up before the hover object is built.
        new GameObject("Global", typeof(EventManager)).tag = "Global";
        GameObject uiTop = new GameObject("UiTop");
        uiTop.tag = "UiTop";
        GameObject tooltip = PlayerLoop.CreatePrefab("Tooltip");
        tooltip.AddComponent<ShowHideOnMouseOverObjBase>();
        StateManager.Instance.InitializeState();

        // The hover object subscribes to OnGameStateChanged in OnEnable.
        ShowHideOnMouseOver hover = null;
        PlayerLoop.Build(() =>
        {
            hover = new GameObject("Hover").AddComponent<ShowHideOnMouseOver>();
            hover.ObjectToShowHide = tooltip;
            hover.AllowOnlyInState = new GameState[] { GameState.MainMenu };
        });
        // A null pointer event is enough to show the tooltip, which adds it as the single child of
        // UiTop.
        hover.OnPointerEnter(null);
        Assert.Equal(1, uiTop.transform.childCount);

        // StateManager raises the event through EventManager; the subscriber removes its tooltip.
        StateManager.Instance.ChangeGameState(GameState.Combat);
        PlayerLoop.RunFrame();

        Assert.Equal(0, uiTop.transform.childCount);
        Assert.Empty(PlayerLoop.Exceptions);
        // The state is reset so later tests do not start in Combat.
        StateManager.Instance.InitializeState();
    }

    [Fact]
    public void TriggerWithoutListenersDoesNothing()
    {
        PlayerLoop.Reset();
        EventManager events = new GameObject("Global", typeof(EventManager)).GetComponent<EventManager>();

        // Triggering with no subscribers must not throw.
        events.TriggerCombatStart();
        events.TriggerDialogueFinished();

        int heard = 0;
        EventManager.CombatStart listener = () => heard++;
        events.OnCombatStart += listener;
        events.TriggerCombatStart();
        events.OnCombatStart -= listener;
        events.TriggerCombatStart();
        // Only the trigger made while the listener was attached counts, so heard ends at 1.
        Assert.Equal(1, heard);
    }

    [Fact]
    public void ConsoleCommandRegisteredByConsoleInitializerRunsFromTypedLine()
    {
        PlayerLoop.Reset();
        GameObject input = null;
        // The Input child is parented before ConsoleInitializer is added, so it exists when the
        // component starts.
        PlayerLoop.Build(() =>
        {
            GameObject console = new GameObject("Console");
            input = new GameObject("Input");
            input.transform.SetParent(console.transform, false);
            console.AddComponent<ConsoleInitializer>();
        });
        // The flag is forced true first, so the command's switch to false can be seen.
        ConsoleInitializer.mIsCombatEnabled = true;

        string answer = ConsoleCommandsRepository.Instance.ExecuteCommand("combatEnabled 0");

        Assert.Equal("Combat is now disabled", answer);
        Assert.False(ConsoleInitializer.mIsCombatEnabled);
        Assert.StartsWith("testDialogue [id]", ConsoleCommandsRepository.Instance.ExecuteCommand("help"));
        Assert.Equal("Command noSuchCommand not found.", ConsoleCommandsRepository.Instance.ExecuteCommand("noSuchCommand 1"));
        // The console input stays hidden, and the demo gate is untouched.
        Assert.False(input.activeSelf);
        Assert.True(ConsoleInitializer.mDemoBuild);
        Assert.Empty(PlayerLoop.Exceptions);
        // The flag is put back for other tests.
        ConsoleInitializer.mIsCombatEnabled = true;
    }

    [Fact]
    public void ConsoleLineIsSplitIntoNameAndArguments()
    {
        string[] received = null;
        ConsoleCommandsRepository.Instance.RegisterCommand("coreTestEcho", delegate (string[] args)
        {
            received = args;
            return "echo " + args.Length;
        });

        // Leading, trailing and repeated spaces are dropped: "  coreTestEcho  a   b " yields the
        // name coreTestEcho and the arguments a and b, giving "echo 2".
        Assert.Equal("echo 2", ConsoleCommandsRepository.Instance.ExecuteCommand("  coreTestEcho  a   b "));
        Assert.Equal(new string[] { "a", "b" }, received);
        // With no arguments the handler gets an empty array rather than null, since args.Length is
        // read.
        Assert.Equal("echo 0", ConsoleCommandsRepository.Instance.ExecuteCommand("coreTestEcho"));
    }

    [Fact]
    public void ShortGuidsCompareByTheirText()
    {
        ShortGuid id = ShortGuid.NewGuid();
        string text = id;

        // The text form of a generated id is 22 characters, and Empty prints as 22 A characters.
        Assert.Equal(22, text.Length);
        Assert.True(new ShortGuid(text) == id);
        Assert.NotEqual(ShortGuid.NewGuid(), id);
        Assert.True(default(ShortGuid) == ShortGuid.Empty);
        Assert.Equal("AAAAAAAAAAAAAAAAAAAAAA", ShortGuid.Empty.ToString());

        // Ids read from data may be plain names; they are kept as written.
        Dictionary<ShortGuid, int> byId = new Dictionary<ShortGuid, int>();
        byId[(ShortGuid)"tioHealthPotion"] = 1;
        Assert.True(byId.ContainsKey(new ShortGuid("tioHealthPotion")));
        Assert.True((ShortGuid)"tioHealthPotion" == "tioHealthPotion");
    }

    [Fact]
    public void StoppedMusicCanBeResumed()
    {
        PlayerLoop.Reset();
        new GameObject("Global", typeof(FModSounds));
        FModSounds sounds = FModSounds.Instance;

        sounds.PlayMusic(FModEvents.MusicDungeonExploration);
        sounds.StopMusic();
        // Stopping sets the current event to FModEvents.Count while PrevMusicEvent keeps the
        // stopped track, so it can be played again.
        Assert.Equal(FModEvents.Count, sounds.CurrentMusicEvent);

        sounds.PlayMusic(sounds.PrevMusicEvent);
        Assert.Equal(FModEvents.MusicDungeonExploration, sounds.CurrentMusicEvent);

        sounds.SetMusicVolume(0);
        Assert.Equal(0, sounds.MusicVolume);
    }

    [Fact]
    public void CombatGroupingEntryWithMissingGroupsReadsAsEmpty()
    {
        CombatGroupingJson grouping = Newtonsoft.Json.JsonConvert.DeserializeObject<CombatGroupingJson>(
            "{ \"Name\": \"Outlaws\", \"Group0\": [\"OutlawEnforcer\"] }");

        Assert.Equal("Outlaws", grouping.Name);
        Assert.Equal(new string[] { "OutlawEnforcer" }, grouping.Group0);
        // Group14 is absent from the JSON but reads as an empty array, not null, which
        // Assert.Empty requires.
        Assert.Empty(grouping.Group14);
    }
}
