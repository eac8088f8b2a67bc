/*
 * Loads the game's JSON data files and PNG art at startup into dictionaries and lists that the
 * rest of the game reads through the Instance singleton. Awake does the synchronous JSON work in a
 * fixed order. It splits each data file with GetDataFromFiles, parses the pieces with
 * Newtonsoft.Json, and forwards dialogue and combat groupings to DynamicDialogueManager and
 * CombatEncounterManager. It then starts coroutines that load textures one web request at a time
 * and turn them into sprites; each of these coroutines increments LoadingCounter when it finishes,
 * and FinishedLoading reads that counter. After loading, the class also records fired story
 * triggers, steps active plots each time UpdateActivePlots is called, and hands out random council
 * scenarios and shrine copies.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;

/// <summary>
/// A MonoBehaviour so that it can run coroutines; when the scene has none, Instance gets one from
/// an instantiated Global prefab.
/// </summary>
internal class DynamicDataManager : MonoBehaviour
{
    #region Declarations
    /// <summary>
    /// Filled from recruitmentLogic.json as a single object; Awake only logs a failure, so this
    /// keeps whatever value it had if that file cannot be read or parsed.
    /// </summary>
    public RecruitmentJsonObject RecruitmentLogic;
    /// <summary>
    /// Created near the end of Awake with a plain constructor, so it is null until Awake has run.
    /// </summary>
    public StoryBuilderEngine CharacterStoryGenerator;

    /// <summary>
    /// Raised by one at the end of each loading coroutine in this class; FinishedLoading compares
    /// it.
    /// </summary>
    public int LoadingCounter;

    private List<MerchantJsonObject> _merchantData = new List<MerchantJsonObject>();
    // For External Use Only
    public IList<MerchantJsonObject> MerchantData => _merchantData;
    public Dictionary<string, CultureDetails> Cultures = new Dictionary<string, CultureDetails>();

    /// <summary>
    /// Keyed by each plot's Category, so when simPlotData.json holds two entries with the same
    /// category, the later one replaces the earlier.
    /// </summary>
    private Dictionary<SimPlotCategory, SimPlotData> _SimPlots = new Dictionary<SimPlotCategory, SimPlotData>();
    // For External Use Only
    public IDictionary<SimPlotCategory, SimPlotData> SimPlots => _SimPlots;
    /// <summary>
    /// Awake seeds empty lists for KIDNAP, MURDER, STEAL and REBELLION_TO_DEPOSE; UpdateActivePlots
    /// walks whatever category lists are present.
    /// </summary>
    public Dictionary<SimPlotCategory, List<SimPlot>> ActivePlots = new Dictionary<SimPlotCategory, List<SimPlot>>();

    /// <summary>
    /// Keyed by a type derived in Awake from each modifier's Name; a later entry that derives the
    /// same type replaces the earlier one.
    /// </summary>
    public Dictionary<OpinionModifierEnum, OpinionModifierData> OpinionModifiers = new Dictionary<OpinionModifierEnum, OpinionModifierData>();

    /// <summary>
    /// Kept in file order; GetShrineCopy searches it first by id, then by tag.
    /// </summary>
    public List<ShrineDataObject> ShrineData = new List<ShrineDataObject>();

    /// <summary>
    /// This and the next two dictionaries are keyed by council level 0 to 10, all created empty by
    /// LoadGuildData before any file is read; a scenario appears under every level it lists.
    /// </summary>
    public Dictionary<int, List<GuildCouncilBattlemasterJson>> BattlemasterData = new Dictionary<int, List<GuildCouncilBattlemasterJson>>();
    public Dictionary<int, List<GuildCouncilEmissaryJson>> EmissaryData = new Dictionary<int, List<GuildCouncilEmissaryJson>>();
    public Dictionary<int, List<GuildCouncilSpymasterJson>> SpymasterData = new Dictionary<int, List<GuildCouncilSpymasterJson>>();

    /// <summary>
    /// Holds one list for every GuildReportStatus value below TOTAL, created in Awake before
    /// LoadGuildData adds suggestions by their Type.
    /// </summary>
    public Dictionary<GuildReportStatus, List<CouncilSuggestion>> CouncilSuggestions = new Dictionary<GuildReportStatus, List<CouncilSuggestion>>();

    /// <summary>
    /// Keyed by the name of the folder that holds each character config file.
    /// </summary>
    public Dictionary<string, CharacterConfigJson> CharacterConfig = new Dictionary<string, CharacterConfigJson>();
    /// <summary>
    /// Keyed by PNG file name without extension, so when two files with the same name sit in
    /// different subfolders, the dictionary keeps only the last one loaded.
    /// </summary>
    public Dictionary<string, DynamicArt> ItemArt = new Dictionary<string, DynamicArt>();
    public Dictionary<string, DynamicArt> AbilityArt = new Dictionary<string, DynamicArt>();
    /// <summary>
    /// HouseFlag keeps one sprite per file name, while HouseFlagList keeps every flag that loaded,
    /// including ones whose name was overwritten in the dictionary.
    /// </summary>
    public Dictionary<string, DynamicArt> HouseFlag = new Dictionary<string, DynamicArt>();
    public List<DynamicArt> HouseFlagList = new List<DynamicArt>();
    /// <summary>
    /// Same pairing as HouseFlag and HouseFlagList: one sprite per name here, every loaded city
    /// sprite in the list.
    /// </summary>
    public Dictionary<string, DynamicArt> CityArt = new Dictionary<string, DynamicArt>();
    public List<DynamicArt> CityArtList = new List<DynamicArt>();

    /// <summary>
    /// Replaced with a fresh dictionary in Awake before TimeMods.json is read, and keyed by each
    /// mod's ModEnum.
    /// </summary>
    public Dictionary<TimePartyModEnum, TimePartyModifier> DungeonTimePartyMods = new Dictionary<TimePartyModEnum, TimePartyModifier>();
    /// <summary>
    /// Holds an empty list for every tier from 0 to DungeonTime.MAX_TIERS - 1; a mod is listed
    /// under every tier in its TiersAvailable.
    /// </summary>
    public Dictionary<int, List<TimePartyModEnum>> DungeonTimePartyModsByTier = new Dictionary<int, List<TimePartyModEnum>>();

    /// <summary>
    /// Keyed by location Id; LoadMissionLocationArt attaches each entry's sprite later.
    /// </summary>
    public Dictionary<string, MissionLocationArt> MissionLocationArt = new Dictionary<string, MissionLocationArt>();
    /// <summary>
    /// Maps region name to location type to the locations of that type; a location that lists
    /// several regions is added under each of them.
    /// </summary>
    public Dictionary<string, Dictionary<MissionLocationEnum, List<MissionLocationArt>>> MissionLocationArtByRegion = new Dictionary<string, Dictionary<MissionLocationEnum, List<MissionLocationArt>>>();

    /// <summary>
    /// Holds one entry per body folder under the portrait folder, each with sprite lists per layer.
    /// </summary>
    public List<PortraitDataObject> PortraitCustomizationImages = new List<PortraitDataObject>();
    /// <summary>
    /// Keyed by PNG file name without extension.
    /// </summary>
    public Dictionary<string, Sprite> NpcPortraits = new Dictionary<string, Sprite>();

    /// <summary>
    /// FireStoryTrigger puts every trigger into all three of these collections: by trigger id, in
    /// firing order, and by the world year when it fired.
    /// </summary>
    private Dictionary<StoryTriggerEnum, List<StoryTrigger>> _StoryTriggers = new Dictionary<StoryTriggerEnum, List<StoryTrigger>>();
    private List<StoryTrigger> _StoryTriggersSortedByDate = new List<StoryTrigger>();
    private Dictionary<int, List<StoryTrigger>> _StoryTriggersByYear = new Dictionary<int, List<StoryTrigger>>();
    public IDictionary<StoryTriggerEnum, List<StoryTrigger>> StoryTriggers => _StoryTriggers;
    public IList<StoryTrigger>  StoryTriggersSortedByDate => _StoryTriggersSortedByDate;
    public IDictionary<int, List<StoryTrigger>> StoryTriggersByYear => _StoryTriggersByYear;

    private static DynamicDataManager _instance;
    /// <summary>
    /// Compares for equality with 9, so it is true only while the counter holds exactly that value.
    /// </summary>
    public bool FinishedLoading
    {
        get
        {
            return this.LoadingCounter == 9;
        }
    }
    /// <summary>
    /// On first use, finds an existing DynamicDataManager in the scene; if there is none, it
    /// instantiates the Global prefab and takes its component. The result is cached in _instance,
    /// so later calls skip the search.
    /// </summary>
    public static DynamicDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(DynamicDataManager)) as DynamicDataManager;

                if (_instance == null)
                {
                    // During shutdown nothing is created and Instance returns null, so callers
                    // reached in that state must handle a null.
                    if (StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                    {
                        GameObject globals = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);

                        _instance = globals.GetComponent<DynamicDataManager>();
                    }
                }
            }
            return _instance;
        }
    }

    #endregion

    #region Constructor / Awake
    /// <summary>
    /// Runs when the component is created and does all JSON loading before it starts the texture
    /// coroutines. Order matters: the CouncilSuggestions lists must exist before LoadGuildData
    /// fills them, and DungeonTimePartyModsByTier must hold empty lists before TimeMods.json adds
    /// to it.
    /// </summary>
    public void Awake()
    {
        //Options
        var data = GetDataFromFiles(SystemsManager.Instance.DATA_FOLDER + "Misc/Options.json");
        // Each JSON object in Options.json is read in turn; when several are present, the last one
        // that parses sets the platform.
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                var gameOption = JsonConvert.DeserializeObject<GameOptionsJsonObject>(data[i]);

                if (gameOption != null)
                {
                    // Any System value other than SWITCH, PS4 or PC, including null, goes to the
                    // default and selects XBOX.
                    switch (gameOption.System)
                    {
                        case "SWITCH": SystemsManager.Platform = PlatformEnum.SWITCH; break;
                        case "PS4": SystemsManager.Platform = PlatformEnum.PS4; break;
                        case "PC": SystemsManager.Platform = PlatformEnum.PC; break;
                        case "XBOX":
                        default: SystemsManager.Platform = PlatformEnum.XBOX; break;
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the Options.json file");
            }
        }

        // Character Configs
        string[] files = Directory.GetFiles(SystemsManager.Instance.BASE_FOLDER, "*TIOcharacterConfig.json", SearchOption.AllDirectories);
        // Searches the whole base folder tree for files whose names end in
        // TIOcharacterConfig.json. Each file is read whole rather than split with
        // GetDataFromFiles, so it must hold a single JSON object.
        foreach (string configFile in files)
        {
            try
            {
                CharacterConfigJson config = JsonConvert.DeserializeObject<CharacterConfigJson>(new StreamReader(configFile).ReadToEnd());

                if (config != null)
                {
                    // The key is the name of the folder that holds the config file. For example
                    // ".../Goblin/Goblin_TIOcharacterConfig.json" is stored under "Goblin". A later
                    // file in a folder with the same name overwrites the earlier one.
                    int endIndex = configFile.LastIndexOf(Path.DirectorySeparatorChar);
                    string directory = configFile.Substring(0, endIndex);

                    endIndex = directory.LastIndexOf(Path.DirectorySeparatorChar);
                    CharacterConfig[directory.Substring(endIndex + 1)] = config;

                    // The string arrays of resistances, immunities and vulnerabilities become
                    // ResistType values appended to the matching enum lists. If a conversion
                    // throws, the rest of that config's conversion stops, but the config is
                    // already stored under its folder name.
                    if (config.Resists != null)
                    {
                        for (int i = 0; i < config.Resists.Length; i++)
                        {
                            config.ResistEnums.Add(Utility.GetEnumFromString<ResistType>(config.Resists[i]));
                        }
                    }

                    if (config.Immunities != null)
                    {
                        for (int i = 0; i < config.Immunities.Length; i++)
                        {
                            config.ImmunitieEnums.Add(Utility.GetEnumFromString<ResistType>(config.Immunities[i]));
                        }
                    }

                    if (config.Vulnerabilities != null)
                    {
                        for (int i = 0; i < config.Vulnerabilities.Length; i++)
                        {
                            config.VulnerabilitiesEnums.Add(Utility.GetEnumFromString<ResistType>(config.Vulnerabilities[i]));
                        }
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the TIOcharacterConfig.json file for " + configFile);
            }
        }

        // Story Triggers
        for (int i = 0; i < 17; i++)
        {
            // Creates an empty list for StoryTriggerEnum values 0 through 16; FireStoryTrigger
            // indexes this dictionary directly, so an id outside that range has no list.
            _StoryTriggers[(StoryTriggerEnum)i] = new List<StoryTrigger>();
        }

        // Guild Council Suggestions
        for (int i = 0; i < (int)GuildReportStatus.TOTAL; i++)
        {
            CouncilSuggestions[(GuildReportStatus)i] = new List<CouncilSuggestion>();
        }

        //Merchants
        data = GetDataFromFiles(SystemsManager.Instance.DATA_FOLDER + "WorldSim/storeLoadouts.json");
        // storeLoadouts.json entries are appended in file order, and nothing checks for
        // duplicates.
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                var merchant = JsonConvert.DeserializeObject<MerchantJsonObject>(data[i]);

                if (merchant != null)
                {
                    _merchantData.Add(merchant);
                }
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the storeLoadouts.json file");
            }
        }

        //Dungeon Shrines
        data = GetDataFromFiles(SystemsManager.Instance.DATA_FOLDER + "Dungeons/Shrines/shrines.json");
        // Each shrine entry is wrapped in a ShrineDataObject and appended in file order.
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                var shrine = JsonConvert.DeserializeObject<ShrineDataJson>(data[i]);

                if (shrine != null)
                {
                    ShrineData.Add(new ShrineDataObject(shrine));
                }
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the shrines.json file");
            }
        }

        //Guild Council
        LoadGuildData();

        //Opinion Modifiers
        data = GetDataFromFiles(SystemsManager.Instance.DATA_FOLDER + "WorldSim/opinionModifiers.json");
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                var opinion = JsonConvert.DeserializeObject<OpinionModifierData>(data[i]);

                if (opinion != null)
                {
                    // The enum name is built by removing whitespace, colons and parentheses from
                    // Name, so a name such as "Gift (Small)" is looked up as "GiftSmall".
                    opinion.Type = Utility.GetEnumFromString<OpinionModifierEnum>(Regex.Replace(opinion.Name,@"\s+|:|\(|\)",string.Empty));

                    // Each TraitsToAdjust string has the form trait:value, so "Name:-3" gives the
                    // trait parsed from Name and the value -3. An entry without a colon or with a
                    // non-integer value throws, and the whole modifier is skipped, because it is
                    // only stored after this loop.
                    foreach (string s in opinion.TraitsToAdjust)
                    {
                        string[] splitString = s.Split(':');
                        TraitMod trait = new TraitMod();
                        trait.Trait = Utility.GetEnumFromString<RulerTraitsEnum>(splitString[0]);
                        trait.Value = int.Parse(splitString[1]);
                        opinion.TraitMods.Add(trait);
                    }

                    OpinionModifiers[opinion.Type] = opinion;
                }
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the opinionModifiers.json file");
            }
        }

        //SimPlots
        try
        {
            // Read whole with File.ReadAllText rather than split, so the file must be one JSON
            // object; on failure only the exception message is logged.
            RecruitmentLogic = JsonConvert.DeserializeObject<RecruitmentJsonObject>(File.ReadAllText(SystemsManager.Instance.DATA_FOLDER + "WorldSim/recruitmentLogic.json"));
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }

        // For plots that hijack another plot
        data = GetDataFromFiles(SystemsManager.Instance.DATA_FOLDER + "WorldSim/simPlotData.json");

        // Only these four categories start with an active-plot list.
        ActivePlots[SimPlotCategory.KIDNAP] = new List<SimPlot>();
        ActivePlots[SimPlotCategory.MURDER] = new List<SimPlot>();
        ActivePlots[SimPlotCategory.STEAL] = new List<SimPlot>();
        ActivePlots[SimPlotCategory.REBELLION_TO_DEPOSE] = new List<SimPlot>();

        // Any other plots can be added
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                SimPlotDataJsonObject simPlot = JsonConvert.DeserializeObject<SimPlotDataJsonObject>(data[i]);

                if (simPlot != null)
                {
                    SimPlotData plotObj = new SimPlotData(simPlot);
                    _SimPlots[plotObj.Category] = plotObj;
                }
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the simPlotData.json file");
            }
        }

        //Dynamic Dialogue
        files = Directory.GetFiles(SystemsManager.Instance.DATA_FOLDER + "Dialogue/DynamicDialogue/", "*.json", SearchOption.AllDirectories);
        // Every .json file under Dialogue/DynamicDialogue, at any depth, may hold several dialogue
        // objects; each one is built into a catalyst dialogue and registered with
        // DynamicDialogueManager.
        for (int i = 0; i < files.Length; i++)
        {
            data = this.GetDataFromFiles(files[i]);
            for (int j = 0; j < data.Count; j++)
            {
                try
                {
                    var obj = JsonConvert.DeserializeObject<DynamicDialogueJsonObject>(data[j]);
                    if (obj != null)
                    {
                        PartyMakeupEnum partyMakeup = Utility.GetEnumFromString<PartyMakeupEnum>(obj.PartyMakeupReq);
                        DialogueTriggerEnum catalystTrigger = Utility.GetEnumFromString<DialogueTriggerEnum>(obj.Catalyst);
                        // When Trigger is null or empty, the firing trigger is left as
                        // DialogueTriggerEnum.COUNT.
                        DialogueTriggerEnum firingTrigger = DialogueTriggerEnum.COUNT;
                        if (obj.Trigger != null && obj.Trigger != string.Empty)
                        {
                            firingTrigger = Utility.GetEnumFromString<DialogueTriggerEnum>(obj.Trigger);
                        }
                        // The speaker count becomes 2 as soon as any text line contains "1:",
                        // otherwise it stays 1; a line such as "1:Hi" anywhere in the text gives
                        // 2.
                        int speakers = 1;
                        foreach (string str in obj.Text)
                        {
                            if (str.Contains("1:"))
                            {
                                speakers = 2;
                                break;
                            }
                        }
                        // Both character tag lists start empty. ClassReq is copied into a new
                        // list, which throws if the entry has no ClassReq array, and that sends
                        // the entry to the catch.
                        var dialogue = new DynamicDialogueObjectCatalyst(
                            obj.Text                    // Text
                            , obj.DaysUntilExpiration   // DaysUntilExpiration
                            , obj.DayDelayForTrigger    // DayDelayForTrigger
                            , firingTrigger             // DialogueTriggerEnum
                            , catalystTrigger           // DialogueTriggerCatalystEnum
                            , obj.Priority              // DialoguePriorityEnum
                            , obj.ClearQueueOnFinish    // ClearQueue
                            , obj.QuestName             // QuestName
                            , obj.FireImmediately       // FireImmediately
                            , obj.DaysUntilRepeat       // DaysUntilRepeat
                            , new List<string>(obj.ClassReq) //ClassReq
                            , obj.CurrentGuildMembersOnly // recruitedGuildMembersOnly
                            , obj.MetaData              // MetaData
                            , new List<RandomDialogueRequirementTags>() // CharTagReq
                            , new List<RandomDialogueRequirementTags>() // CharTagExclusion
                            , partyMakeup               // PartyMakeupReq
                            , speakers                  // SpeakerCount
                            , obj.AutoAdvanceTime       // Auto Advance Time
                            , obj.ToolTip
                            );
                        dialogue.UniqueName = obj.UniqueName;

                        DynamicDialogueManager.Instance.AddDynamicDialogue(dialogue);
                    }
                }
                catch (Exception)
                {
                    // The logged message includes the raw JSON text of the entry rather than the
                    // file path.
                    Debug.LogError("Couldn't parse the " + data[j] + " file");
                }
            }
        }

        //Time PartyMods
        for (int i = 0; i < DungeonTime.MAX_TIERS; i++)
        {
            DungeonTimePartyModsByTier[i] = new List<TimePartyModEnum>();
        }

        data = GetDataFromFiles(SystemsManager.Instance.DATA_FOLDER + "Dungeons/TileConfigs/TimeMods.json");
        DungeonTimePartyMods = new Dictionary<TimePartyModEnum, TimePartyModifier>();
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                var mod = JsonConvert.DeserializeObject<TimePartyModifier>(data[i]);

                if (mod != null)
                {
                    mod.ModEnum = Utility.GetEnumFromString<TimePartyModEnum>(mod.Mod);
                    DungeonTimePartyMods[mod.ModEnum] = mod;

                    // A tier outside 0 to MAX_TIERS - 1 throws after the mod is already in
                    // DungeonTimePartyMods, so the mod stays registered but is absent from the
                    // remaining tiers in its list.
                    foreach (int tier in mod.TiersAvailable)
                    {
                        DungeonTimePartyModsByTier[tier].Add(mod.ModEnum);
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the TimeMods.json file");
            }
        }

        //Initialize the Story Builder 
        CharacterStoryGenerator = new StoryBuilderEngine();

        // Both run synchronously, but LoadMissionLocationData starts its own art coroutine before
        // it returns.
        LoadBattleGroupings();
        LoadMissionLocationData();

        // Each coroutine yields on one web request at a time, so the loaders advance side by side
        // across frames with no fixed finishing order; FinishedLoading reads the shared counter
        // they raise.
        StartCoroutine(LoadPortraitData());
        StartCoroutine(LoadOtherPortraitData());
        StartCoroutine(LoadItemArt());
        StartCoroutine(LoadHouseFlagArt());
        StartCoroutine(LoadCityArt());
        StartCoroutine(LoadAbilityArt());
    }

    /// <summary>
    /// Maps a portrait subfolder name to its layer; names are matched case-sensitively, and any
    /// name it does not recognise gives Base.
    /// </summary>
    private PortraitLayerEnum GetPortraitLayerFromFolderName(string folderName)
    {
        switch (folderName)
        {
            case "base": return PortraitLayerEnum.Base;
            case "aging": return PortraitLayerEnum.Aging;
            case "eyes": return PortraitLayerEnum.Eyes;
            case "scars": return PortraitLayerEnum.Scars;
            case "tattoos": return PortraitLayerEnum.Tattoos;
            case "eyebrows": return PortraitLayerEnum.Eyebrows;
            case "hair": return PortraitLayerEnum.Hair;
            case "apparel": return PortraitLayerEnum.Apparel;
            case "headwear": return PortraitLayerEnum.Headwear;
            case "facialHair": return PortraitLayerEnum.FacialHair;
        }
        return PortraitLayerEnum.Base;
    }

    /// <summary>
    /// Loads every .png under the abilities art folder, one request at a time, into AbilityArt
    /// keyed by file name. Failed requests are logged and skipped, and LoadingCounter rises once
    /// after the whole folder is done.
    /// </summary>
    IEnumerator LoadAbilityArt()
    {
        string artFolder = SystemsManager.Instance.DATA_ABILITIES_ART_FOLDER;
        List<string> ext = new List<string> { ".png" };
        // The extension must match exactly, so files ending in ".PNG" are not picked up.
        string[] myFiles = Directory.GetFiles(artFolder, "*.*", SearchOption.AllDirectories)
                                            .Where(s => ext.Contains(Path.GetExtension(s))).ToArray();

        foreach (var file in myFiles)
        {
            Texture2D img = null;
            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture("file://" + file))
            {
                yield return uwr.SendWebRequest();
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);
                }
                else
                {
                    img = DownloadHandlerTexture.GetContent(uwr);
                    img.name = System.IO.Path.GetFileNameWithoutExtension(file);
                }
            }

            if (img != null)
            {
                // Point filtering samples the nearest pixel, so scaled art is not blurred; the
                // house flag, city and item loaders leave the texture's default filter.
                img.filterMode = FilterMode.Point;

                DynamicArt da = new DynamicArt();
                // The sprite covers the whole texture, with its pivot at the bottom-left corner
                // (Vector2.zero).
                da.Art = Sprite.Create(img, new Rect(0, 0, img.width, img.height), Vector2.zero);
                da.Name = img.name;

                AbilityArt[da.Name] = da;
            }
        }
        ++LoadingCounter;
    }

    /// <summary>
    /// Follows the same loading pattern as LoadAbilityArt, but adds each flag to both HouseFlag and
    /// HouseFlagList and does not change the filter mode.
    /// </summary>
    IEnumerator LoadHouseFlagArt()
    {
        string artFolder = SystemsManager.Instance.DATA_HOUSE_FLAGS_ART_FOLDER;
        List<string> ext = new List<string> {  ".png" };
        string[] myFiles = Directory.GetFiles(artFolder, "*.*", SearchOption.AllDirectories)
                                            .Where(s => ext.Contains(Path.GetExtension(s))).ToArray();

        foreach (var file in myFiles)
        {
            Texture2D img = null;
            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture("file://" + file))
            {
                yield return uwr.SendWebRequest();
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);
                }
                else
                {
                    img = DownloadHandlerTexture.GetContent(uwr);

                    DynamicArt da = new DynamicArt();
                    da.Art = Sprite.Create(img, new Rect(0, 0, img.width, img.height), Vector2.zero);
                    da.Name = System.IO.Path.GetFileNameWithoutExtension(file);

                    HouseFlag[da.Name] = da;
                    HouseFlagList.Add(da);
                }
            }
        }
        ++LoadingCounter;
    }

    /// <summary>
    /// Follows the same pattern as LoadHouseFlagArt for city art, filling CityArt and CityArtList.
    /// </summary>
    IEnumerator LoadCityArt()
    {
        string artFolder = SystemsManager.Instance.DATA_CITY_ART_FOLDER;
        List<string> ext = new List<string> { ".png" };
        string[] myFiles = Directory.GetFiles(artFolder, "*.*", SearchOption.AllDirectories)
                                            .Where(s => ext.Contains(Path.GetExtension(s))).ToArray();

        foreach (var file in myFiles)
        {
            Texture2D img = null;
            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture("file://" + file))
            {
                yield return uwr.SendWebRequest();
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);
                }
                else
                {
                    img = DownloadHandlerTexture.GetContent(uwr);

                    DynamicArt da = new DynamicArt();
                    da.Art = Sprite.Create(img, new Rect(0, 0, img.width, img.height), Vector2.zero);
                    da.Name = System.IO.Path.GetFileNameWithoutExtension(file);

                    CityArt[da.Name] = da;
                    CityArtList.Add(da);
                }
            }
        }
        ++LoadingCounter;
    }


    /// <summary>
    /// Follows the same pattern for item art and fills only ItemArt.
    /// </summary>
    IEnumerator LoadItemArt()
    {
        string artFolder = SystemsManager.Instance.DATA_ITEMS_ART_FOLDER;
        List<string> ext = new List<string> { ".png" };
        string[] myFiles = Directory.GetFiles(artFolder, "*.*", SearchOption.AllDirectories)
                                            .Where(s => ext.Contains(Path.GetExtension(s))).ToArray();

        foreach (var file in myFiles)
        {
            Texture2D img = null;
            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture("file://" + file))
            {
                yield return uwr.SendWebRequest();
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);
                }
                else
                {
                    img = DownloadHandlerTexture.GetContent(uwr);
                    DynamicArt da = new DynamicArt();
                    da.Art = Sprite.Create(img, new Rect(0, 0, img.width, img.height), Vector2.zero);
                    da.Name = System.IO.Path.GetFileNameWithoutExtension(file);

                    ItemArt[da.Name] = da;
                }
            }
        }
        ++LoadingCounter;
    }

    /// <summary>
    /// Loads NPC portraits. GetFiles filters on *.png directly rather than by extension afterwards,
    /// and each sprite is stored in NpcPortraits by file name with Point filtering.
    /// </summary>
    IEnumerator LoadOtherPortraitData()
    {
        string portraitFolder = SystemsManager.Instance.DATA_OTHER_PORTRAIT_FOLDER;
        List<string> ext = new List<string> { ".png" };
        string[] myFiles = Directory.GetFiles(portraitFolder, "*.png", SearchOption.AllDirectories);

        foreach (var file in myFiles)
        {
            Texture2D img = null;
            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture("file://" + file))
            {
                yield return uwr.SendWebRequest();
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);
                }
                else
                {
                    img = DownloadHandlerTexture.GetContent(uwr);
                    img.name = System.IO.Path.GetFileNameWithoutExtension(file);
                    img.filterMode = FilterMode.Point;

                    Sprite customizationSprite = Sprite.Create(img, new Rect(0, 0, img.width, img.height), Vector2.zero);
                    NpcPortraits[System.IO.Path.GetFileNameWithoutExtension(file)] = customizationSprite;
                }
            }
        }
        ++LoadingCounter;
    }

    /// <summary>
    /// Reads the battle groupings data file and loads all of the data
    /// </summary>
    private void LoadBattleGroupings()
    {
        // Each .json file in the combat groupings folder, at any depth, may hold several
        // groupings; each one becomes a CombatGroup registered with CombatEncounterManager.
        string groupFolder = SystemsManager.Instance.DATA_COMBATGROUPINGS_FOLDER;
        string[] files = Directory.GetFiles(groupFolder, "*.json", SearchOption.AllDirectories);

        foreach (var file in files)
        {
            String tier = Path.GetFileNameWithoutExtension(file);

            var data = GetDataFromFiles(file);

            for (int i = 0; i < data.Count; i++)
            {
                try
                {
                    var battleGrouping = JsonConvert.DeserializeObject<CombatGroupingJson>(data[i]);

                    if (battleGrouping != null)
                    {
                        CombatGroup combat = new CombatGroup();

                        //Set the name of the battle group
                        combat.name = battleGrouping.Name;

                        //Convert the badly formatted JSON into an array of enums
                        combat.encounters = new List<CombatGroupEnemyData>();
                        // Group0 to Group14 are gathered into one list so that the fifteen slots
                        // can be handled alike. An empty slot is skipped, so if only Group0 and
                        // Group3 are filled the grouping gets two encounters, in slot order. A
                        // null slot throws, and the whole grouping is logged and skipped.
                        List<string[]> encountersStr = new List<string[]>() {
                        battleGrouping.Group0, battleGrouping.Group1, battleGrouping.Group2,
                        battleGrouping.Group3, battleGrouping.Group4, battleGrouping.Group5,
                        battleGrouping.Group6, battleGrouping.Group7, battleGrouping.Group8,
                        battleGrouping.Group9, battleGrouping.Group10, battleGrouping.Group11,
                        battleGrouping.Group12, battleGrouping.Group13, battleGrouping.Group14
                    };
                        foreach (string[] encounter in encountersStr)
                        {
                            if (encounter.Length > 0)
                            {
                                var encounterData = new CombatGroupEnemyData();
                                foreach (string enemyString in encounter)
                                {
                                    // Each enemy name becomes an EnemyIds value, and one encounter
                                    // holds all the enemies of one group.
                                    encounterData.enemies.Add(Utility.GetEnumFromString<EnemyIds>(enemyString));
                                }
                                combat.encounters.Add(encounterData);
                            }
                        }

                        //Add it to the manager so it can be used later
                        CombatEncounterManager.Instance.AddEncounterGroup(combat);
                    }
                }
                catch (Exception)
                {
                    Debug.LogError("Couldn't parse the " + file + " file");
                }
            }
        }
    }

    /// <summary>
    /// Builds one PortraitDataObject per body folder, starting with the base sprite from
    /// &lt;folder&gt;/&lt;folder name&gt;.png and then one sprite list per layer subfolder. Folders
    /// are handled one after another, with a yield for every image, and LoadingCounter rises once
    /// at the end.
    /// </summary>
    IEnumerator LoadPortraitData()
    {
        // A 1x1 fully transparent sprite, shared by all body folders, used as the blank first
        // choice for optional layers.
        Texture2D emptyImage = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        Color fillColor = Color.clear;
        Color[] fillPixels = new Color[emptyImage.width * emptyImage.height];

        for (int i = 0; i < fillPixels.Length; i++)
        {
            fillPixels[i] = fillColor;
        }
        emptyImage.SetPixels(fillPixels);
        emptyImage.Apply();
        Sprite emptySprite = Sprite.Create(emptyImage, new Rect(0, 0, 1, 1), Vector2.zero);

        string portraitFolder = SystemsManager.Instance.DATA_PORTRAIT_FOLDER;
        string[] dirs = Directory.GetDirectories(portraitFolder);
        PortraitLayerEnum[] customizations = new PortraitLayerEnum[] { PortraitLayerEnum.Aging, PortraitLayerEnum.Apparel, PortraitLayerEnum.Eyebrows, PortraitLayerEnum.Eyes, PortraitLayerEnum.FacialHair, PortraitLayerEnum.Hair, PortraitLayerEnum.Headwear, PortraitLayerEnum.Scars, PortraitLayerEnum.Tattoos };
        foreach (string folder in dirs)
        {
            PortraitDataObject portraitData = new PortraitDataObject();
            portraitData.Images = new Dictionary<PortraitLayerEnum, List<Sprite>>();

            DirectoryInfo dir = new DirectoryInfo(folder);
            // Built by plain concatenation, so DATA_PORTRAIT_FOLDER must end with a path separator
            // for this to name the body folder.
            string baseFilePath = portraitFolder + dir.Name;

            Texture2D img = null;
            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture("file://" + baseFilePath + "/" + dir.Name + ".png"))
            {
                yield return uwr.SendWebRequest();
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);
                }
                else
                {
                    img = DownloadHandlerTexture.GetContent(uwr);
                    img.name = dir.Name;
                }
            }
            // If the base image fails to load, the Base layer gets no list for this body.
            if (img != null)
            {
                img.filterMode = FilterMode.Point;
                Sprite customizationSprite = Sprite.Create(img, new Rect(0, 0, img.width, img.height), Vector2.zero);
                portraitData.Images[PortraitLayerEnum.Base] = new List<Sprite>();
                portraitData.Images[PortraitLayerEnum.Base].Add(customizationSprite);
            }

            // List of sub folders in each body folder (eg aging, apparel, etc)
            string[] subFolderNames = new string[] { "aging", "apparel", "eyebrows", "eyes", "facialHair", "hair", "headwear", "scars", "tattoos" };
            // Each of these nine layers gets a list, even when its folder has no images.
            foreach (string subFolderName in subFolderNames)
            {
                PortraitLayerEnum layer = GetPortraitLayerFromFolderName(subFolderName);
                portraitData.Images[layer] = new List<Sprite>();

                List<string> ext = new List<string> { ".png" };
                // Each subfolder must exist, because Directory.GetFiles throws for a directory
                // that does not exist.
                string[] myFiles = Directory.GetFiles(folder + "/" + subFolderName, "*.*", SearchOption.AllDirectories)
                                                    .Where(s => ext.Contains(Path.GetExtension(s))).ToArray();

                foreach (var file in myFiles)
                {
                    string fileName = System.IO.Path.GetFileNameWithoutExtension(file);

                    Texture2D customizationText2D = null;
                    using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture("file://" + baseFilePath + "/" + subFolderName + "/" + fileName + ".png"))
                    {
                        yield return uwr.SendWebRequest();
                        if (uwr.isNetworkError || uwr.isHttpError)
                        {
                            Debug.Log(uwr.error);
                        }
                        else
                        {
                            customizationText2D = DownloadHandlerTexture.GetContent(uwr);
                            customizationText2D.name = fileName;
                        }
                    }

                    if (customizationText2D != null)
                    {
                        customizationText2D.filterMode = FilterMode.Point;
                        Sprite customizationSprite = Sprite.Create(customizationText2D, new Rect(0, 0, customizationText2D.width, customizationText2D.height), Vector2.zero);
                        portraitData.Images[layer].Add(customizationSprite);
                    }
                }
            }

            // Six optional layers get the blank sprite at index 0, so index 0 shows nothing and
            // real images start at index 1. Apparel, Eyebrows and Eyes get no blank and begin with
            // their first image.
            portraitData.Images[PortraitLayerEnum.Aging].Insert(0, emptySprite);
            portraitData.Images[PortraitLayerEnum.FacialHair].Insert(0, emptySprite);
            portraitData.Images[PortraitLayerEnum.Hair].Insert(0, emptySprite);
            portraitData.Images[PortraitLayerEnum.Headwear].Insert(0, emptySprite);
            portraitData.Images[PortraitLayerEnum.Scars].Insert(0, emptySprite);
            portraitData.Images[PortraitLayerEnum.Tattoos].Insert(0, emptySprite);

            PortraitCustomizationImages.Add(portraitData);
        }
        ++LoadingCounter;
    }

    /// <summary>
    /// Loads all of the guild council data
    /// </summary>
    private void LoadGuildData()
    {
        // Initialize the lists
        for (int i = 0; i <= 10; i++)
        {
            // Levels 0 to 10 inclusive each get a list for all three roles, so the GetRandom
            // methods can index any of those levels.
            BattlemasterData[i] = new List<GuildCouncilBattlemasterJson>();
            EmissaryData[i] = new List<GuildCouncilEmissaryJson>();
            SpymasterData[i] = new List<GuildCouncilSpymasterJson>();
        }

        // Load the battlemaster data
        var data = GetDataFromFiles(SystemsManager.Instance.DATA_FOLDER + "Guild/GuildCouncil/battlemaster.json");
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                var bmData = JsonConvert.DeserializeObject<GuildCouncilBattlemasterJson>(data[i]);

                if (bmData != null)
                {
                    // An entry is added under each level in its Levels array. A level outside 0 to
                    // 10 throws after the earlier levels were added, so the entry stays in those.
                    for (int j = 0; j < bmData.Levels.Length; j++)
                    {
                        BattlemasterData[bmData.Levels[j]].Add(bmData);
                    }

                }
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the Battlemaster.json file");
            }
        }

        // Load the emissary data
        data = GetDataFromFiles(SystemsManager.Instance.DATA_FOLDER + "Guild/GuildCouncil/emissary.json");
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                var eData = JsonConvert.DeserializeObject<GuildCouncilEmissaryJson>(data[i]);

                if (eData != null)
                {
                    // Uses the same per-level placement as the battlemaster data.
                    for (int j = 0; j < eData.Levels.Length; j++)
                    {
                        EmissaryData[eData.Levels[j]].Add(eData);
                    }

                }
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the emissary.json file");
            }
        }

        // Load the spymaster data
        data = GetDataFromFiles(SystemsManager.Instance.DATA_FOLDER + "Guild/GuildCouncil/spymaster.json");
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                var sData = JsonConvert.DeserializeObject<GuildCouncilSpymasterJson>(data[i]);

                if (sData != null)
                {
                    for (int j = 0; j < sData.Levels.Length; j++)
                    {
                        SpymasterData[sData.Levels[j]].Add(sData);
                    }

                }
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the spymaster.json file");
            }
        }

        // Load the monthly suggestion data
        data = GetDataFromFiles(SystemsManager.Instance.DATA_FOLDER + "Guild/GuildCouncil/monthlyReportSuggestions.json");
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                var suggestion = JsonConvert.DeserializeObject<CouncilSuggestionJson>(data[i]);

                if (suggestion != null)
                {
                    var councilSuggestion = new CouncilSuggestion(suggestion);
                    // Relies on every GuildReportStatus below TOTAL already having a list from
                    // Awake; a Type outside that range throws and is logged.
                    CouncilSuggestions[councilSuggestion.Type].Add(councilSuggestion);
                }
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the monthlyReportSuggestions.json file");
            }
        }
    }

    /// <summary>
    /// Reads the location data from the json file and processes it into objects and loads any needed art
    /// </summary>
    private void LoadMissionLocationData()
    {
        // Parses Locations.json into MissionLocationArt entries and indexes them by region and
        // type. The images are loaded afterwards by the coroutine started at the end, which uses
        // the folder path built here.
        var data = GetDataFromFiles(SystemsManager.Instance.DATA_FOLDER + "Worldmap/Locations/Locations.json");
        string folder = SystemsManager.Instance.DATA_FOLDER + "Worldmap/Locations/";
        for (int i = 0; i < data.Count; i++)
        {
            try
            {
                var location = JsonConvert.DeserializeObject<MissionLocationArtJson>(data[i]);

                if (location != null)
                {
                    MissionLocationArt art = new MissionLocationArt();

                    art.Id = location.Id;
                    art.Regions = location.Regions;
                    art.Type = Utility.GetEnumFromString<MissionLocationEnum>(location.Type);
                    art.Art = new DynamicArt();
                    // Only the image name is stored now; Art.Art stays null until
                    // LoadMissionLocationArt loads it, and it stays null if that load fails.
                    art.Art.Name = location.Image;
                    // A later entry with the same Id replaces the earlier one here, but the
                    // earlier object remains in the region index.
                    MissionLocationArt[art.Id] = art;

                    for (int j = 0; j < art.Regions.Length; j++)
                    {
                        // Inner dictionaries and lists are created on first use for each region
                        // and type.
                        if (!MissionLocationArtByRegion.ContainsKey(art.Regions[j]))
                        {
                            MissionLocationArtByRegion[art.Regions[j]] = new Dictionary<MissionLocationEnum, List<MissionLocationArt>>();
                        }
                        if (!MissionLocationArtByRegion[art.Regions[j]].ContainsKey(art.Type))
                        {
                            MissionLocationArtByRegion[art.Regions[j]][art.Type] = new List<MissionLocationArt>();
                        }

                        MissionLocationArtByRegion[art.Regions[j]][art.Type].Add(art);
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogError("Couldn't parse the Locations.json file");
            }
        }
        // Started only after the loop, so the coroutine walks a dictionary that this method is no
        // longer changing.
        StartCoroutine(LoadMissionLocationArt(folder));
    }

    /// <summary>
    /// For each location, loads loc plus the stored image name plus ".png" and attaches the result
    /// to that location's DynamicArt.
    /// </summary>
    IEnumerator LoadMissionLocationArt(string loc)
    {
        foreach (var locArt in MissionLocationArt.Values)
        {
            Texture2D img = null;
            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture("file://" + loc + locArt.Art.Name + ".png"))
            {
                yield return uwr.SendWebRequest();
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);
                }
                else
                {
                    img = DownloadHandlerTexture.GetContent(uwr);

                    img.filterMode = FilterMode.Point;
                    // Unlike the other art here, this sprite has a centred pivot and 1 pixel per
                    // unit, so one texture pixel spans one world unit.
                    MissionLocationArt[locArt.Id].Art.Art = Sprite.Create(img, new Rect(0, 0, img.width, img.height), new Vector2(0.5f, 0.5f), 1);
                }
            }
        }


        ++LoadingCounter;
    }

    /// <summary>
    /// Loads a file in "data root" and splits it based on found brackets
    /// </summary>
    /// <returns>A list of the json files located in that data file.</returns>
    public List<string> GetDataFromFiles(string file)
    {
        // Splits a file into its top-level brace-delimited chunks by counting { and }. Each
        // character is appended to the current chunk, and the chunk is closed whenever the depth
        // is back at zero and the character is not a space. For [{"a":1},{"b":2}] this yields "[",
        // {"a":1}, ",", {"b":2} and "]". Stray characters such as commas or newlines become
        // entries of their own, and spaces join the next chunk; callers skip results that are null
        // and catch parse exceptions.
        int brace = 0;
        string charString;
        // The whole file is read into memory at once.
        var all = new StreamReader(file).ReadToEnd();
        List<string> toRet = new List<string>();
        StringBuilder toAdd = new StringBuilder();

        foreach (char c in all)
        {
            charString = c.ToString();

            if (charString.Equals("{"))
            {
                brace++;
            }
            else if (charString.Equals("}"))
            {
                brace--;
            }

            toAdd.Append(c);

            if (brace == 0 && !charString.Equals(" "))
            {
                toRet.Add(toAdd.ToString());
                toAdd = new StringBuilder();
            }
        }

        return toRet;
    }

    /// <summary>
    /// Given a level, returns a battlemaster scenario appropriate for that level.  Very basic at the moment.
    /// </summary>
    /// <returns>A scenario object</returns>
    public GuildCouncilBattlemasterJson GetRandomBattlemaster(int level)
    {
        // Random.Range with integers excludes the upper bound, so any index from 0 to Count - 1
        // can be picked. The level must be a key whose list has at least one entry, because on an
        // empty list index 0 is out of range.
        return BattlemasterData[level][UnityEngine.Random.Range(0, BattlemasterData[level].Count)];
    }
    /// <summary>
    /// Uses the same selection rule as GetRandomBattlemaster, over EmissaryData.
    /// </summary>
    public GuildCouncilEmissaryJson GetRandomEmissary(int level)
    {
        return EmissaryData[level][UnityEngine.Random.Range(0, EmissaryData[level].Count)];
    }
    /// <summary>
    /// Uses the same selection rule as GetRandomBattlemaster, over SpymasterData.
    /// </summary>
    public GuildCouncilSpymasterJson GetRandomSpymaster(int level)
    {
        return SpymasterData[level][UnityEngine.Random.Range(0, SpymasterData[level].Count)];
    }

    #endregion

    #region Story Triggers

    /// <summary>
    /// The shorter overloads pass null for the arguments they do not take.
    /// </summary>
    public void FireStoryTrigger(StoryTriggerEnum id, object a)
    {
        FireStoryTrigger(id, a, null, null);
    }
    public void FireStoryTrigger(StoryTriggerEnum id, object a, object b)
    {
        FireStoryTrigger(id, a, b, null);
    }
    /// <summary>
    /// Records a new trigger with up to three payload objects in three places: under its id, at the
    /// end of the firing-order list, and under the current world year. The id must already have a
    /// list in _StoryTriggers, which Awake creates for values 0 to 16.
    /// </summary>
    public void FireStoryTrigger(StoryTriggerEnum id, object a, object b, object c)
    {
        var t = new StoryTrigger(id);

        t.VarA = a;
        t.VarB = b;
        t.VarC = c;
        this._StoryTriggers[t.TriggerId].Add(t);
        _StoryTriggersSortedByDate.Add(t);
        // A year's list is created the first time a trigger fires in that year.
        if (!_StoryTriggersByYear.ContainsKey(WorldInfo.Instance.CurrentYear))
        {
            _StoryTriggersByYear[WorldInfo.Instance.CurrentYear] = new List<StoryTrigger>();
        }
        _StoryTriggersByYear[WorldInfo.Instance.CurrentYear].Add(t);
    }
    #endregion

    #region Plot Logic

    /// <summary>
    /// Calls RunLogic on every active plot in every category, once per call.
    /// </summary>
    public void UpdateActivePlots()
    {
        foreach (var kvp in ActivePlots)
        {
            for (int i = 0; i < kvp.Value.Count; i++)
            {
                if (kvp.Value[i].RunLogic())
                {
                    // When RunLogic returns true, the index steps back. So if that plot was
                    // removed from the list during RunLogic, the entry that shifted into its place
                    // is still visited.
                    i--;
                }
            }
        }
    }

    #endregion

    #region ShrineData

    /// <summary>
    /// Looks up a shrine by exact ShrineId first; if none matches, it picks one at random from all
    /// shrines whose tags contain the given string, and it returns null when neither search finds
    /// anything. The caller receives getCopy() of the chosen entry, not the stored object.
    /// </summary>
    public ShrineDataObject GetShrineCopy(string shrineIdOrTag)
    {
        // If several shrines share the id, Find returns the first one in file order.
        var output = ShrineData.Find(s => s.ShrineId == shrineIdOrTag);
        if (output == null)
        {
            List<ShrineDataObject> options = new List<ShrineDataObject>();
            for (int i = 0; i < ShrineData.Count; i++)
            {
                if (ShrineData[i].ShrineTags.Contains(shrineIdOrTag))
                {
                    options.Add(ShrineData[i]);
                }
            }
            if (options.Count > 0)
            {
                output = options[UnityEngine.Random.Range(0, options.Count)];
            }
        }

        if (output == null)
        {
            return null;
        }

        return output.getCopy();
    }
    #endregion
}
