/*
 * Indexes dungeon level files and picks one to build. LoadData reads every .oel file under the
 * Dungeons data folder and counts the numerically named events in each. It stores the parsed
 * options with the file path, keyed by name, and gives a random id to a duplicate name. FindLevel
 * must be called after LoadData: it picks a candidate from that index, reads its file again and
 * returns the options element that ParseOptions produces. ClearData empties both collections
 * before a reload.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Keeps the file path next to the parsed options so FindLevel can load the file again later.
/// </summary>
public class LevelData
{
    public LevelOptions Options;
    public string FilePath;
}

public class LevelManager
{

    private static LevelManager _instance;

    /// <summary>
    /// Created lazily on first access.
    /// </summary>
    public static LevelManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LevelManager();
            }
            return _instance;
        }
    }

    public LevelManager() { }

    List<LevelData> Levels = new List<LevelData>();
    Dictionary<string, LevelData> LevelsDictionary = new Dictionary<string, LevelData>();

    public void ClearData()
    {
        Levels.Clear();
        LevelsDictionary = new Dictionary<string, LevelData>();
    }

    public void LoadData()
    {
        // Subfolders are included; DATA_FOLDER is joined by plain string concatenation, so it must
        // end with a path separator.
        string[] filesInLevelFolder = Directory.GetFiles(SystemsManager.Instance.DATA_FOLDER + "Dungeons", "*.oel", SearchOption.AllDirectories);

        for (int i = 0; i < filesInLevelFolder.Length; i++)
        {
            LevelData data = new LevelData();
            data.FilePath = filesInLevelFolder[i];
            XmlDocument docLevel = new XmlDocument();
            // Stops the XML loader from fetching external DTDs or entities.
            docLevel.XmlResolver = null;
            FileStream fs = new FileStream(data.FilePath, FileMode.Open);
            docLevel.Load(fs);
            XmlNodeList eventLayer = docLevel.GetElementsByTagName("EventsLayer");

            int numValidDynamicEvents = 0;
            // Only the first EventsLayer element is scanned.
            foreach (System.Xml.XmlNode node in eventLayer.Item(0).ChildNodes)
            {
                switch (node.Name)
                {
                    case "Event":

                        string ScriptedEventName = node.Attributes["ScriptedEventName"].Value;
                        int IdValue = 0;
                        // Example: names "12" and "-3" count, while "Boss" and an empty name do
                        // not.
                        if (ScriptedEventName != string.Empty && int.TryParse(ScriptedEventName, out IdValue))
                        {
                            numValidDynamicEvents++;
                        }

                        break;
                }
            }

            fs.Close();

            data.Options = new LevelOptions();
            // Its return value is not used here; FindLevel uses it on a fresh load.
            data.Options.ParseOptions(docLevel);

            //not ideal but to speed up things here we are going to store the amount of quest events in here.
            data.Options.NumDynamicScriptedEvents = numValidDynamicEvents;

            // The level loaded first keeps its name; a later duplicate gets a new id but is still
            // added to Levels.
            if (LevelsDictionary.ContainsKey(data.Options.NameIdentifier))
            {
                Debug.LogError("We have 2 levels with the same id name so changing this one to a random one");
                data.Options.NameIdentifier = "Id" + ShortGuid.NewGuid();
            }

            Levels.Add(data);
            LevelsDictionary[data.Options.NameIdentifier] = data;
        }
    }

    /// <summary>
    /// Returns the options of one level: the named quest level if one matches (for the first floor),
    /// else a random level with the same tileset and event count as the quest, never quest. levels or
    /// the 1x1 level.
    /// </summary>
    public XmlElement FindLevel(TileSetType tileset, bool firstFloor)
    {
        List<LevelData> viableLevels = new List<LevelData>();

        //Load 1x1 as default level
        if (QuestEngine.Instance.CurrentlyActiveQuest == null)
        {
            // With no active quest, the 1x1 level is the only candidate, so it must exist in the
            // data.
            viableLevels.Add(LevelsDictionary["1x1"]);
        }
        else
        {
            // On the first floor, a level whose NameIdentifier matches the quest's NodeName is
            // picked directly.
            if (firstFloor && LevelsDictionary.ContainsKey(QuestEngine.Instance.CurrentlyActiveQuest.Quest.NodeName))
            {
                viableLevels.Add(LevelsDictionary[QuestEngine.Instance.CurrentlyActiveQuest.Quest.NodeName]);
            }
            else
            {
                int randomSeed = Random.Range(0, int.MaxValue);
                // Reseeds Unity's random generator with a value drawn from its own current state.
                Random.InitState(randomSeed);
                int numQuestEvents = QuestEngine.Instance.CurrentlyActiveQuest.Quest.DungeonEvents.Count;

                for (int i = 0; i < Levels.Count; i++)
                {
                    // Example: a quest with 3 DungeonEvents accepts only levels with that tileset
                    // whose files held exactly 3 numerically named events, leaving out names
                    // starting with "quest." in any letter case.
                    if (Levels[i].Options.TileSets.Contains(tileset) && !Levels[i].Options.NameIdentifier.ToLowerInvariant().StartsWith("quest.") && Levels[i].Options.NumDynamicScriptedEvents == numQuestEvents)
                    {
                        viableLevels.Add(Levels[i]);
                    }
                }
            }

            // While a quest is active, this keeps 1x1 out even if it matched by name or by filter.
            viableLevels.RemoveAll((d) => { return d.Options.NameIdentifier == "1x1"; });

        }

        // The int overload of Random.Range excludes its upper bound, so every candidate index from
        // 0 to Count - 1 has the same chance.
        LevelData finalData = viableLevels[Random.Range(0, viableLevels.Count)];

        string filePath = finalData.FilePath;

        XmlDocument docLevel = new XmlDocument();
        docLevel.XmlResolver = null;
        FileStream fs = new FileStream(filePath, FileMode.Open);
        docLevel.Load(fs);
        fs.Close();

        // The file is parsed again, and the XmlElement returned by ParseOptions is what the caller
        // gets.
        return finalData.Options.ParseOptions(docLevel);
    }
}
