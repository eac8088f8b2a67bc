/*
 * Singleton that keeps the world calendar and drives the world simulation. CurrentDate holds
 * month, day and year, with 30-day months and 4-month (120-day) years; dates are turned into a
 * single day count for comparisons. StartSim sets a flag, after which Update runs RunSimulation
 * every frame; it adds up the guild's map movement and calls RealmSimManager.SimulateDay once for
 * every 60 units travelled. AdvanceDay rolls the calendar forward, raises month and year events,
 * schedules recruit shuffles and random major or minor world events, ages the active events,
 * advances other managers and refreshes the UI. Initialize schedules the first recruit shuffle and
 * world events; until it runs, both event days stay at -1 and no world event fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldInfo : MonoBehaviour
{
    public const int DAYS_IN_MONTH = 30;
    public const int MONTHS_IN_YEAR = 4;
    /// <summary>
    /// Equals DAYS_IN_MONTH * MONTHS_IN_YEAR. GetCurrentAgeFromBirthday(int) uses the literal 120f
    /// in place of this constant.
    /// </summary>
    public const int DAYS_IN_YEAR = 120;

    private static WorldInfo _instance;

    /// <summary>
    /// Reports whether an instance is cached, without finding or creating one as Instance does.
    /// </summary>
    public static bool isActive
    {
        get
        {
            return _instance != null;
        }
    }

    public static WorldInfo Instance
    {
        get
        {
            // Finds an existing WorldInfo first. Only if none exists does it instantiate the
            // Global prefab. While shutting down it creates nothing and can return null.
            if( _instance == null )
            {
                _instance = FindObjectOfType(typeof(WorldInfo)) as WorldInfo;
                if( _instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown )
                {
                    GameObject obj = (GameObject)Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = obj.GetComponent<WorldInfo>();
                }
            }
            return _instance;
        }
    }

    public DungeonOnMap GetDungeon(string _name)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown name.
        return mDungeons[_name];
    }

    public int CurrentYear
    {
        // CurrentDate is laid out as [month, day, year].
        get { return CurrentDate[2]; }
    }
    public int CurrentMonth
    {
        get { return CurrentDate[0]; }
    }
    public int CurrentDay
    {
        get { return CurrentDate[1]; }
    }
    public int CurrentDaySinceStartOfTime
    {
        get
        {
            // Example: day 1, month 1, year 1200 gives 1200 * 120 + 0 + 0 = 144000.
            return DaySinceStartOfTime(CurrentDay, CurrentMonth, CurrentYear);
        }
    }
    public int GetCurrentAgeFromBirthday(int daysSinceStart)
    {
        // Floors the whole years between two day counts. Example: 144000 - 143760 = 240, and 240 /
        // 120 gives 2. One day short (239 days) gives 1.
        return Mathf.FloorToInt((CurrentDaySinceStartOfTime - daysSinceStart) / 120f);
    }

    public void DebugResetYear()
    {
        // Sets both the current and the last simulated date to the first day of the first month of
        // 1200.
        CurrentDate = new int[] { 1, 1, 1200 };
        LastSimDate = new int[] { 1, 1, 1200 };
    }

    public int GetCurrentAgeFromBirthday(int day, int month, int year)
    {
        // Example: today is day 5 of month 2 in 1210 and the birthday is day 10 of month 2 in
        // 1200. The raw difference is 10 years, months 0 and days -5, so the result is 9.
        int ageYears = CurrentYear - year;
        int ageMonths = CurrentMonth - month;
        int ageDays = CurrentDay - day;
        // Takes a year off while this year's birthday is not yet reached; an exact same date counts as
        // reached.
        if (ageMonths < 0 || (ageMonths == 0 && ageDays < 0))
        {
            //they haven't celebrated it yet, so take one year off
            ageYears--;
        }
        return ageYears;
    }

    // Simulation info
    public bool IsSimRunning
    {
        get { return mSimulationRunning; }
    }
    public TravelPathNode DestinationNode
    {
        get { return mDestinationNode; }
    }

    /// <summary>
    /// The roll is 0 to 99. 51–99 (49%) gives 600–1199 days, 26–50 (25%) gives 360–599, 11–25 (15%)
    /// gives 240–359, 5–10 (6%) gives 120–239, and 0–4 (5%) gives 60–119, since the integer Range
    /// excludes its upper bound.
    /// </summary>
    private void SetNextWorldEventDay()
    {
        int roll = UnityEngine.Random.Range(0, 100);
        int numDays = 0;
        if (roll > 50)
        {
            numDays = UnityEngine.Random.Range(DAYS_IN_YEAR * 5, DAYS_IN_YEAR * 10);
        }
        else if (roll > 25)
        {
            numDays = UnityEngine.Random.Range(DAYS_IN_YEAR * 3, DAYS_IN_YEAR * 5);
        }
        else if (roll > 10)
        {
            numDays = UnityEngine.Random.Range(DAYS_IN_YEAR * 2, DAYS_IN_YEAR * 3);
        }
        else if (roll >= 5)
        {
            numDays = UnityEngine.Random.Range(DAYS_IN_YEAR * 1, DAYS_IN_YEAR * 2);
        }
        else
        {
            numDays = UnityEngine.Random.Range(60, DAYS_IN_YEAR);
        }

        // The next major event day is stored as an absolute day count, counted from the current
        // date.
        mNextMajorWorldEventDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + numDays;
    }

    private void SetNextMinorEventDay()
    {
        // 51–99 (49%) gives 60–119 days, 26–50 (25%) gives 90–239, and 0–25 (26%) gives 180–359
        // days until the next minor event.
        int roll = UnityEngine.Random.Range(0, 100);
        int numDays = 0;
        if (roll > 50)
        {
            numDays = UnityEngine.Random.Range(60, DAYS_IN_YEAR);
        }
        else if (roll > 25)
        {
            numDays = UnityEngine.Random.Range(90, DAYS_IN_YEAR * 2);
        }
        else
        {
            numDays = UnityEngine.Random.Range(180, DAYS_IN_YEAR * 3);
        }

        mNextMinorWorldEventDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + numDays;
    }

    public void Initialize()
    {
        // Schedules the next shuffle 20–34 days ahead and also shuffles at once.
        NextDayToShuffleRecruits = CurrentDaySinceStartOfTime + UnityEngine.Random.Range(20, 35);
        StartCoroutine(ShuffleRecruits());
        SetNextWorldEventDay();
        SetNextMinorEventDay();
        
        RefreshUiInfo();

        
    }

    public List<HistoricalEvent> GetWorldHistoricalEventsBetweenDates(int endDay, int endMonth, int endYear,
                                                                        int startDay, int startMonth, int startYear,
                                                                        HistoricalImportance importance)
    {
        List<HistoricalEvent> eventsWithinRange = new List<HistoricalEvent>();
        // Both ends are inclusive, and only events whose importance matches exactly are kept. Note
        // that the end date comes first in the parameter list.
        int start = DaySinceStartOfTime(startDay, startMonth, startYear);
        int end = DaySinceStartOfTime(endDay, endMonth, endYear);
        foreach(HistoricalEvent hEvent in mHistoryList)
        {
            int date = DaySinceStartOfTime(hEvent.Day, hEvent.Month, hEvent.Year);
            if(hEvent.Importance == importance && date >= start && date <= end)
            {
                eventsWithinRange.Add(hEvent);
            }            
        }
        return eventsWithinRange;
    }


    public List<HistoricalEvent> GetLocalHistoricalEventsBetweenDates(string city, int endDay, int endMonth, int endYear,
                                                                        int startDay, int startMonth, int startYear,
                                                                        HistoricalImportance importance)
    {
        List<HistoricalEvent> eventsWithinRange = new List<HistoricalEvent>();
        int start = DaySinceStartOfTime(startDay, startMonth, startYear);
        int end = DaySinceStartOfTime(endDay, endMonth, endYear);
        foreach(HistoricalEvent hEvent in mHistoryList)
        {
            int date = DaySinceStartOfTime(hEvent.Day, hEvent.Month, hEvent.Year);
            // Same as the world query, but the event's City must also equal the given name.
            if(hEvent.City == city && hEvent.Importance == importance && date >= start && date <= end)
            {
                eventsWithinRange.Add(hEvent);
            }
        }
        return eventsWithinRange;
    }

    /// <summary>
    /// Days since the start of time for a date. An unknown month or day (-1) counts as the first.
    /// </summary>
    private static int DaySinceStartOfTime(int day, int month, int year)
    {
        // Example: day 15, month 3, year 1200 gives 144000 + 2 * 30 + 14 = 144074. A -1 month or
        // day is clamped to 1 by Mathf.Max.
        return year * DAYS_IN_YEAR + (Mathf.Max(1, month) - 1) * DAYS_IN_MONTH + (Mathf.Max(1, day) - 1);
    }

    /// <summary>
    /// Starts the simulation so the simmed world so guild and world can travel together
    /// </summary>
    public void StartSim(TravelPathNode destination)
    {
        // Only records the destination and sets the flag. The actual work happens in Update, which
        // calls RunSimulation every frame.
        mDestinationNode = destination;
        mSimulationRunning = true;
    }

    /// <summary>
    /// Stops simulation the simmed world so the guild can stand still without the world state moving forward
    /// </summary>
    public void StopSim()
    {
        // Snapshots the date into LastSimDate only when a simulation was running, so repeated
        // calls change nothing.
        if (mSimulationRunning == true)
        {
            LastSimDate[2] = CurrentYear;
            LastSimDate[0] = CurrentMonth;
            LastSimDate[1] = CurrentDay;
            mSimulationRunning = false;
        }
    }

    private void Update()
    {
        if(mSimulationRunning == true)
        {
            RunSimulation();
        }
        else
        {
            
        }
    }

    public void DebugAdvanceDay()
    {
        AdvanceDay();
    }

    public void AdvanceDay()
    {
        // Example rollover: day 30 of month 4 in 1200 becomes day 31, which is over 30, so day 1
        // of month 5, which is over 4, so day 1 of month 1 in 1201. GuildManager.AdvanceMonth runs
        // on every month rollover, including the year change.
        CurrentDate[1] = CurrentDate[1] + 1;
        if (CurrentDay > DAYS_IN_MONTH)
        {
            CurrentDate[1] = 1;
            CurrentDate[0] = CurrentDate[0] + 1;
            if (CurrentMonth > MONTHS_IN_YEAR)
            {
                CurrentDate[0] = 1;
                CurrentDate[2] = CurrentDate[2] + 1;
            }
            
            GuildManager.Instance.AdvanceMonth();
        }
        // Checked after the rollover, so the year-end and month-end triggers fire on the new first
        // day, after AdvanceMonth.
        if(CurrentDay == 1 && CurrentMonth == 1)
        {
            EventManager.Instance.TriggerEndOfYear();
            SimHouseDataManager.Instance.UpdateDiplomacyOpinions();
        }
        if (CurrentDay == 1)
            EventManager.Instance.TriggerEndOfMonth();

        // The next shuffle is scheduled before the coroutine starts. The coroutine itself does
        // nothing if an earlier shuffle is still running.
        if (CurrentDaySinceStartOfTime >= NextDayToShuffleRecruits)
        {
            //World recruit refresh          
            NextDayToShuffleRecruits = CurrentDaySinceStartOfTime + UnityEngine.Random.Range(20, 35);
            StartCoroutine(ShuffleRecruits());
        }

        // -1 means not yet scheduled. At most one world event starts per day, and major events
        // win. A minor event due on the same day fires the next day, because its >= test still
        // holds and the rescheduled major event is at least 60 days away.
        if(CurrentDaySinceStartOfTime >= mNextMajorWorldEventDay && mNextMajorWorldEventDay != -1)
        {
            SetNextWorldEventDay();
            // Range(0, 2) yields only the enum values 0 and 1.
            MajorWorldEventEnum worldEvent = (MajorWorldEventEnum)UnityEngine.Random.Range(0, 2);
            MajorWorldEvent eventObj = new MajorWorldEvent(worldEvent);
            ActiveMajorWorldEvents.Add(eventObj);
            
            NotificationEvent newEvent = new NotificationEvent(
                NotificationType.WorldEvent,
                WorldInfo.Instance.CurrentDaySinceStartOfTime,
                worldEvent.ToString()
                );

            NotificationManager.Instance.AddNotification(newEvent);
        }
        else if(CurrentDaySinceStartOfTime >= mNextMinorWorldEventDay && mNextMinorWorldEventDay != -1)
        {
            SetNextMinorEventDay();
            // The Count member is excluded because the integer Range does not include its upper
            // bound.
            MinorWorldEventEnum worldEvent = (MinorWorldEventEnum)UnityEngine.Random.Range(0, (int)MinorWorldEventEnum.Count);
            MinorWorldEvent eventObj = new MinorWorldEvent(worldEvent);
            ActiveMinorWorldEvents.Add(eventObj);

            NotificationEvent newEvent = new NotificationEvent(
                NotificationType.WorldEvent,
                WorldInfo.Instance.CurrentDaySinceStartOfTime,
                worldEvent.ToString()
                );

            NotificationManager.Instance.AddNotification(newEvent);
        }

        // The index is decremented after RemoveAt so the element that shifts into the freed slot
        // is not skipped. Finished events move to the past list.
        for(int activeEventIndex = 0; activeEventIndex < ActiveMajorWorldEvents.Count; ++activeEventIndex)
        {
            ActiveMajorWorldEvents[activeEventIndex].AdvanceDay();
            if(ActiveMajorWorldEvents[activeEventIndex].IsActive == false)
            {
                PastMajorWorldEvents.Add(ActiveMajorWorldEvents[activeEventIndex]);
                ActiveMajorWorldEvents.RemoveAt(activeEventIndex--);
            }            
        }

        for (int activeEventIndex = 0; activeEventIndex < ActiveMinorWorldEvents.Count; ++activeEventIndex)
        {
            ActiveMinorWorldEvents[activeEventIndex].AdvanceDay();
            if (ActiveMinorWorldEvents[activeEventIndex].IsActive == false)
            {
                PastMinorWorldEvents.Add(ActiveMinorWorldEvents[activeEventIndex]);
                ActiveMinorWorldEvents.RemoveAt(activeEventIndex--);
            }
        }

        // The other managers advance after the calendar and world events, and the UI refresh comes
        // last.
        DynamicDialogueManager.Instance.AdvanceDay();

        GuildManager.Instance.AdvanceDay();
        EventManager.Instance.TriggerNewDayPassed();

        RefreshUiInfo();
    }

    /// <summary>
    /// Runs over several frames, one city per yielded frame, and the IsShufflingRecruits flag stops
    /// overlapping runs. First pass: each city with nearby cities passes 0–2 recruits from the
    /// front of its list to random neighbours, then tops itself up. Second pass: each city is
    /// trimmed to 6 recruits by removing from the front.
    /// </summary>
    private IEnumerator ShuffleRecruits()
    {
        if (!IsShufflingRecruits)
        {
            IsShufflingRecruits = true;
            var cities = RealmSimManager.Instance.GetCitiesInRandomOrder();
            var numDefaultRecruits = RealmSimManager.Instance.Variables.Data.DefaultRecruitsPerCity;

            for (int i = 0; i < cities.Count; ++i)
            {

                var city = cities[i];
                var nearbyCities = city.GetNearbyCities(1000, false);
                if (nearbyCities.Count > 0)
                {
                    int chanceToGiveRecruitsToANewCity = UnityEngine.Random.Range(0, 3);
                    for (int d = 0; d < chanceToGiveRecruitsToANewCity; ++d)
                    {
                        if (city.PotentialRecruits.Count == 0)
                        {
                            break;
                        }
                        var cityToGiveTo = nearbyCities[UnityEngine.Random.Range(0, nearbyCities.Count)].City;
                        var recruitToGive = city.PotentialRecruits[0];
                        city.PotentialRecruits.RemoveAt(0);
                        cityToGiveTo.PotentialRecruits.Add(recruitToGive);
                    }
                }

                // Example: default 4, extra 1, holding 2, random 1 gives 4 + 1 - 2 - 1 = 2 new
                // recruits. Zero or a negative result adds none. A city can still receive recruits
                // from cities handled after it, which the second pass trims.
                var numNewRecruits = numDefaultRecruits + GuildManager.Instance.ExtraPossibleRecruits - city.PotentialRecruits.Count - UnityEngine.Random.Range(0, 2);
                if (numNewRecruits > 0)
                {
                    city.AddPotentialRecruits(numNewRecruits);
                }
                yield return null;
            }
            for (int i = 0; i < cities.Count; ++i)
            {

                var city = cities[i];
                while (city.PotentialRecruits.Count > 6)
                {
                    city.PotentialRecruits.RemoveAt(0);
                }
                yield return null;
            }
            IsShufflingRecruits = false;
        }

        
    }

    private void DebugEndOfYear()
    {
        foreach(var house in SimHouseDataManager.Instance.GetActiveHouses())
        {
            Debug.Log("House " + house.HouseName + " | Wealth = " + house.Seat.Wealth);
            Debug.Log("House " + house.HouseName + " | Food = " + house.Seat.Food.ResourceCur);
            Debug.Log("House " + house.HouseName + " | Stone = " + house.Seat.Stone.ResourceCur);
            Debug.Log("House " + house.HouseName + " | Iron = " + house.Seat.Iron.ResourceCur);
            Debug.Log("House " + house.HouseName + " | Wood = " + house.Seat.Wood.ResourceCur);
            Debug.Log("House " + house.HouseName + "'s Seat (" + house.Seat.CityName + ") Rep = " + house.Seat.ReputationWithRulers.Rep);
        }
    }

    public void RunSimulation()
    {
        // A zero vector is treated as unset. On the first frame it is set to the current position,
        // so that frame counts no movement.
        if (mLastPlayerPos == Vector2.zero)
            mLastPlayerPos = GuildManager.Instance.GuildWorldMapLocation;

        float thisFrameMovement = (mLastPlayerPos - new Vector2(
            GuildManager.Instance.GuildWorldMapLocation.x,
            GuildManager.Instance.GuildWorldMapLocation.y)).magnitude;

        mPlayerMovementLength += thisFrameMovement;
        GuildManager.Instance.DistanceTraveled += thisFrameMovement;

        // Example: 58 units already stored plus 5 moved this frame gives 63, so one day is
        // simulated and 3 carry over. A single frame simulates at most one day, and any larger
        // backlog is spent over the following frames.
        if (mPlayerMovementLength >= mDistanceCanTravelInDay)
        {
            // The total adds the whole accumulated length, not just the 60 units used for the day.
            mPlayerMovementLengthTotal += mPlayerMovementLength;
            mPlayerMovementLength = mPlayerMovementLength - mDistanceCanTravelInDay;
            RealmSimManager.Instance.SimulateDay();
        }
        mLastPlayerPos = GuildManager.Instance.GuildWorldMapLocation;
    }

    public void RefreshUiInfo()
    {
        // In a dungeon, the info text shows the location name plus " - F" and the floor number
        // when the floor is above 0, and the resources text is cleared. Outside dungeons, every
        // state except BOOTFLOW refreshes the world map canvas.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
        {
            TioDungeons dungeon = TioDungeons.Instance;

            var cityInfo = GameObject.Find("Canvas/WorldInfo/Info").GetComponent<TMPro.TextMeshProUGUI>();

            string locationName = TioDungeons.Instance.LocationName;
            if (dungeon.CurrentFloor > 0)
            {

                locationName += " - F" + dungeon.CurrentFloor.ToString();
            }
            cityInfo.SetText(locationName);

            var temp = GameObject.Find("Canvas/Resources/Info").GetComponent<TMPro.TextMeshProUGUI>();
            temp.SetText(string.Empty);
        }
        else
		{
			if (GameSceneManager.Instance.CurrentWorldState != WorldState.BOOTFLOW)
			{
				var worldMapUi = GameObject.Find("Canvas/MapUi").GetComponent<WorldMapCanvasUi>();
				worldMapUi.UpdateUiInfo();
			}
        }
    }

    public string GetDateString()
    {
        // Both indices are one-based values shifted to zero. DAY_ENDING has one suffix per day of
        // a 30-day month. Example: day 22 of month 2 gives "22nd of Harvestmoon", followed by the
        // year.
        string month = MONTH_NAMES[CurrentMonth - 1];
        string day = CurrentDay.ToString() + DAY_ENDING[CurrentDay - 1];

        return Utility.Dateicon + " " + day + " of " + month + ", " + CurrentYear;
    }

    public string GetDateStringSimple()
    {
        // Month comes first. Example: "2//22//1200".
        return CurrentMonth + "//" + CurrentDay + "//" + CurrentYear;
    }

    public static string[] MONTH_NAMES = { "Sunspell", "Harvestmoon", "Frostfell", "Spring" };
    public static string[] DAY_ENDING = { "st", "nd", "rd", "th", "th", "th", "th", "th", "th", "th",
                                        "th", "th", "th", "th", "th", "th", "th", "th", "th", "th",
                                        "st", "nd", "rd", "th", "th", "th", "th", "th", "th", "th" };

    bool IsShufflingRecruits;
    /// <summary>
    /// Absolute day count at or after which AdvanceDay starts the next recruit shuffle.
    /// </summary>
    int NextDayToShuffleRecruits;
    GuildMonthlyReport GuildReport;

    private bool mSimulationRunning = false;
    private TravelPathNode mDestinationNode;
    private float mPlayerMovementLength = 0;
    private float mPlayerMovementLengthTotal = 0;
    
    /// <summary>
    /// Absolute day counts for the next events; -1 until Initialize schedules them.
    /// </summary>
    private int mNextMajorWorldEventDay = -1;
    private int mNextMinorWorldEventDay = -1;
    private List<MajorWorldEvent> ActiveMajorWorldEvents = new List<MajorWorldEvent>();
    private List<MinorWorldEvent> ActiveMinorWorldEvents = new List<MinorWorldEvent>();

    private List<MajorWorldEvent> PastMajorWorldEvents = new List<MajorWorldEvent>();
    private List<MinorWorldEvent> PastMinorWorldEvents = new List<MinorWorldEvent>();

    private Dictionary<string, DungeonOnMap> mDungeons = new Dictionary<string, DungeonOnMap>();
    /// <summary>
    /// Both arrays use the [month, day, year] layout that the Current* properties and StopSim rely
    /// on.
    /// </summary>
    private int[] CurrentDate = new int[] { 1, 1, 1200 };
    private int[] LastSimDate = new int[] { 1, 1, 1200 };
    private List<HistoricalEvent> mHistoryList = new List<HistoricalEvent>();
    private Vector2 mLastPlayerPos = Vector2.zero;
    /// <summary>
    /// Map units of guild movement that RunSimulation turns into one simulated realm day.
    /// </summary>
    private float mDistanceCanTravelInDay = 60;
}
