/*
 * Drives the world map HUD and its popups. Awake registers the scene and sets the world state,
 * then starts PostInit. PostInit waits until quest data and the map both report loaded, then
 * starts music, fills the HUD, zooms the camera and fires the map-load scripted scene. Town hub
 * screens are created from prefabs. EnterCity replaces the hub with the in-town screen. The travel
 * popups measure the player icon's current path to estimate travel time and drop path markers
 * along it. Scripted-scene events toggle an input-blocking image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldMapCanvasUi : MonoBehaviour
{
    [SerializeField]
    private GameObject TownHubScreenPrefab;
    private TownHubScreen mTownHubScreen;

    [SerializeField]
    private GameObject InsideTownHubScreenPrefab;
    private InTownHubScreen mInsideTownHubScreen;
    public InTownHubScreen InsideTownHubScreen
    {
        get { return mInsideTownHubScreen; }
    }

    public TownScreen mTownScreen;
    [SerializeField]
    private GameObject TravelConfirmPopPrefab;

    [SerializeField]
    private GameObject TravelingPathPrefab;

    [SerializeField]
    private TextWithTooltip CompanyCoinsText;

    [SerializeField]
    private TextWithTooltip CompanyRenownText;

    [SerializeField]
    private TextWithTooltip CompanyRosterText;

    [SerializeField]
    private TextWithTooltip CompanyLocationText;

    [SerializeField]
    private TextWithTooltip DateText;

    [SerializeField]
    private RectTransform LeftUiGroup;
    [SerializeField]
    private RectTransform RightUiGroup;

    [SerializeField]
    private GameObject LoadingScreen;

    /// <summary>
    /// The world state and scene setup happen here, before PostInit starts waiting for the data it
    /// needs.
    /// </summary>
    public void Awake()
    {
        SystemsManager.Instance.SceneInit("WorldMap", LoadingScreen);
        GameSceneManager.Instance.CurrentWorldState = WorldState.WORLD_MAP;

        SystemsManager.Instance.WorldViewGameObject.SetActive(true);
        
        GuildManager.Instance.CheckForQuestsWithoutDungeons();

        StartCoroutine(PostInit());
    }

    /// <summary>
    /// Subscriptions are paired with OnDisable so the singleton keeps no handlers for a disabled
    /// canvas.
    /// </summary>
    public void OnEnable()
    {
        EventManager.Instance.OnScriptedSceneUiPanelClose += OnCloseScriptedEvent;
        EventManager.Instance.OnScriptedSceneUiPanelOpen += OnShowScriptedEvent;
    }

    public void OnDisable()
    {
        EventManager.Instance.OnScriptedSceneUiPanelClose -= OnCloseScriptedEvent;
        EventManager.Instance.OnScriptedSceneUiPanelOpen -= OnShowScriptedEvent;
    }

    private void OnShowScriptedEvent()
    {
        // Turning on this Image lets it catch pointer input meant for UI behind it while a
        // scripted panel is shown.
        GameObject.Find("Canvas/BlockInput").GetComponent<Image>().enabled = true;

    }

    private void OnCloseScriptedEvent()
    {
        GameObject.Find("Canvas/BlockInput").GetComponent<Image>().enabled = false;
    }

    IEnumerator PostInit()
    {
        // Polls once per frame until both the quest and dialogue loader and the tagged WorldMap
        // report loaded.
        while (!TIO.Quests.QuestAndDialogueLoader.IS_FULLY_LOADED || !GameObject.FindGameObjectWithTag("WorldMap").GetComponent<WorldMap>().IsLoaded)
        {
            yield return null;
        }

        FModSounds.Instance.PlayMusic(FModEvents.MusicHighlandReach);
        yield return new WaitForEndOfFrame();
        UpdateUiInfo();

        CameraAnimManager.Instance.Effects.ZoomOut(1.5f, 0.2f, 1.0f);
        // The scripted scene is triggered two seconds after the zoom begins.
        yield return new WaitForSeconds(2.0f);
        ScriptedDialogueSceneManager.Instance.TriggerScriptedScene("ON_WORLD_MAP_LOAD");
    }

    public void ShowTownScreenUi(string city)
    {
        mTownScreen.SetCityId(city);
        mTownScreen.ShowHide(true); 
    }

    public void ShowTownHubScreenUi(string city)
    {
        // Each call creates a new hub screen and overwrites mTownHubScreen. Any earlier instance
        // is not destroyed here.
        GameObject tempobj = Instantiate(TownHubScreenPrefab, transform);
        mTownHubScreen = tempobj.GetComponent<TownHubScreen>();
        mTownHubScreen.SetCityId(city);
    }

    public void EnterCity(string CityId)
    {
        // EnterCity requires that ShowTownHubScreenUi has already run. If mTownHubScreen is null,
        // this line throws.
        Destroy(mTownHubScreen.gameObject);
        GameObject tempobj = Instantiate(InsideTownHubScreenPrefab, transform);
        mInsideTownHubScreen = tempobj.GetComponent<InTownHubScreen>();
        mInsideTownHubScreen.EnterCity(CityId);
    }

    public void ShowTravelPop(string city, TravelDestinationObj destinationNode)
    {
        List<Vector3> localpath = GameObject.FindGameObjectWithTag("PlayerMapIcon").GetComponent<AIPath2DWorldMapPlayer>().CurrentPath;

        float travelDist = 0;
        Transform tempvisparent = GameObject.FindGameObjectWithTag("TempTravelPathVisual").transform;
        // Sums the lengths of consecutive segments, so a path with fewer than two points gives a
        // distance of 0. A marker is placed at the start of every fifth segment: with 12 points, i
        // runs 0..10 and markers land at points 0, 5 and 10.
        for (int i = 0; i < localpath.Count - 1; i++)
        {

            travelDist += Vector3.Distance(localpath[i], localpath[i + 1]);
            if (i % 5 == 0)
            {
                GameObject tempobj = Instantiate(TravelingPathPrefab, tempvisparent);
                tempobj.transform.position = localpath[i];
            }
        }
        
        // The time estimate is the distance divided by 80, truncated. For example, 250 gives 3.
        string basetimestring = Loc.Instance.Translate("Pop.TravelTimeEstimate", ((int)(travelDist / 80f)).ToString(), city);
        TravelConfirmPop tempconfirmpop = Instantiate(TravelConfirmPopPrefab, GameObject.Find("Canvas").transform).GetComponent<TravelConfirmPop>();
        tempconfirmpop.SetTravelDestination(basetimestring, destinationNode);
        tempconfirmpop.Show();
        // The map camera is re-centred on the guild's map location after the popup opens.
        GameObject.Find("Map").GetComponent<WorldMap>().SetCameraPos(GuildManager.Instance.GuildWorldMapLocation);
    }

    /// <summary>
    /// Does the same as ShowTravelPop, with a dungeon name in place of a city.
    /// </summary>
    public void ShowDungeonTravelPop(string dungeon, TravelDestinationObj destinationNode)
    {
        List<Vector3> localpath = GameObject.FindGameObjectWithTag("PlayerMapIcon").GetComponent<AIPath2DWorldMapPlayer>().CurrentPath;
        float travelDist = 0;
        Transform tempvisparent = GameObject.FindGameObjectWithTag("TempTravelPathVisual").transform;
        for (int i = 0; i < localpath.Count - 1; i++)
        {
            travelDist += Vector3.Distance(localpath[i], localpath[i + 1]);
            if (i % 5 == 0)
            {
                GameObject tempobj = Instantiate(TravelingPathPrefab, tempvisparent);
                tempobj.transform.position = localpath[i];
            }
        }


        TravelConfirmPop tempconfirmpop = Instantiate(TravelConfirmPopPrefab, GameObject.Find("Canvas").transform).GetComponent<TravelConfirmPop>();
        string basetimestring = Loc.Instance.Translate("Pop.TravelTimeEstimate", ((int)(travelDist / 80f)).ToString(), dungeon.ToString());
        tempconfirmpop.SetTravelDestination(basetimestring, destinationNode);
        tempconfirmpop.Show();
        GameObject.Find("Map").GetComponent<WorldMap>().SetCameraPos(GuildManager.Instance.GuildWorldMapLocation);
    }

    public void UpdateUiInfo()
    {
        CompanyCoinsText.SetText(Utility.CoinAbbrev + " " + GuildManager.Instance.Gold, string.Empty);
        CompanyRenownText.SetText(Utility.RenownIcon  + GuildManager.Instance.CurrentRenown + " " + Utility.CompanyPerksIcon + GuildManager.Instance.PerkPoints, string.Empty);
        // This is the count of roster members reported as ready. It is shown both in the label and
        // in the tooltip.
        float readyRoster = GuildManager.Instance.GetRoster(true).Count;
        // Renders as total/max followed by the ready count, for example "8/10 (5" followed by the
        // check icon and ")".
        CompanyRosterText.SetText(Utility.RosterIcon + " " + GuildManager.Instance.GetRoster(false).Count + "/"+ GuildManager.Instance.MaxRosterSize + " (" + readyRoster + Utility.CheckMarkCircleIcon + ")", readyRoster + " people available for active duty");
        CityDetails tempCity = GuildManager.Instance.GetCurrentCity();
        // When there is no current city, the location label is cleared instead of left stale.
        if (tempCity != null)
        {
            CompanyLocationText.SetText(Utility.LocationIcon + " " + tempCity.CityName + ", " +  tempCity.kingdom.Name, string.Empty);
        }
        else
        {
            CompanyLocationText.SetText(string.Empty, string.Empty);
        }
        DateText.SetText(WorldInfo.Instance.GetDateString(), string.Empty);

        // The labels are refreshed before their preferredWidth values are read below to size their
        // backgrounds.
        CompanyCoinsText.ForceUpdate();
        CompanyRenownText.ForceUpdate();
        CompanyRosterText.ForceUpdate();
        CompanyLocationText.ForceUpdate();
        DateText.ForceUpdate();
        RectTransform tempRect = CompanyCoinsText.transform.parent.GetComponent<RectTransform>();
        // Each parent background is resized to the text's preferred width plus padding. For the
        // coins label that is 22, so a 100-wide text gives 122.
        tempRect.sizeDelta = new Vector2(CompanyCoinsText.preferredWidth + 22f, tempRect.sizeDelta.y);

        tempRect = CompanyRenownText.transform.parent.GetComponent<RectTransform>();
        tempRect.sizeDelta = new Vector2(CompanyRenownText.preferredWidth + 40f, tempRect.sizeDelta.y);

        tempRect = CompanyRosterText.transform.parent.GetComponent<RectTransform>();
        tempRect.sizeDelta = new Vector2(CompanyRosterText.preferredWidth + 20f, tempRect.sizeDelta.y);

        tempRect = CompanyLocationText.transform.parent.GetComponent<RectTransform>();
        tempRect.sizeDelta = new Vector2(CompanyLocationText.preferredWidth + 20f, tempRect.sizeDelta.y);

        tempRect = DateText.transform.parent.GetComponent<RectTransform>();
        tempRect.sizeDelta = new Vector2(DateText.preferredWidth + 20f, tempRect.sizeDelta.y);

        // Rebuilding both groups right away repositions the resized children within this same
        // frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(LeftUiGroup);
        LayoutRebuilder.ForceRebuildLayoutImmediate(RightUiGroup);
    }
}
