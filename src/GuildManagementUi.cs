/*
 * Runs a tabbed guild management panel that shows one sub-screen at a time inside Views. Each open
 * method clears Views, records the tab in CurScreen, instantiates that tab's prefab under Views
 * and moves the selection marker beside the tab's button. NextCategory and PrevCategory step
 * CurScreen by one, clamped to the real tabs, and SetScreen calls the matching open method. Awake
 * opens the roster tab, and OnClose restores the reticle, then destroys the open screen and the
 * panel itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildManagementUi : MonoBehaviour {

    public RectTransform CurrentSelection;
    public Button RosterButton;
    public Button StorageButton;
    public Button ReputationButton;
    public Button CouncilButton;
    public Button UpgradesButton;
    public Button HistoryButton;

    /// <summary>
    /// Index of the open tab. NextCategory and PrevCategory step it, and SetScreen maps it back to
    /// an open method.
    /// </summary>
    GuildScreenEnum CurScreen;

    [SerializeField] Transform Views;
    [SerializeField] GameObject GuildStorageScreenPrefab;
    [SerializeField] GameObject GuildReputationScreenPrefab;
    [SerializeField] GameObject RosterScreenPrefab;
    [SerializeField] GameObject CouncilScreenPrefab;
    [SerializeField] GameObject HistoryScreenPrefab;

    /// <summary>
    /// Screen instance made by the last open method. HideScreens destroys it along with everything
    /// else under Views.
    /// </summary>
    GameObject CurrentScreen;

    /// <summary>
    /// Values run from Roster 0 to History 5. Count (6) is only a bound, so Count - 1 is the last
    /// real tab.
    /// </summary>
    enum GuildScreenEnum {
        Roster = 0,
        Storage,
        Reputation,
        Council,
        Upgrades,
        History,
        Count
    }

    public void Awake () {
        // Pins the panel to its anchor point before the roster tab is opened as the default view.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        OnRoster();
    }

    /// <summary>
    /// Clears every child of Views, not just CurrentScreen, so any other object left under Views is
    /// removed too. Destroy takes effect at the end of the frame, so the old children still exist
    /// while the new screen is instantiated.
    /// </summary>
    void HideScreens () {
        if (CurrentScreen != null) {
            Destroy(CurrentScreen);
        }
        foreach (Transform t in Views) {
            Destroy(t.gameObject);
        }
    }

    public void NextCategory () {
        // Clamps at History: from History (5), 5 + 1 = 6 is capped to Count - 1 = 5, so the same
        // tab is rebuilt.
        CurScreen = (GuildScreenEnum)Mathf.Min((int)GuildScreenEnum.Count - 1, (int)CurScreen + 1);
        SetScreen();
    }
    
    public void PrevCategory () {
        // Clamps at Roster: from 0 the result stays 0, and the roster screen is rebuilt.
        CurScreen = (GuildScreenEnum)Mathf.Max(0, (int)CurScreen - 1);
        SetScreen();
    }

    void SetScreen () {
        switch (CurScreen) {
            case GuildScreenEnum.History:
                OnHistory();
                break;
            case GuildScreenEnum.Council:
                OnCouncil();
                break;
            case GuildScreenEnum.Reputation:
                OnReputation();
                break;
            case GuildScreenEnum.Roster:
                OnRoster();
                break;
            case GuildScreenEnum.Storage:
                OnStorage();
                break;
            case GuildScreenEnum.Upgrades:
                OnUpgrades();
                break;
        }
    }

    public void OnClose () {
        // Shows the reticle again, which the guild screens hide in their OnEnable, before tearing
        // down the open screen and the panel.
        TioInputManager.Instance.SetReticleVisible(true);
        HideScreens();
        Destroy(gameObject);
    }

    public void OnRoster () {
        HideScreens();
        CurScreen = GuildScreenEnum.Roster;
        CurrentScreen = Instantiate(RosterScreenPrefab, Views);
        // Puts the selection marker at a fixed x of 507 and 4 units above the button's y. A button
        // at y -120 puts it at (507, -116). The other open methods do the same with their own
        // button.
        CurrentSelection.anchoredPosition = new Vector2(507, RosterButton.GetComponent<RectTransform>().anchoredPosition.y + 4);
    } 
    public void OnStorage () {
        HideScreens();
        CurScreen = GuildScreenEnum.Storage;
        CurrentScreen = Instantiate(GuildStorageScreenPrefab, Views);
        CurrentSelection.anchoredPosition = new Vector2(507, StorageButton.GetComponent<RectTransform>().anchoredPosition.y + 4);
    }
    public void OnReputation () {
        HideScreens();
        CurScreen = GuildScreenEnum.Reputation;
        CurrentScreen = Instantiate(GuildReputationScreenPrefab, Views);
        CurrentSelection.anchoredPosition = new Vector2(507, ReputationButton.GetComponent<RectTransform>().anchoredPosition.y + 4);
    }
    public void OnCouncil () {
        HideScreens();
        CurScreen = GuildScreenEnum.Council;
        CurrentScreen = Instantiate(CouncilScreenPrefab, Views);
        CurrentSelection.anchoredPosition = new Vector2(507, CouncilButton.GetComponent<RectTransform>().anchoredPosition.y + 4);
    }
    public void OnUpgrades () {
        HideScreens();
        CurScreen = GuildScreenEnum.Upgrades;
        CurrentSelection.anchoredPosition = new Vector2(507, UpgradesButton.GetComponent<RectTransform>().anchoredPosition.y + 4);
    }
    public void OnHistory () {
        HideScreens();
        CurScreen = GuildScreenEnum.History;
        CurrentScreen = Instantiate(HistoryScreenPrefab, Views);
        CurrentSelection.anchoredPosition = new Vector2(507, HistoryButton.GetComponent<RectTransform>().anchoredPosition.y + 4);
    }
    
}
