/*
 * A world map marker for a dungeon or quest location, built on the shared destination behaviour.
 * ShowDungeon picks the marker sprite from DynamicDataManager by Region and art type, then
 * activates the marker. A click starts a path search: every other destination is moved under the
 * DisabledNodes object, TargetPos is moved onto this marker, the AstarPath graph is rescanned and
 * the player icon is asked to search a path. When EventManager raises OnPathfindingComplete,
 * FinishedSearchingPath opens the travel popup and puts every node back under its old parent. The
 * parents are restored from oldParent and oldDestinations, which are recorded by the click, so a
 * click must come before each completion callback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

using TIO.Quests;

public class DungeonTravelDestinationObj : TravelDestinationObj
{
    /// <summary>
    /// The GameObject's name is also the location string that FinishedSearchingPath passes to the
    /// travel popup.
    /// </summary>
    public string Location
    {
        get
        {
            return gameObject.name;
        }
    }

    public bool IsInCity;

    public bool IsGeneric = true;

    /// <summary>
    /// Writing this field directly skips the setter below, so Name is not updated.
    /// </summary>
    public string mQuestNodeName = string.Empty;

    public string QuestNodeName
    {
        get
        {
            return mQuestNodeName;
        }
        set
        {
            mQuestNodeName = value;
            // An empty value leaves the previous Name in place. Any other value looks up the
            // active quest and uses its result without a null check.
            if(mQuestNodeName != string.Empty)
            {
                Name = "Quest: " + GuildManager.Instance.GetActiveQuestByNodeName(QuestNodeName).Name;
            }
        }
    }

    /// <summary>
    /// Outer key into MissionLocationArtByRegion. A region with no entry makes the lookup below
    /// throw, and the catch block handles it.
    /// </summary>
    public string Region = string.Empty;
    [SerializeField]
    private SpriteRenderer Art;

    public void ShowDungeon(Quest quest)
    {
        var mode = quest.DungeonLocationArtType;

        try
        {
            MissionLocationArt missionLocationArt = null;
            // Custom art is searched by Id only in the MissionLocationEnum.None bucket. Otherwise
            // the first entry for the quest's art type is used. If Find matches nothing it returns
            // null, and reading .Art then throws.
            if (quest.DungeonMarkerCustomArt != string.Empty)
            {
                missionLocationArt = DynamicDataManager.Instance.MissionLocationArtByRegion[Region][MissionLocationEnum.None].Find(_dungeonMarker => _dungeonMarker.Id == quest.DungeonMarkerCustomArt);
            }
            else
            {
                missionLocationArt = DynamicDataManager.Instance.MissionLocationArtByRegion[Region][mode][0];
            }
            Art.sprite = missionLocationArt.Art.Art;
        }
        catch (Exception)
        {
            // Any failure (missing region, missing mode, empty list or no Id match) is only
            // logged, and the sprite keeps its previous value.
            Debug.LogError("Tried to load a dungeon location image but couldn't find one. | " + Region + " " + mode.ToString());
        }
        // The marker is shown even when no art was found.
        gameObject.SetActive(true);
    }

    protected override void UpdateTextAndStuff()
    {
        base.UpdateTextAndStuff();
    }

    public override void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "PlayerMapIcon")
        {
        }
    }
    
    /// <summary>
    /// State shared between OnPointerClick and FinishedSearchingPath. The two lists line up by
    /// index.
    /// </summary>
    List<Transform> oldParent = new List<Transform>();
    TravelDestinationObj[] oldDestinations = new TravelDestinationObj[0];
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (CanClickToTravelTo && !mMap.IsTraveling)
        {
            // Removed again in FinishedSearchingPath. Each click that passes the guard before
            // completion adds one more handler.
            EventManager.Instance.OnPathfindingComplete += FinishedSearchingPath;

            // Rebuild Graph versus this node
            TravelDestinationObj[] destinations = FindObjectsOfType<TravelDestinationObj>();
            // The parent is recorded for every destination, this one included, so oldParent[i]
            // always belongs to destinations[i].
            oldParent = new List<Transform>();
            oldDestinations = destinations;
            Transform disabledNodes = GameObject.Find("DisabledNodes").transform;
            for (int i = 0; i < destinations.Length; ++i)
            {
                oldParent.Add(destinations[i].transform.parent);
                if (destinations[i] != this)
                {
                    // worldPositionStays is true, so the moved nodes keep their world positions
                    // under the new parent.
                    destinations[i].transform.SetParent(disabledNodes, true);
                }
            }

            // The path target is placed on this marker before the rescan and the search.
            GameObject.Find("TargetPos").transform.position = this.transform.position;
            GameObject.Find("AStar").GetComponent<AstarPath>().Scan();
            GameObject.FindGameObjectWithTag("PlayerMapIcon").GetComponent<AIPath2DWorldMapPlayer>().TrySearchPath();
        }
    }

    void FinishedSearchingPath()
    {
        // The popup opens before the handler unsubscribes and before the other nodes are
        // re-parented.
        GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>().ShowTravelPop(Location, this);        
        EventManager.Instance.OnPathfindingComplete -= FinishedSearchingPath;

        // Restore the original parents of the other nodes
        TravelDestinationObj[] destinations = oldDestinations;
        for (int i = 0; i < destinations.Length; ++i)
        {
            if (destinations[i] != this)
            {
                // Restores by index into the set and order recorded at click time.
                destinations[i].transform.SetParent(oldParent[i], true);
            }
        }
    }
}
