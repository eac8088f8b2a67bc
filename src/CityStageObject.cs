/*
 * Drives one city marker on the world map: it waits until the simulation has a city entry under
 * this GameObject's name, then shows art for the city's size and status, and passes hover and
 * click input on only when the city's kingdom is visible. A click either opens the town hub, when
 * the guild's map location is within 25 units, or starts pathfinding. For pathfinding, every other
 * destination, plus the sea nodes for land travel, is moved under a disabled-nodes object, the A*
 * graph is rescanned and the player icon searches a path. The handler subscribed to the
 * pathfinding-complete event then puts the moved objects back, unsubscribes itself, and shows a
 * travel popup or starts sea travel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Pathfinding;

public class CityStageObject : TravelDestinationObj 
{
    
    /// <summary>
    /// Null until SetInitialData finds this city's entry; the hover handlers test for that before
    /// reading the kingdom.
    /// </summary>
    public CityDetails Data;

    public Text info;
    /// <summary>
    /// Found by tag in Awake; its PathNodesParent is where the _SEA object is put back once
    /// pathfinding completes.
    /// </summary>
    WorldMap Map;

    /// <summary>
    /// Each of the three size art objects is expected to have child 0 for the normal status and
    /// child 1 for any other status, both carrying a SpriteRenderer.
    /// </summary>
    [SerializeField]
    GameObject CapitalArt;
    [SerializeField]
    GameObject MediumArt;
    [SerializeField]
    GameObject SmallArt;
    [SerializeField]
    RegionBorder Border;
    /// <summary>
    /// Whichever size art object UpdateCityArt last activated; its children supply the sprite shown
    /// on this object.
    /// </summary>
    GameObject CurrentArtObject;

    int indexOfHouseToCheckAgainst;
    /// <summary>
    /// Parent of each destination, recorded at the same index as mOldDestinations, so the
    /// completion handlers can return every moved destination to where it was.
    /// </summary>
    List<Transform> mOldParents = new List<Transform>();
    TravelDestinationObj[] mOldDestinations = new TravelDestinationObj[0];

    /// <summary>
    /// Checks once per frame until the city dictionary has a key equal to this GameObject's name,
    /// so the object name must match that key; the art is set only after the match.
    /// </summary>
    IEnumerator SetInitialData()
    {

        while (!RealmSimManager.Instance.CitiesDictionary.ContainsKey(this.name))
        {
            yield return null;
        }
        Data = RealmSimManager.Instance.CitiesDictionary[this.name];

        UpdateCityArt();
    }


    public void UpdateCityArt()
    {
        // Without the capital art reference the whole art update is skipped; the medium and small
        // art are not checked separately.
        if(CapitalArt == null)
        {
            return;
        }
        // Exactly one of the three art objects is left active; a size outside Small, Medium and
        // Large leaves the activation and CurrentArtObject as they were.
        switch(Data.Size)
        {
            case CitySize.Small:
                CapitalArt.SetActive(false);
                MediumArt.SetActive(false);
                SmallArt.SetActive(true);
                CurrentArtObject = SmallArt;
                break;
            case CitySize.Medium:
                CapitalArt.SetActive(false);
                MediumArt.SetActive(true);
                SmallArt.SetActive(false);
                CurrentArtObject = MediumArt;
                break;
            case CitySize.Large:
                CapitalArt.SetActive(true);
                MediumArt.SetActive(false);
                SmallArt.SetActive(false);
                CurrentArtObject = CapitalArt;
                break;

        }

        // The chosen child's sprite is copied onto this object's own SpriteRenderer and the
        // child's renderer is then disabled, so the picture is drawn by this object while the
        // child GameObject stays active.
        if(Data.Status == CityStatus.NORMAL)
        {
            CurrentArtObject.transform.GetChild(0).gameObject.SetActive(true);
            CurrentArtObject.transform.GetChild(1).gameObject.SetActive(false);
            GetComponent<SpriteRenderer>().sprite = CurrentArtObject.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().sprite;
            CurrentArtObject.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().enabled = false;
        }
        else
        {
            CurrentArtObject.transform.GetChild(0).gameObject.SetActive(false);
            CurrentArtObject.transform.GetChild(1).gameObject.SetActive(true);
            GetComponent<SpriteRenderer>().sprite = CurrentArtObject.transform.GetChild(1).gameObject.GetComponent<SpriteRenderer>().sprite;
            CurrentArtObject.transform.GetChild(1).gameObject.GetComponent<SpriteRenderer>().enabled = false;
        }
    }


    
    public void Awake()
    {
        // Map has to be found before any path request, because both completion handlers read
        // Map.PathNodesParent.
        Map = GameObject.FindGameObjectWithTag("WorldMap").GetComponent<WorldMap>();
        StartCoroutine(SetInitialData());
    }

    protected override void UpdateTextAndStuff()
    {
       
        // Deferred to a coroutine so the text waits for loading instead of reading data not yet
        // present.
        StartCoroutine(UpdateTextOnDelay());
       
    }

    public void OnRulingHouseUpdated()
    {
        // Cities without a border object ignore ruler changes.
        if(Border!= null)
        {
            Border.SetHouseControl(Data.Ruler);
        }
    }

    IEnumerator UpdateTextOnDelay()
    {
        // Waits until dynamic data has loaded and the ruler's data exists; after that only visible
        // kingdoms get the base text update, and hidden ones keep their current text.
        while (!DynamicDataManager.Instance.FinishedLoading || Data.Ruler.Data == null)
        {
            
            yield return null;
        }
        
        if (Data.kingdom.IsVisible)
        {

            base.UpdateTextAndStuff();
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {

        // Clicks on cities of hidden kingdoms are ignored; on visible ones CONFIRM is marked as
        // used this frame for any button, even when no travel follows.
        if(Data.kingdom.IsVisible)
        {
            TioInputManager.Instance.ActionsUsedThisFrame.Add(TioInputAction.CONFIRM);

            // Travel starts only for a left click when the destination is allowed and clickable
            // and the map is not already traveling.
            if (DestinationAllowedTravelTo() && CanClickToTravelTo && !mMap.IsTraveling && eventData.button == PointerEventData.InputButton.Left)
            {
                // Standing at a border whose target kingdom has closed borders blocks the trip
                // with an alert whose only button closes it.
                if (BorderWallTravelDestinationObj.AtBorder && !Data.kingdom.BordersOpen)
                {
                    GenPop pop = PopupManager.Instance.SpawnGenPop("Alert", $"The border to {Data.kingdom.Name} is closed and you are unable to pass.");
                    pop.AddButton("Ok", () =>
                    {
                        pop.Shutdown();
                    });
                    pop.Show();
                }
                else
                {
                    TryToFindPathToDestination();
                }
                
            }
        }
        
    }
    public void TryToFindPathToDestination()
    {
        // Defaults to land travel.
        TryToFindPathToDestination(true);
        
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Hover effects wait until the city data is assigned and its kingdom is visible.
        if (Data != null && Data.kingdom.IsVisible)
        {
            base.OnPointerEnter(eventData);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (Data != null && Data.kingdom.IsVisible)
        {
            base.OnPointerExit(eventData);
        }
    }

        public void TryToFindPathToDestination(bool travelingByLand)
        {

        // Within 25 units of the guild's map location the town hub opens instead of pathfinding: a
        // guild at (0,0) and a city at (20,0) give distance 20 and open the hub, while a city at
        // (30,0) starts a path search.
        float minDistance = 25f;
        if (UnityEngine.Vector2.Distance(GuildManager.Instance.GuildWorldMapLocation, transform.position) > minDistance)
        {
            if (travelingByLand)
            {
                // One handler is added per call and it removes itself when the event fires; land
                // travel later checks the path for a boat leg, while sea travel goes straight to
                // the trip.
                EventManager.Instance.OnPathfindingComplete += ShowPop;
            }
            else
            {
                EventManager.Instance.OnPathfindingComplete += TravelBySeaGo;
            }

            UnityEngine.Vector3 pos = transform.position;
            TravelDestinationObj[] otherDestinations = FindObjectsOfType<TravelDestinationObj>();


            // Every destination's parent is stored in FindObjectsOfType order, including this one,
            // and the handlers later restore by that same index into the recorded array.
            mOldParents = new List<Transform>();
            mOldDestinations = otherDestinations;
            // Parking every other destination under DisabledNodes leaves this city as the only
            // destination still under its usual parent while the graph is rebuilt.
            Transform disabledNodes = GameObject.Find("DisabledNodes").transform;
            for (int i = 0; i < otherDestinations.Length; i++)
            {
                mOldParents.Add(otherDestinations[i].transform.parent);
                if (otherDestinations[i] != this)
                {
                    otherDestinations[i].transform.SetParent(disabledNodes, true);
                }
            }
            // Land travel also parks the _SEA object during the scan; sea travel leaves it in
            // place.
            if (travelingByLand)
            {
                GameObject.Find("_SEA").transform.SetParent(disabledNodes, true);
            }

            // The target is moved and the graph rescanned with the parked hierarchy before the
            // player icon searches, so the search runs on the reduced graph.
            GameObject.Find("TargetPos").transform.position = pos;
            GameObject.Find("AStar").GetComponent<AstarPath>().Scan();

            GameObject.FindGameObjectWithTag("PlayerMapIcon").GetComponent<AIPath2DWorldMapPlayer>().TrySearchPath();
            
        }
        else
        {
            // Close enough: the town hub screen opens for this city, no handler is subscribed and
            // nothing is moved.
            var canvas = GameObject.FindGameObjectWithTag("WorldMapCanvas");
            if (canvas != null)
                canvas.GetComponent<WorldMapCanvasUi>().ShowTownHubScreenUi(Data.CityName);
        }
       

           
        }

    //after the current path goes to the cit, then this is called with the OnPathFindingComplete event
    private void TravelBySeaGo()
    {
        // Uses the index-aligned snapshot to return each parked destination to its recorded
        // parent; this object was never moved, so it is skipped.
        TravelDestinationObj[] otherDestinations = mOldDestinations;
        for (int i = 0; i < otherDestinations.Length; i++)
        {
            if (otherDestinations[i] != this)
            {
                otherDestinations[i].transform.SetParent(mOldParents[i], true);
            }
        }

        GameObject.Find("_SEA").transform.SetParent(Map.PathNodesParent.transform, true);
        // Unsubscribing keeps this handler from running on later pathfinding results.
        EventManager.Instance.OnPathfindingComplete -= TravelBySeaGo;
        RealmSimManager.Instance.TravelToDestination(this);
    }

    private void ShowPop()
    {
        // Same restore as TravelBySeaGo, relying on mOldDestinations and mOldParents sharing
        // indexes.
        TravelDestinationObj[] otherDestinations = mOldDestinations;
        for (int i = 0; i < otherDestinations.Length; i++)
        {
            if(otherDestinations[i] != this)
            {
                otherDestinations[i].transform.SetParent(mOldParents[i], true);
            }
        }
        GameObject.Find("_SEA").transform.SetParent(Map.PathNodesParent, true);
        EventManager.Instance.OnPathfindingComplete -= ShowPop;


        // Walks the path from its start and stops at the first node marked as on water, taking the
        // city closest to that node.
        CityDetails cityBoatDepartsFrom = null;
        var path = GameObject.FindGameObjectWithTag("PlayerMapIcon").GetComponent<AIPath2DWorldMapPlayer>().CurrentNodePath;

        for(int i = 0; i < path.Count; i++)
        {
            
            PointNode node = path[i] as PointNode;
            // Nodes without a GameObject, or without a TravelPathNode component, are passed over.
            if(node.gameObject != null)
            {
                var travelNode = node.gameObject.GetComponent<TravelPathNode>();
                if(travelNode != null && travelNode.IsNodeOnWater)
                {
                    cityBoatDepartsFrom = RealmSimManager.Instance.GetClosestCity(node.gameObject.transform.position);
                    break;
                }
            }
        }


        // An empty path, or a last node without a GameObject, falls through to the regular popup.
        bool showRegularPop = true;
        if (path.Count > 0)
        {
            PointNode lastPoint = path[path.Count - 1] as PointNode;

           
            if (lastPoint.gameObject != null)
            {
                var c = lastPoint.gameObject.GetComponent<TravelDestinationObj>();
                // A last node carrying another destination, or none at all, means the path does
                // not end at this city, so the player is told to reach it by boat instead.
                if(c != this)
                {
                    showRegularPop = false;
                    GenPop popup = PopupManager.Instance.SpawnGenPop(Loc.Instance.Translate("Pop.TravelToPort"), Loc.Instance.Translate("Pop.TravelByBoatToReachCity", (Data.CityName)));
                    popup.AddButton(Loc.Instance.Translate("Ui.Ok"), () =>
                    {
                        popup.Shutdown();
                    });
                    popup.Show();
                }
            }
        }

        if (showRegularPop)
        {
            // Outside demo builds, holding LeftShift toggles the status: NORMAL becomes Busy and
            // any other status becomes NORMAL; Shift is checked before Control.
            if (ConsoleInitializer.mDemoBuild == false && Input.GetKey(KeyCode.LeftShift))
            {
                if (Data.Status == CityStatus.NORMAL)
                {
                    Data.ChangeCityStatus(CityStatus.Busy);
                }
                else
                {
                    Data.ChangeCityStatus(CityStatus.NORMAL);
                }

            }
            else if (ConsoleInitializer.mDemoBuild == false && Input.GetKey(KeyCode.LeftControl))
            {
                // With LeftControl held, a non-capital Small city grows one size step and any
                // larger one shrinks one step; capitals are left alone.
                if (Data.kingdom.Capital != Data)
                {
                    if (Data.Size == CitySize.Small)
                    {
                        Data.ModifySize(1, true);
                    }
                    else
                    {
                        Data.ModifySize(-1, true);
                    }
                }

            }
            else
            {
                // Ordinary case: movement speed is set to 1 before the travel popup for this city
                // opens.
                RealmSimManager.Instance.SetPlayerMovementSpeed(1f);
                GameObject canvas = GameObject.FindGameObjectWithTag("WorldMapCanvas");
                if (canvas != null)
                {
                    canvas.GetComponent<WorldMapCanvasUi>().ShowTravelPop(Data.CityName, this);
                }
                else
                {
                    UnityEngine.Debug.LogError("Critical error, can't find UI elements");
                }

            }

        }
    }
}
