/*
 * Loads NPC chatter lines from a JSON file when the component wakes, grouping them by NpcType, and
 * spawns dialogue UI panels that show a random line for a requested type. The file text is split
 * by hand into brace-balanced chunks, and each chunk is deserialized on its own, so one bad entry
 * only logs an error. Instance returns an existing component in the scene or instantiates the
 * global prefab that carries one. Spawned panels are kept in a list that Update prunes once a
 * panel is destroyed or reports CanProceed.
 */
using System;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class RandomChatterManager : MonoBehaviour
{
    class RandomChatterJsonObject
    {
        public string NPC;
        public string Dialogue;
    }

    static RandomChatterManager _instance;
    /// <summary>
    /// Only the keys created during loading exist, so lookups for any other NpcType throw
    /// KeyNotFoundException.
    /// </summary>
    Dictionary<NpcType, List<RandomChatter>> _ChatterDictionary = new Dictionary<NpcType, List<RandomChatter>>();
    List<DynamicDialogueUiPanel> CurrentDialogues = new List<DynamicDialogueUiPanel>();

    public IDictionary<NpcType, List<RandomChatter>> ChatterDictionary { get { return _ChatterDictionary; } }

    public static RandomChatterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(RandomChatterManager)) as RandomChatterManager;
                // While the game is shutting down no prefab is created, so Instance can return
                // null.
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    GameObject bootStrapper = Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = bootStrapper.GetComponent<RandomChatterManager>();
                }
            }
            return _instance;
        }
    }

    public void Awake()
    {
        LoadChatterFromFile();
    }

    private void LoadChatterFromFile()
    {
        // Current brace nesting depth; a chunk is complete when it returns to zero.
        int bracketCount = 0;
        // Read the json from a file
        var sr = new System.IO.StreamReader(SystemsManager.Instance.DATA_FOLDER + "WorldSim/randomChatter.json");
        string fileContents = sr.ReadToEnd();
        List<string> elements = new List<string>();
        var curElement = new System.Text.StringBuilder();
        foreach (char c in fileContents)
        {
            if (c == '{')
            {
                bracketCount++;
            }
            else if (c == '}')
            {
                bracketCount--;
            }
            
            curElement.Append(c);

            // Spaces at depth zero stay in the builder and are prepended to the next element
            // rather than forming one of their own.
            if(bracketCount == 0 && c != ' ')
            {
                elements.Add(curElement.ToString());
                curElement = new System.Text.StringBuilder();
            }
        }

        for (int i = 0; i < 1; i++)
        {
            _ChatterDictionary[(NpcType)i] = new List<RandomChatter>();
        }

        for (int i = 0; i < elements.Count; i++)
        {
            try
            {
                // Each chunk is deserialized separately; a null result is skipped.
                var item = JsonConvert.DeserializeObject<RandomChatterJsonObject>(elements[i]);
                if (item != null)
                {
                    RandomChatter newChatter = new RandomChatter();
                    newChatter.Dialogue = item.Dialogue;
                    newChatter.NPC = Utility.GetEnumFromString<NpcType>(item.NPC);

                    // The dictionary indexer throws if no list exists for this NpcType, and the
                    // catch below handles that like a parse failure.
                    _ChatterDictionary[newChatter.NPC].Add(newChatter);
                }
            }
            catch (Exception)
            {
                // The exception is swallowed per element, so the loop continues with the remaining
                // entries.
                Debug.LogError("Couldn't parse the randomChatter.json file properly. Double check the NPC properties");
            }
        }

    }

    public void StartDialogue(NpcType type, Transform loc)
    {
        GameObject chatter = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/DynamicDialogue/DialogueUi.prefab"), Vector3.zero, Quaternion.identity);
        // Passing false keeps the prefab's local position, rotation and scale relative to loc
        // instead of preserving its world placement.
        chatter.GetComponent<RectTransform>().SetParent(loc, false);
        DynamicDialogueUiPanel newChatter = chatter.GetComponent<DynamicDialogueUiPanel>();
        newChatter.ForceCharacterTalking(loc);
        newChatter.SetText(RandomChatterManager.Instance.GetRandomDialogue(type), 4f);
        // Tracked so Update can destroy the panel once it is finished.
        CurrentDialogues.Add(newChatter);
    }

    public string GetRandomDialogue(NpcType type)
    {
        // The int overload of Random.Range excludes the maximum, so with Count 3 the index is 0, 1
        // or 2; an empty list makes this throw.
        return _ChatterDictionary[type][UnityEngine.Random.Range(0, _ChatterDictionary[type].Count)].Dialogue;
    }

    public void Update()
    {
        for (int i = 0; i < CurrentDialogues.Count; i++)
        {
            // Unity's overloaded == treats a destroyed object as null, so panels destroyed
            // elsewhere are caught here too.
            if(CurrentDialogues[i] == null || CurrentDialogues[i].gameObject == null || CurrentDialogues[i].CanProceed)
            {
                if (CurrentDialogues[i] != null && CurrentDialogues[i].gameObject != null)
                {
                    UnityEngine.Object.Destroy(CurrentDialogues[i].gameObject);
                }

                CurrentDialogues.RemoveAt(i);
                // Stepping back keeps the index on the item that shifted into the removed slot:
                // removing index 1 of 3 sets i to 0, and the loop then checks the new index 1.
                i--;
            }
        }
    }
}
