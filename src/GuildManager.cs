/*
 * Holds the guild's persistent state as a scene singleton: the roster, dead and former members,
 * gold and renown, monthly finance reports, mentorships, the guild inventory, quests, bounties and
 * the council. Every gold change goes through ModifyGold, which books the amount into the current
 * monthly report before it changes the balance. AdvanceMonth charges salaries, archives that
 * report and starts a fresh one. Quests move from pending to active to finished through
 * AddPendingQuest, AddActiveQuest, TurnInQuest and expiry in AdvanceDay, and items go to the party
 * inventory instead while in a dungeon or combat. SaveData and LoadData write and read all of this
 * in one fixed order that must stay identical in both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GuildManager : MonoBehaviour
{
    #region Enums

    /// <summary>
    /// Selects which reward GetSuggestedQuest compares when it chooses among active quests.
    /// </summary>
    public enum QuestSuggestionCriteria
    {
        GOLD,
        XP
    }

    /// <summary>
    /// Labels where a gold change came from. ModifyGold uses it to pick the monthly report field
    /// that records the amount, and PayBountyBribe is booked together with MiscExpenses.
    /// </summary>
    public enum GoldOriginType
    {
        MissionReward,
        Looted,
        Stolen,
        SoldItems,
        ItemsPurchased,
        InfirmaryCosts,
        TravelCosts,
        MiscExpenses,
        MiscIncome,
        GuildCouncil,
        SalaryCosts,
        SalaryBonusCosts,
        PayBountyBribe
    }
    #endregion

    #region Delegates
    /// <summary>
    /// Callback passed through TurnInQuest and run once the end-of-quest screen has been created.
    /// </summary>
    public delegate void FunctionDelegate();
    #endregion

    private static GuildManager _instance;
    /// <summary>
    /// Reports whether an instance is already known, without the lazy creation that Instance
    /// performs, so it can be checked during shutdown without spawning anything.
    /// </summary>
    public static bool isActive
    {
        get
        {
            return (_instance != null);
        }
    }
    /// <summary>
    /// Resolves the singleton lazily: first from any GuildManager already in the scene, otherwise
    /// by instantiating the global prefab and taking its GuildManager component. While the game is
    /// shutting down no prefab is created, so this can return null.
    /// </summary>
    public static GuildManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GuildManager)) as GuildManager;
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
					GameObject globals = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = globals.GetComponent<GuildManager>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Dated notes of guild events. Awake seeds it with the founding entry, and LoadData replaces
    /// the whole list.
    /// </summary>
    public System.Collections.Generic.List<GuildHistoryNote> History;

    /// <summary>
    /// Current members, retired ones included. KillCharacter moves entries from this list to
    /// mDeadCharacters.
    /// </summary>
    List<BaseClass> mRoster = new List<BaseClass>();

    List<BaseClass> mDeadCharacters = new List<BaseClass>();

    /// <summary>
    /// Every character who ever joined, kept after death so that lifetime totals such as kills and
    /// damage still count them. AddNewRecruit adds each character object only once.
    /// </summary>
    List<BaseClass> mAllPastAndPresentGuildMembers = new List<BaseClass>();

    /// <summary>
    /// Public counter that GetTotalBattles reads and that is persisted near the end of SaveData.
    /// </summary>
    public int TotalBattles;

    public int MaxRosterSize
    {
        get;
        private set;
    }

    public IList<BaseClass> AllPastAndPresentGuildMembers
    {
        get { return mAllPastAndPresentGuildMembers; }
    }

    public ItemDataBaseListRuntime ItemDataBase
    {
        get;
        private set;
    }

    public GuildCouncil GuildCouncil
    {
        get;
        set;
    }

    /// <summary>
    /// Its data is written and read between the council and the monthly reports.
    /// </summary>
    GuildSkillsManager GuildSkills = new GuildSkillsManager();

    public List<GuildMonthlyReportData> MonthlyReports = new List<GuildMonthlyReportData>();

    /// <summary>
    /// Every mentorship ever started, ended ones included. The two dictionaries below index only
    /// the running ones, keyed by mentor id and by student id.
    /// </summary>
    public List<GuildMentorObject> Mentorships = new List<GuildMentorObject>();
    /// <summary>
    /// Holds one entry per mentor id, so starting a second mentorship for the same mentor
    /// overwrites the earlier entry. The earlier mentorship then remains only in Mentorships.
    /// </summary>
    public Dictionary<ShortGuid, GuildMentorObject> ActiveMentorshipsTeacher = new Dictionary<ShortGuid, GuildMentorObject>();
    public Dictionary<ShortGuid, GuildMentorObject> ActiveMentorshipsStudent = new Dictionary<ShortGuid, GuildMentorObject>();

    /// <summary>
    /// Guild-side item storage. Stackable items share an entry whose itenCount rises up to
    /// maxStack.
    /// </summary>
    List<Item> mGuildInventoryItems = new List<Item>();

    /// <summary>
    /// Assigned in the inspector. ShowCharacterCustomizer instantiates it under the Canvas.
    /// </summary>
    [SerializeField]
    CharacterCustomizerScreen CharacterCustomizerPrefab;

    public void ReplaceBattlemaster(GuildCouncilBattlemaster maa)
    {
        GuildCouncil.SetBattlemaster(maa);
    }

    public void ReplaceEmissary(GuildCouncilEmissary emissary)
    {
        GuildCouncil.SetMasterEmissary(emissary);
    }

    public void ReplaceSpymaster(GuildCouncilSpymaster moi)
    {
        GuildCouncil.SetSpymaster(moi);
    }

    /// <summary>
    /// Sums over past and present members, so the kills of dead characters still count.
    /// </summary>
    public int GetTotalEnemiesKilled()
    {
        int numKills = 0;
        foreach(BaseClass baf in AllPastAndPresentGuildMembers)
        {
            numKills += baf.TotalKills;
        }
        return numKills;
    }

    public int GetTotalBattles()
    {
        return TotalBattles;
    }

    public int GetTotalDamageDealt()
    {
        int dmg = 0;
        foreach (BaseClass baf in AllPastAndPresentGuildMembers)
        {
            dmg += baf.TotalDamageDealt;
        }
        return dmg;
    }

    /// <summary>
    /// Records the start day and registers the pair in both active dictionaries. The object stays
    /// in Mentorships after the mentorship ends.
    /// </summary>
    public void AddMentorship(BaseClass mentor, BaseClass student)
    {
        GuildMentorObject obj = new GuildMentorObject
        {
            Mentor = mentor,
            Student = student,
            StartDayOfMentorship = WorldInfo.Instance.CurrentDaySinceStartOfTime
        };
        Mentorships.Add(obj);
        ActiveMentorshipsTeacher[mentor.UNIQUE_ID] = obj;
        ActiveMentorshipsStudent[student.UNIQUE_ID] = obj;
    }

    /// <summary>
    /// The student must have an active entry, because the dictionary indexer throws when the key is
    /// missing. The end day is stamped on the shared object before both keys are removed, and
    /// LoadData treats only an end day of -1 as still running.
    /// </summary>
    public void EndMentorship(BaseClass mentor, BaseClass student)
    {
        ActiveMentorshipsStudent[student.UNIQUE_ID].EndDayOfMentorship = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        ActiveMentorshipsStudent.Remove(student.UNIQUE_ID);
        ActiveMentorshipsTeacher.Remove(mentor.UNIQUE_ID);
    }

    /// <summary>
    /// Read-only wrapper: callers see the live contents but must add and remove items through the
    /// methods here.
    /// </summary>
    public IList<Item> GuildInventoryItems { get { return mGuildInventoryItems.AsReadOnly(); } }

    public string GuildName
    {
        get;
        private set;
    }

    public int PerkPoints
    {
        get;
        set;
    }

    /// <summary>
    /// Backing value for CurrentRenown. LoadData writes it directly, so restoring a save neither
    /// awards guild points nor changes the monthly totals.
    /// </summary>
    int Renown;
    /// <summary>
    /// Goes up by one for each thousand-renown boundary crossed through the CurrentRenown setter,
    /// and LoadData also restores it directly.
    /// </summary>
    public int CurrentGuildPoints;
    public int CurrentRenown
    {
        get
        {
            return Renown;
        }
        set
        {
            int prev = Renown;
            Renown = value;

            // Points follow whole thousands of renown. For example, going from 1800 to 2300 gives
            // 2 - 1 = 1 point, while dropping from 2300 to 1800 gives -1, which is subtracted.
            int gained = (Mathf.FloorToInt((float)(Renown / 1000)) - Mathf.FloorToInt((float)(prev / 1000)));
            CurrentGuildPoints += gained;
            // The monthly data records the same point change and the raw renown difference, so
            // losses appear there as negative amounts.
            CurrentMonthlyData.GuildPointsEarned += gained;
            CurrentMonthlyData.TotalRenownEarned += (Renown - prev);
            WorldInfo.Instance.RefreshUiInfo();
        }
    }

    /// <summary>
    /// Cumulative xp across all levels, not xp earned since the last level-up.
    /// </summary>
    public int GuildXp = 55;
    public int GuildLevel = 1;
    /// <summary>
    /// Entry i is the xp needed to go from level i+1 to level i+2. A level past the end of the
    /// table has no next level.
    /// </summary>
    public int[] GuildXpPerLevel = new int[] { 100, 200, 500, 500, 500, 750, 750, 1000, 1000, 1000, 1500, 1500, 2000, 2000, 2500 };

    public int NextLevelXp
    {
        get
        {
            // Past the end of the table, 0 signals that there is no further level.
            if (GuildLevel - 1 >= GuildXpPerLevel.Length)
            {
                return 0;
            }

            return GuildXpPerLevel[GuildLevel - 1];
        }
    }

    public int GuildXpToNextLevel
    {
        get
        {
            // totalAmt sums the costs of all levels already passed, so GuildXp - totalAmt is the
            // xp earned within the current level. Example: at level 3 with GuildXp 350, totalAmt
            // is 100 + 200 = 300 and the result is 500 - (350 - 300) = 450. At the starting 55 xp
            // on level 1 the result is 100 - 55 = 45.
            int totalAmt = 0;
            for (int i = 0; i < GuildXpPerLevel.Length; ++i)
            {
                if (GuildLevel - 1 <= i)
                {
                    break;
                }

                totalAmt += GuildXpPerLevel[i];
            }

            if (GuildLevel - 1 >= GuildXpPerLevel.Length)
            {
                return 0;
            }

            return (GuildXpPerLevel[GuildLevel - 1]) - (GuildXp - totalAmt);
        }
    }
    
    /// <summary>
    /// Adds TotalGold from each archived report to the current, unarchived month, so the figure
    /// covers the whole game even partway through a month.
    /// </summary>
    public int GoldReceivedAllTime
    {
        get
        {
            int amt = 0;
            foreach (GuildMonthlyReportData grd in MonthlyReports)
            {
                amt += grd.TotalGold;
            }
            return amt + CurrentMonthlyData.TotalGold;
        }
    }

    public float GoldSpentThisMonth
    {
        get
        {
            return CurrentMonthlyData.TotalGoldExpenses;
        }
    }

    public float GoldReceivedThisMonth
    {
        get
        {
            return CurrentMonthlyData.TotalGoldIncome;
        }
    }

    /// <summary>
    /// Collects this month's income and expense categories. AdvanceMonth archives it and replaces
    /// it with a new instance.
    /// </summary>
    public GuildMonthlyReportData CurrentMonthlyData = new GuildMonthlyReportData();

    /// <summary>
    /// Kept and saved as a float, and Gold rounds it to an int when read.
    /// </summary>
    float mGold;
    public int Gold
    {
        get
        {
            return (int)Mathf.Round(mGold);
        }
    }

    /// <summary>
    /// The guild's position on the world map. Awake takes it from the player map icon, LoadData
    /// pushes it back onto that icon, and the closest-city lookups use it.
    /// </summary>
    public Vector3 GuildWorldMapLocation
    {
        get;
        set;
    }

    public float DistanceTraveled;

    /// <summary>
    /// Code in this class moves a CachedQuest object between these lists rather than copying it:
    /// from pending to active in AddActiveQuest, and from active to finished on turn-in or expiry.
    /// </summary>
    List<CachedQuest> mActiveQuests = new List<CachedQuest>();
    List<CachedQuest> mFinishedQuests = new List<CachedQuest>();
    List<CachedQuest> mPendingQuests = new List<CachedQuest>();

    public IList<CachedBounty> ActiveBounties { get { return mActiveBounties.AsReadOnly(); } }
    /// <summary>
    /// A bounty moves from active to finished when its AdvanceDay returns true.
    /// </summary>
    List<CachedBounty> mActiveBounties = new List<CachedBounty>();
    List<CachedBounty> mFinishedBounties = new List<CachedBounty>();

    /// <summary>
    /// Sets defaults such as the map location, roster size and name, which LoadData may later
    /// overwrite.
    /// </summary>
    public void Awake()
    {        
        GuildCouncil = new GuildCouncil();
        ItemDataBase = new ItemDataBaseListRuntime();

        GameObject go = GameObject.FindGameObjectWithTag("PlayerMapIcon");
        if (go != null)
        {
            GuildWorldMapLocation = go.transform.position;
        }

        MaxRosterSize = 20;

        GuildName = "Band Of The Hawk";

        {
            // The founding note is dated to the world's current day and carries no renown change.
            GuildHistoryNote note = new GuildHistoryNote();
            note.Date = WorldInfo.Instance.CurrentDaySinceStartOfTime;
            note.RenownChange = 0;
            note.Description = GuildName + " was founded and their journey began.";
            History = new List<GuildHistoryNote>();
            History.Add(note);
        }

        // The rest of the setup depends on other managers finishing their own loading, so it is
        // deferred to a coroutine.
        StartCoroutine(DelayedSetup());
    }

    /// <summary>
    /// Polls once per frame until dynamic data has loaded, then fills the guild inventory from the
    /// item database. It then waits until the realm has at least one city before it grants starting
    /// gold and renown and, outside demo builds, seats the council.
    /// </summary>
    private IEnumerator DelayedSetup()
    {
        while (!DynamicDataManager.Instance.FinishedLoading)
        {
            yield return null;
        }

        ItemDataBase.Init();

        foreach (var item in ItemDataBase.itemList)
        {
            // Goes through AddItemToGuildInventory, so stackable database items merge into
            // existing stacks by uniqueID.
            AddItemToGuildInventory(item);
        }

        while (RealmSimManager.Instance.GetCities().Count == 0)
        {
            yield return null;
        }

        // The integer overload of Random.Range excludes its upper bound, so starting gold is
        // between 12500 and 32999. Booking it as MiscIncome makes it appear in the first month's
        // report.
        ModifyGold(UnityEngine.Random.Range(12500, 33000), GoldOriginType.MiscIncome);

        // Goes through the CurrentRenown setter. Starting from zero renown the result is at most
        // 799, which stays below 1000, so no guild point is awarded.
        CurrentRenown += UnityEngine.Random.Range(300, 800);

        //First month always has same people
        if (!ConsoleInitializer.mDemoBuild)
        {
            Instance.ReplaceBattlemaster(GuildCouncil.CreatePotentialBattlemaster(null, 4));
            Instance.ReplaceEmissary(GuildCouncil.CreatePotentialEmissary(null, 5));
            Instance.ReplaceSpymaster(GuildCouncil.CreatePotentialSpymaster(null, 7));
        }
    }

    /// <summary>
    /// Multiplier for xp gains: 1 plus the battlemaster's XpRate, so a rate of 0.2 gives 1.2. With
    /// no battlemaster the multiplier is 1.
    /// </summary>
    public float GetXpRate()
    {
        if (GuildCouncil.Battlemaster == null)
        {
            return 1.0f;
        }

        return 1.0f + GuildCouncil.Battlemaster.XpRate;
    }

    public void ShowCharacterCustomizer(BaseClass character)
    {
        // Looks up the canvas by tag on each call and parents the new screen to it.
        CharacterCustomizerScreen csscreen = Instantiate(CharacterCustomizerPrefab, GameObject.FindGameObjectWithTag("Canvas").transform).GetComponent<CharacterCustomizerScreen>();
        csscreen.SetCharacter(character);
    }

    /// <summary>
    /// Searches the living roster first, then the dead. Retired members are still in the roster,
    /// and the result is null when neither list holds the id.
    /// </summary>
    public BaseClass GetCharacterById(ShortGuid guid)
    {
        BaseClass baf = mRoster.FirstOrDefault(d => d.UNIQUE_ID == guid);
        if (baf == null)
        {
            baf = mDeadCharacters.FirstOrDefault(d => d.UNIQUE_ID == guid);
        }
        return baf;
    }

    ///////////////////////////////
    // Quests
    ///////////////////////////////

    
    public CachedQuest GetQuestByIndex(int index)
    {
        // Indexes active quests only and throws for an index outside the list.
        return mActiveQuests[index];
    }

    /// <summary>
    /// Matches on the quest's node name, not on its id.
    /// </summary>
    public bool IsQuestActive(string questName)
    {
        for (int i = 0; i < mActiveQuests.Count; ++i)
        {
            if (mActiveQuests[i].Quest.NodeName == questName)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsBountyActive(string questName)
    {
        for (int i = 0; i < mActiveBounties.Count; ++i)
        {
            if (mActiveBounties[i].Bounty.NodeName == questName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Remove an item from the global guild inventory, note this is only to remove the item ONCE,
    /// if an item has an ItemCount > 1 it will not be removed from the inventory
    /// </summary>
    /// <param name="item"></param>
    public void RemoveItemFromGuildInventory(Item item)
    {
        // While in a dungeon or in combat view, the item is taken from the party inventory and the
        // guild stack is left unchanged.
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON || GameSceneManager.Instance.CurrentWorldState == WorldState.COMBAT_VIEW)
        {
            Debug.Log("-Removing " + item.DisplayName + " from PARTY inventory");
            PartyManager.Instance.RemoveItemFromInventory(item);
        }
        else
        {
            Debug.Log("-Removing " + item.DisplayName + " from GUILD inventory");
            // A copy from the item database (Yarn RemoveItem, a quest's item) takes from the
            // guild's own stack of it.
            item = mGuildInventoryItems.Contains(item) ? item : GetItemFromGuildInventory(item.uniqueID);
            // The count is decremented before the comparison, so a count of 1 drops to 0 and the
            // entry is removed. A failed lookup leaves the inventory unchanged.
            if (item != null && --item.itenCount <= 0)
            {
                mGuildInventoryItems.Remove(item);
            }
        }
    }

    /// <summary>
    /// Linear search that returns the first entry with this uniqueID, which may be only one of
    /// several stacks of that item.
    /// </summary>
    public Item GetItemFromGuildInventory(string itemId)
    {
        for (int i = 0; i < mGuildInventoryItems.Count; ++i)
        {
            if (mGuildInventoryItems[i].uniqueID == itemId)
            {
                return mGuildInventoryItems[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Expenses arrive as negative numGold and are booked as positive costs through -numGold, while
    /// income and loot keep their sign. For example, ModifyGold(-200, TravelCosts) adds 200 to
    /// TravelCosts and lowers the balance by 200. The balance changes by numGold whatever the
    /// origin.
    /// </summary>
    public void ModifyGold(int numGold, GoldOriginType origin)
    {
        switch (origin)
        {
            case GoldOriginType.GuildCouncil:
                Instance.CurrentMonthlyData.CouncilCosts += -numGold;
                break;
            case GoldOriginType.MissionReward:
                Instance.CurrentMonthlyData.MissionIncome += numGold;
                break;
            case GoldOriginType.Looted:
                // Looted gold is also credited to the quest in progress, if there is one, for that
                // quest's own tally.
                if (QuestEngine.Instance.CurrentlyActiveQuest != null)
                {
                    QuestEngine.Instance.CurrentlyActiveQuest.GoldReceivedOnQuest += numGold;
                }
                Instance.CurrentMonthlyData.GoldLooted += numGold;
                break;
            case GoldOriginType.Stolen:
                Instance.CurrentMonthlyData.GoldStolen += numGold;
                break;
            case GoldOriginType.SoldItems:
                Instance.CurrentMonthlyData.SoldItemsGold += numGold;
                break;
            case GoldOriginType.ItemsPurchased:
                Instance.CurrentMonthlyData.GoldSpentOnItems += -numGold;
                break;
            case GoldOriginType.InfirmaryCosts:
                Instance.CurrentMonthlyData.InfirmaryCosts += -numGold;
                break;
            case GoldOriginType.TravelCosts:
                Instance.CurrentMonthlyData.TravelCosts += -numGold;
                break;
            case GoldOriginType.MiscIncome:
                Instance.CurrentMonthlyData.MiscIncome += numGold;
                break;
            case GoldOriginType.MiscExpenses:
            case GoldOriginType.PayBountyBribe:
                Instance.CurrentMonthlyData.MiscExpenses += -numGold;
                break;
            case GoldOriginType.SalaryBonusCosts:
                Instance.CurrentMonthlyData.SalaryBonusCosts += -numGold;
                break;
            case GoldOriginType.SalaryCosts:
                Instance.CurrentMonthlyData.SalaryCosts += -numGold;
                break;
        }

        mGold += numGold;
        WorldInfo.Instance.RefreshUiInfo();
    }

    public void AddItemToGuildInventory(Item item)
    {
        AddItemToGuildInventory(item, false);
    }

    /// <summary>
    /// The item goes to the party inventory during a dungeon, combat view or the gear selection
    /// screen, unless forceToGuildInv is set.
    /// </summary>
    public void AddItemToGuildInventory(Item item, bool forceToGuildInv)
    {
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON || GameSceneManager.Instance.CurrentWorldState == WorldState.COMBAT_VIEW || MissionGearSelectScreen.IsUp)
        {
            if (!forceToGuildInv)
            {
                Debug.Log("+Adding " + item.DisplayName + " to PARTY inventory");
                PartyManager.Instance.AddItemToInventory(item);
                return;
            }
        }
        Debug.Log("+Adding " + item.DisplayName + " to GUILD inventory");

        // The first entry with the same id that is below maxStack gains one count; otherwise the
        // passed object itself becomes a new entry. Example: with maxStack 5 and stacks at 5 and
        // 3, the second stack rises to 4, and if both were at 5 a new entry is appended. A merge
        // adds exactly one, whatever the passed item's own itenCount is.
        if (item.maxStack > 1)
        {
            List<Item> stackableItems = mGuildInventoryItems.FindAll(delegate (Item i)
            {
                return i.uniqueID == item.uniqueID;
            });

            bool foundSpot = false;
            for (int i = 0; i < stackableItems.Count; ++i)
            {
                if (stackableItems[i].itenCount < item.maxStack)
                {
                    foundSpot = true;
                    stackableItems[i].itenCount++;
                    break;
                }
            }

            if (!foundSpot)
            {
                mGuildInventoryItems.Add(item);
            }
        }
        else
        {
            mGuildInventoryItems.Add(item);
        }
    }

    /// <summary>
    /// Returns null until the first month has been archived.
    /// </summary>
    public GuildMonthlyReportData GetLatestMonthlyReport()
    {
        if (MonthlyReports.Count == 0)
        {
            return null;
        }

        return MonthlyReports[MonthlyReports.Count - 1];
    }

    /// <summary>
    /// Salaries are charged before the report is generated, so they belong to the month that is
    /// ending. The council update follows, and then CurrentMonthlyData is replaced so that later
    /// gold changes go to the new month. Every roster entry is charged, retired members included.
    /// </summary>
    public void AdvanceMonth()
    {
        foreach (BaseClass initiate in mRoster)
        {
            ModifyGold(-initiate.CurrentSalary, GoldOriginType.SalaryCosts);
        }

        MonthlyReports.Add(GuildMonthlyReport.GenerateMonthlyReport());
        GuildCouncil.OnMonthlyUpdate();
        CurrentMonthlyData = new GuildMonthlyReportData();
    }

    public float GetAverageProfits()
    {
        return GetAverageProfits(MonthlyReports.Count);
    }

    /// <summary>
    /// Walks backward from the newest report, adding profits until numMonths reports have been
    /// counted. Example: with 5 reports and numMonths 3, it averages the reports at indices 4, 3
    /// and 2. The break is checked after adding, so a numMonths of 0 or less still averages the
    /// newest month, and with no reports the result is 0.
    /// </summary>
    public float GetAverageProfits(int numMonths)
    {
        float amt = 0.0f;
        int counted = 0;
        for (int i = MonthlyReports.Count - 1; i >= 0; --i)
        {
            GuildMonthlyReportData grd = MonthlyReports[i];
            amt += grd.Profit;
            ++counted;
            if (MonthlyReports.Count - i >= numMonths)
            {
                break;
            }
        }

        if (MonthlyReports.Count > 0)
        {
            amt /= counted;
        }

        return amt;
    }

    /// <summary>
    /// Returns null when no quest is active; otherwise the quest with the highest chosen reward
    /// wins. Because the comparison is strict, the earliest of several tied quests is kept.
    /// </summary>
    public CachedQuest GetSuggestedQuest(QuestSuggestionCriteria criteria)
    {
        if (mActiveQuests.Count == 0)
        {
            return null;
        }

        int index = 0;

        for (int i = 1; i < mActiveQuests.Count; ++i)
        {
            switch (criteria)
            {
                case QuestSuggestionCriteria.GOLD:
                    if (mActiveQuests[i].Rewards.goldReward > mActiveQuests[index].Rewards.goldReward)
                    {
                        index = i;
                    }
                    break;
                case QuestSuggestionCriteria.XP:
                    if (mActiveQuests[i].Rewards.xpReward > mActiveQuests[index].Rewards.xpReward)
                    {
                        index = i;
                    }
                    break;
            }
        }

        return mActiveQuests[index];
    }

    /// <summary>
    /// Uses a strictly-below-15 test and scans the whole roster, so retired members are included.
    /// </summary>
    public List<BaseClass> GetUnitsLowOnLoyalty()
    {
        List<BaseClass> units = new List<BaseClass>();
        foreach (var baf in mRoster)
        {
            if(baf.Loyalty < 15)
            {
                units.Add(baf);
            }
        }
        return units;
    }

    /// <summary>
    /// Advances the characters first, then quests, then bounties, then the council.
    /// </summary>
    public void AdvanceDay()
    {
        for (int i = 0; i < mRoster.Count; ++i)
        {
            BaseClass bc = mRoster[i];
            // A true result is taken to mean the character left mRoster during its own update. The
            // index steps back so the loop visits the element that shifted into this slot.
            if (bc.AdvanceDay())
            {
                --i;
            }
        }

        for (int i = 0; i < mActiveQuests.Count; ++i)
        {
            // An expired quest is announced, moved to finished, has its dungeon deactivated on the
            // world map and shows a popup before it is removed. RemoveAt(i--) keeps the loop from
            // skipping the next quest.
            if (mActiveQuests[i].AdvanceDay())
            {
                EventManager.Instance.TriggerRemoveQuest(mActiveQuests[i]);
                mFinishedQuests.Add(mActiveQuests[i]);

                GameObject.FindGameObjectWithTag("WorldMap").GetComponent<WorldMap>().SetDungeonInactive(mActiveQuests[i].Quest.NodeName);
                GenPop pop = PopupManager.Instance.SpawnGenPop("Expired Quest", "\"" + mActiveQuests[i].Name + "\" expired.");
                pop.AddButton("Confirm", PopupManager.Instance.ShutdownCurrentPop);
                pop.Show();

                mActiveQuests.RemoveAt(i--);
            }
        }

        for (int i = 0; i < mActiveBounties.Count; ++i)
        {
            if (mActiveBounties[i].AdvanceDay())
            {
                mFinishedBounties.Add(mActiveBounties[i]);
                mActiveBounties.RemoveAt(i--);
            }
        }

        GuildCouncil.AdvanceDay();
    }

    /// <summary>
    /// Returns pending quests first, then active ones, both filtered by the quest giver's location.
    /// </summary>
    public List<CachedQuest> GetQuestsByLoc(QuestGiverLoc loc)
    {
        List<CachedQuest> quests = new List<CachedQuest>();
        foreach (CachedQuest quest in mPendingQuests)
        {
            if (quest.Quest.QuestGiverLocation == loc)
            {
                quests.Add(quest);
            }
        }
        foreach (CachedQuest quest in mActiveQuests)
        {
            if (quest.Quest.QuestGiverLocation == loc)
            {
                quests.Add(quest);
            }
        }
        return quests;
    }

    /// <summary>
    /// Extra recruits come only from the battlemaster, and the value is 0 when that seat is empty.
    /// </summary>
    public int ExtraPossibleRecruits
    {
        get
        {
            return GuildCouncil.Battlemaster != null ? GuildCouncil.Battlemaster.ExtraRecruitsInCities : 0;
        }
    }

    /// <summary>
    /// Only active quests can be turned in. The quest item is removed, the state is closed, city
    /// and house reputation are set, monthly counters rise and the quest moves to finished, all
    /// before any screen appears. The end screen then shows at once, or after the turn-in scripted
    /// scene closes.
    /// </summary>
    public void TurnInQuest(CachedQuest quest, FunctionDelegate func)
    {
        if (mActiveQuests.Contains(quest))
        {
            //Remove the custom reward item if there was one
            if (quest.Quest.QuestItem != ShortGuid.Empty)
            {
                RemoveItemFromGuildInventory(ItemDataBase.getItemByGUID(quest.Quest.QuestItem));
            }

            QuestEngine.Instance.UpdateQuestState(quest, QuestState.CLOSED);

            if (quest.CityAssociatedWithQuest != null)
            {
                // The base gain of 1 is scaled by the emissary's bonus. Example: a bonus of 0.25
                // gives 1.25 reputation; with no emissary the bonus is 0.
                quest.CityAssociatedWithQuest.CitizenReputationOfGuild.Reputation = 1f * (1.0f + (GuildCouncil.Emissary != null ? GuildCouncil.Emissary.FactionRepGainBonus : 0f));
            }

            if (quest.HouseAssociatedWithQuest != null)
            {
                // Uses the same emissary scaling as the city reputation above.
                quest.HouseAssociatedWithQuest.GuildReputation.Reputation = 1f * (1.0f + (GuildCouncil.Emissary != null ? GuildCouncil.Emissary.FactionRepGainBonus : 0f));
            }

            // A turn-in counts as both an attempt and a completion.
            CurrentMonthlyData.TotalAttemptedQuests++;
            CurrentMonthlyData.QuestsCompleted++;
            mFinishedQuests.Add(quest);
            mActiveQuests.Remove(quest);

            if(quest.Quest.TurnInEventNode == string.Empty)
            {
                ShowEndOfQuestScreen(quest, func);
            }
            else
            {
                ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(quest.Quest.TurnInEventNode);
                // Any handler left over from an earlier turn-in is unsubscribed first, so only
                // this quest's end screen is pending. ShowEndOfQuestScreen unsubscribes the
                // handler once it fires.
                if(ScriptedSceneUiClose != null)
                {
                    EventManager.Instance.OnScriptedSceneUiPanelClose -= ScriptedSceneUiClose;
                }

                ScriptedSceneUiClose = () => {                    
                    ShowEndOfQuestScreen(quest, func);
                };

                EventManager.Instance.OnScriptedSceneUiPanelClose += ScriptedSceneUiClose;
            }

            // Raised after the quest has left mActiveQuests, so listeners see the updated lists.
            EventManager.Instance.TriggerRemoveQuest(quest);            
        }
        else
        {
            Debug.LogWarning("Tried to remove quest but it isn't an active quest at the moment");
        }
    }

    /// <summary>
    /// Holds the single pending scene-close handler so that it can be detached later.
    /// </summary>
    private EventManager.ScriptedSceneUiPanelClose ScriptedSceneUiClose;
    public void ShowEndOfQuestScreen(CachedQuest quest, FunctionDelegate func)
    {
        if (ScriptedSceneUiClose != null)
        {
            EventManager.Instance.OnScriptedSceneUiPanelClose -= ScriptedSceneUiClose;
        }
        // Loads the prefab from its bundle on each call and parents the screen to the object named
        // Canvas. func runs right after the screen is created, not when the screen is closed.
        ContractCompletedUI com = ((GameObject)Instantiate(Loader.Instance.LoadObjectAsset("Prefabs/UI/Dungeon/MissionComplete/MissionCompleteScreen.prefab", BundleEnum.Prefabs),GameObject.Find("Canvas").transform)).GetComponent<ContractCompletedUI>();
        com.SetQuest(quest);
        if (func != null)
        {
            func();
        }
    }

    /// <summary>
    /// Read-only views over the live lists.
    /// </summary>
    public IList<CachedQuest> GetAllActiveQuests()
    {
        return mActiveQuests.AsReadOnly();
    }

    public IList<CachedQuest> GetAllPendingQuests()
    {
        return mPendingQuests.AsReadOnly();
    }

    public IList<CachedQuest> GetAllFinishedQuests()
    {
        return mFinishedQuests.AsReadOnly();
    }

	public CachedQuest GetActiveQuestByNodeName(string node)
	{
		// Returns the first active quest with this node name, or null.
		return mActiveQuests.Where(q => q.Quest.NodeName == node).FirstOrDefault();
	}

    /// <summary>
    /// Derived from the city nearest to GuildWorldMapLocation.
    /// </summary>
    public Kingdom GetCurrentKingdom()
    {
        return RealmSimManager.Instance.GetClosestCity(GuildWorldMapLocation).kingdom;
    }

    public CityDetails GetCurrentCity()
    {
        return RealmSimManager.Instance.GetClosestCity(GuildWorldMapLocation);
    }

    /// <summary>
    /// Active quests are searched before finished ones, so a quest taken again after it finished
    /// resolves to its active copy.
    /// </summary>
    public CachedQuest GetActiveOrFinishedQuestByNodeName(string node)
    {
        CachedQuest quest = mActiveQuests.Where(q => q.Quest.NodeName == node).FirstOrDefault();
        if(quest == null) quest = mFinishedQuests.Where(q => q.Quest.NodeName == node).FirstOrDefault();
        return quest;
    }

    ///////////////////////////////
    // Bounties
    ///////////////////////////////
    public bool AddActiveBounty(ShortGuid id)
    {
        // A bounty that is already active with this id is refused and false is returned. Otherwise
        // the template's use count rises and a fresh CachedBounty is added.
        if (!mActiveBounties.Exists(q => q.Bounty.ID == id))
        {
            BountyQuest bounty = QuestEngine.Instance.GetBountyById(id);
            bounty.CurrentQuestState = QuestState.ACTIVE;
            bounty.NumTimesUsed++;
            CachedBounty cachedBounty = bounty.CreateCachedBounty();
            mActiveBounties.Add(cachedBounty);

            return true;
        }
        return false;
    }

    ///////////////////////////////
    // Quests
    ///////////////////////////////



    public bool HasQuest(ShortGuid id)
    {
        // Finished quests are not included in this check.
        return mActiveQuests.Exists(q => q.Quest.ID == id) || mPendingQuests.Exists(q => q.Quest.ID == id);
    }

    public bool HasActiveQuest(ShortGuid id)
    {
        return mActiveQuests.Exists(q => q.Quest.ID == id);
    }

    public bool HasPendingQuest(ShortGuid id)
    {
        return mPendingQuests.Exists(q => q.Quest.ID == id);
    }

    /// <summary>
    /// Refuses any quest that is already pending or active. The new cached quest is marked ACTIVE
    /// even while it is pending; only moving it into mActiveQuests separates the two states.
    /// </summary>
    public bool AddPendingQuest(ShortGuid id)
    {
        if (!HasQuest(id))
        {
            Quest quest = QuestEngine.Instance.GetQuestById(id);
            ++quest.NumTimesUsed;
            CachedQuest cq = quest.CreateCachedQuest();
            cq.CurrentQuestState = QuestState.ACTIVE;
            mPendingQuests.Add(cq);
            return true;
        }
        return false;
    }

    public bool AddActiveQuest(ShortGuid id)
    {
        if (!HasActiveQuest(id))
        {
            CachedQuest cq = null;
            // A pending copy is moved rather than recreated, so NumTimesUsed rises only once per
            // quest taken.
            if (HasPendingQuest(id))
            {
                cq = mPendingQuests.Find(q => q.Quest.ID == id);
                mPendingQuests.Remove(cq);
            }
            else
            {
                Quest quest = QuestEngine.Instance.GetQuestById(id);
                ++quest.NumTimesUsed;
                cq = quest.CreateCachedQuest();
                cq.CurrentQuestState = QuestState.ACTIVE;
            }

            mActiveQuests.Add(cq);

            // Quests without a tileset need no dungeon. On the world map a dungeon is assigned
            // now; elsewhere HasLocation stays false until CheckForQuestsWithoutDungeons runs.
            if (cq.Quest.Tileset == TileSetType.NONE)
            {
                cq.HasLocation = true;
            }
            else if (GameSceneManager.Instance.CurrentWorldState == WorldState.WORLD_MAP)
            {
                AssignDungeonForQuest(cq);
            }
            else
            {
                cq.HasLocation = false;
            }

            EventManager.Instance.TriggerAddQuest(cq);

            return true;
        }
        return false;
    }

    public void AssignDungeonForQuest(CachedQuest quest)
    {
        quest.HasLocation = true;

        // A quest set to start automatically begins the dungeon entry flow instead of placing a
        // dungeon on the map.
        if (quest.Quest.StartDungeonAutomatically)
        {
            SystemsManager.Instance.StartEnterDungeonScreenFlow(quest.Quest.NodeName, false);
        }
        else if (quest.Quest.Tileset != TileSetType.NONE)
        {
            GameObject.FindGameObjectWithTag("WorldMap").GetComponent<WorldMap>().AssignDungeonToQuest(quest);
        }
    }

    #region Guild Management!

    /// <summary>
    /// The item leaves the party inventory first. Each recognised attribute then applies in order,
    /// so an item that carries several effects gets all of them, and unrecognised attribute names
    /// are ignored.
    /// </summary>
    private void ConsumedItemUsed(BaseClass user, Item item)
    {
        PartyManager.Instance.RemoveItemFromInventory(item);
        for (int i = 0; i < item.itemAttributes.Count; ++i)
        {
            if (item.itemAttributes[i].attributeName == "RestoreHP")
            {
                FModSounds.Instance.PlayOneShot(FModEvents.UseHealingPotion);
                user.HealSelf(item.itemAttributes[i].attributeValue);
            }
            else if(item.itemAttributes[i].attributeName == "RestoreSpirit")
            {
                FModSounds.Instance.PlayOneShot(FModEvents.UseSpiritPotion);
                user.ModifySpirit(item.itemAttributes[i].attributeValue);
            }
            else if(item.itemAttributes[i].attributeName == "UseBandage")
            {
                FModSounds.Instance.PlayOneShot(FModEvents.UseBandage);
                user.RemoveDebuffByType(ResistType.BLEED);
                user.ApplyBandage();
                user.HealSelf(50, false);

                CombatEngineTIO.Instance.UpdatePlayerStatsUI(user);
            }
        }
    }

    /// <summary>
    /// During combat the game state switches to Combat before the item takes effect; outside combat
    /// the item simply applies.
    /// </summary>
    public void OnConsumeItem(Item item, BaseClass character)
    {
        if (!CombatEngineTIO.Instance.IsCombatActive)
        {
            //THIS IS NOT A DUNGEON TURN as we arent in a dungeon yet OR we're outside of dungeon and just healing
        }
        else
        {
            //THIS IS A DUNgEON TURN
            StateManager.Instance.ChangeGameState(GameState.Combat);
        }

        ConsumedItemUsed(character, item);
    }

    public void AddNewRecruit(BaseClass classObj, int salary)
    {
        AddNewRecruit(classObj, salary, string.Empty, string.Empty);
    }

    /// <summary>
    /// Sets the salary and runs Init before the character joins the roster and OnJoinGuild fires.
    /// Given names then overwrite the character's own, and an empty first name keeps them.
    /// Relationships are added in both directions with the roster members.
    /// </summary>
    public void AddNewRecruit(BaseClass classObj, int salary, string fName, string lName)
    {
        classObj.CurrentSalary = salary;

        classObj.Init();
        mRoster.Add(classObj);
        classObj.OnJoinGuild();

        if (fName != string.Empty)
        {
            classObj.CharacterInfo.FirstName = fName;
            classObj.CharacterInfo.LastName = lName;
        }

        if (!mAllPastAndPresentGuildMembers.Contains(classObj))
        {
            mAllPastAndPresentGuildMembers.Add(classObj);
        }

        for (int i = 0; i < mRoster.Count; ++i)
        {
            classObj.AddRelationship(mRoster[i]);
            mRoster[i].AddRelationship(classObj);
        }
    }

    /// <summary>
    /// The character stays in the all-members list, so lifetime totals keep counting them.
    /// </summary>
    public void KillCharacter(BaseClass character)
    {
        mRoster.Remove(character);
        mDeadCharacters.Add(character);
    }

    /// <summary>
    /// Returns a new list of members who are not retired, unlike the parameterless overload, which
    /// wraps the live roster.
    /// </summary>
    public IList<BaseClass> GetRoster(bool onlyActive)
    {
        var retList = mRoster.FindAll(c => !c.IsRetired);
        return retList;
    }

    public IList<BaseClass> GetRoster()
    {
        return mRoster.AsReadOnly();
    }

    public IList<BaseClass> GetDeadCharacters()
    {
        return mDeadCharacters.AsReadOnly();
    }

    /// <summary>
    /// Assigns a dungeon to each active quest that still has no location, such as one accepted away
    /// from the world map.
    /// </summary>
    public void CheckForQuestsWithoutDungeons()
    {
        for (int i = 0; i < mActiveQuests.Count; ++i)
        {
            CachedQuest quest = mActiveQuests[i];
            if (!quest.HasLocation)
            {
                AssignDungeonForQuest(quest);
            }
        }
    }


    //For saving and loading, just save out all the data some people think is cool
    public void SaveData(ES2Writer writer)
    {
        // The field order here must mirror LoadData exactly, because the reader has no field names
        // to go by.
        writer.Write(GuildWorldMapLocation);
        writer.Write(DistanceTraveled);

        //Save out roster member info
        writer.Write(mRoster.Count);

        // All type names are written before any character data, so LoadData can create each
        // instance of the right type before reading its fields.
        for (int i = 0; i < mRoster.Count; ++i)
        {
            writer.Write(mRoster[i].GetType().Name);
        }

        for (int i = 0; i < mRoster.Count; ++i)
        {
            mRoster[i].SaveData(writer);
        }

        writer.Write(mDeadCharacters.Count);

        for (int i = 0; i < mDeadCharacters.Count; ++i)
        {
            writer.Write(mDeadCharacters[i].GetType().Name);
        }

        for (int i = 0; i < mDeadCharacters.Count; ++i)
        {
            mDeadCharacters[i].SaveData(writer);
        }

        // Each list is written on its own, so a character in both the roster and this list is
        // stored twice and comes back as two separate objects.
        writer.Write(mAllPastAndPresentGuildMembers.Count);

        for (int i = 0; i < mAllPastAndPresentGuildMembers.Count; ++i)
        {
            writer.Write(mAllPastAndPresentGuildMembers[i].GetType().Name);
        }

        for (int i = 0; i < mAllPastAndPresentGuildMembers.Count; ++i)
        {
            mAllPastAndPresentGuildMembers[i].SaveData(writer);
        }

        ItemDataBase.SaveData(writer);

        GuildCouncil.SaveData(writer);

        GuildSkills.SaveData(writer);

        writer.Write(MonthlyReports.Count);

        for (int i = 0; i < MonthlyReports.Count; ++i)
        {
            MonthlyReports[i].SaveData(writer);
        }

        writer.Write(Mentorships.Count);

        for (int i = 0; i < Mentorships.Count; ++i)
        {
            Mentorships[i].SaveData(writer);
        }

        // Saves the raw renown field, matching LoadData's direct write to that field.
        writer.Write(Renown);
        writer.Write(CurrentGuildPoints);

        CurrentMonthlyData.SaveData(writer);

        // Saves the float backing value, not the rounded Gold.
        writer.Write(mGold);

        writer.Write(mActiveQuests.Count);

        for (int i = 0; i < mActiveQuests.Count; ++i)
        {
            mActiveQuests[i].SaveData(writer);
        }

        writer.Write(mFinishedQuests.Count);

        for (int i = 0; i < mFinishedQuests.Count; ++i)
        {
            mFinishedQuests[i].SaveData(writer);
        }

        writer.Write(mPendingQuests.Count);

        for (int i = 0; i < mPendingQuests.Count; ++i)
        {
            mPendingQuests[i].SaveData(writer);
        }

        writer.Write(mActiveBounties.Count);

        for (int i = 0; i < mActiveBounties.Count; ++i)
        {
            mActiveBounties[i].SaveData(writer);
        }

        writer.Write(mFinishedBounties.Count);

        for (int i = 0; i < mFinishedBounties.Count; ++i)
        {
            mFinishedBounties[i].SaveData(writer);
        }

        writer.Write(History.Count);
        for (int          i = 0; i < History.Count; ++i)
        {
            History[i].SaveData(writer);
        }
        writer.Write(TotalBattles);
        writer.Write(MaxRosterSize);
    }

    /// <summary>
    /// Reads in the same order as SaveData and replaces each collection with a new one instead of
    /// merging.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        GuildWorldMapLocation = reader.Read<Vector3>();
        DistanceTraveled = reader.Read<float>(); 
        // Moves the player icon to the saved position if the icon exists.
        GameObject go = GameObject.FindGameObjectWithTag("PlayerMapIcon");
        if (go != null)
        {
            go.transform.position = GuildWorldMapLocation;
        }

        List<string> types = new List<string>();

        int count = reader.Read<int>();
        for (int i = 0; i < count; ++i)
        {
            types.Add(reader.Read<string>());
        }

        List<BaseClass> list = new List<BaseClass>();

        for (int i = 0; i < types.Count; ++i)
        {
            string typeStr = types[i];
            // Type.GetType must resolve the saved type name. Renaming or moving a BaseClass
            // subclass makes this lookup return null and stops the load.
            BaseClass baf = Activator.CreateInstance(Type.GetType(typeStr)) as BaseClass;
            // Init runs before LoadData, so saved values overwrite whatever Init set.
            baf.Init();
            baf.LoadData(reader);
            list.Add(baf);
        }

        mRoster = list;
        types = new List<string>();

        count = reader.Read<int>();
        for (int i = 0; i < count; ++i)
        {
            types.Add(reader.Read<string>());
        }

        list = new List<BaseClass>();

        for (int i = 0; i < types.Count; ++i)
        {
            string typeStr = types[i];
            BaseClass baf = Activator.CreateInstance(Type.GetType(typeStr)) as BaseClass;
            baf.Init();
            baf.LoadData(reader);
            list.Add(baf);
        }

        mDeadCharacters = list;

        types = new List<string>();

        count = reader.Read<int>();
        for (int i = 0; i < count; ++i)
        {
            types.Add(reader.Read<string>());
        }

        list = new List<BaseClass>();

        for (int i = 0; i < types.Count; ++i)
        {
            string typeStr = types[i];
            BaseClass baf = Activator.CreateInstance(Type.GetType(typeStr)) as BaseClass;
            baf.Init();
            baf.LoadData(reader);
            list.Add(baf);
        }

        mAllPastAndPresentGuildMembers = list;

        ItemDataBase.LoadData(reader);

        GuildCouncil.LoadData(reader);

        GuildSkills.LoadData(reader);

        int numMonthlyReports = reader.Read<int>();
        MonthlyReports = new List<GuildMonthlyReportData>();
        for (int i = 0; i < numMonthlyReports; ++i)
        {
            GuildMonthlyReportData report = new GuildMonthlyReportData();
            report.LoadData(reader);
            MonthlyReports.Add(report);
        }

        int numMentorships = reader.Read<int>();
        Mentorships = new List<GuildMentorObject>();
        ActiveMentorshipsTeacher = new Dictionary<ShortGuid, GuildMentorObject>();
        ActiveMentorshipsStudent = new Dictionary<ShortGuid, GuildMentorObject>();
        for (int i = 0; i < numMentorships; ++i)
        {
            GuildMentorObject gmo = new GuildMentorObject();
            gmo.LoadData(reader);
            Mentorships.Add(gmo);
            // An end day of -1 marks a mentorship that is still running, and only those go back
            // into the active dictionaries.
            if (gmo.EndDayOfMentorship == -1)
            {
                ActiveMentorshipsTeacher[gmo.Mentor.UNIQUE_ID] = gmo;
                ActiveMentorshipsStudent[gmo.Student.UNIQUE_ID] = gmo;
            }
        }

        // Writes the field directly, bypassing the CurrentRenown setter.
        Renown = reader.Read<int>();
        CurrentGuildPoints = reader.Read<int>();

        // Loads into the existing CurrentMonthlyData object rather than into a new one.
        CurrentMonthlyData.LoadData(reader);

        mGold = reader.Read<float>();

        int numQuests = reader.Read<int>();

        mActiveQuests = new List<CachedQuest>();

        for (int i = 0; i < numQuests; ++i)
        {
            CachedQuest cq = new CachedQuest();
            cq.LoadData(reader);
            mActiveQuests.Add(cq);
        }

        numQuests = reader.Read<int>();
        mFinishedQuests = new List<CachedQuest>();
        for (int i = 0; i < numQuests; ++i)
        {
            CachedQuest cq = new CachedQuest();
            cq.LoadData(reader);
            mFinishedQuests.Add(cq);
        }

        numQuests = reader.Read<int>();
        mPendingQuests = new List<CachedQuest>();
        for (int i = 0; i < numQuests; ++i)
        {
            CachedQuest cq = new CachedQuest();
            cq.LoadData(reader);
            mPendingQuests.Add(cq);
        }

        numQuests = reader.Read<int>();

        mActiveBounties = new List<CachedBounty>();

        for (int i = 0; i < numQuests; ++i)
        {
            CachedBounty bounty = new CachedBounty();
            bounty.LoadData(reader);
            mActiveBounties.Add(bounty);
        }

        numQuests = reader.Read<int>();
        mFinishedBounties = new List<CachedBounty>();
        for (int i = 0; i < numQuests; ++i)
        {
            CachedBounty bounty = new CachedBounty();
            bounty.LoadData(reader);
            mFinishedBounties.Add(bounty);
        }


        numQuests = reader.Read<int>();
        History = new List<GuildHistoryNote>();
        for (int i = 0; i < numQuests; ++i)
        {
            GuildHistoryNote note = new GuildHistoryNote();
            note.LoadData(reader);
            History.Add(note);
        }

        TotalBattles = reader.Read<int>();
        MaxRosterSize = reader.Read<int>();
    }
    #endregion
}
