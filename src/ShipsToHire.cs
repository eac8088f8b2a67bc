/*
 * Loads the hireable ship types when the singleton component wakes and serves random picks from
 * them. The JSON file is split into one text fragment per top-level object by counting brace
 * depth. Each fragment is deserialized, and non-null results are kept both in a list and in a
 * dictionary keyed by name. Instance finds the component in the scene, or instantiates the global
 * prefab if it is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class ShipsToHireData
{
    public string Name;
    public string Description;

    public float Speed;
    public float Defenses;
    public float Cost;
}

public class ShipsToHire
{
    public ShipsToHireData Data;
    public int TimesUsed;
}

class SeaTravelDataManager : MonoBehaviour
{
    private static SeaTravelDataManager _instance;
    /// <summary>
    /// The name lookup keeps the last ship loaded for each name, while _Ships keeps every entry.
    /// </summary>
    private readonly Dictionary<string, ShipsToHire> ShipsDictionary = new Dictionary<string, ShipsToHire>();

    #region fields

    private readonly List<ShipsToHire> _Ships = new List<ShipsToHire>();

    #endregion fields

    #region properties

    public IList<ShipsToHire> Ships
    {
        get
        {
            return _Ships;
        }
    }

    public static SeaTravelDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(SeaTravelDataManager)) as SeaTravelDataManager;

                // During shutdown no prefab is created, so Instance can return null.
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    GameObject eventManager = (GameObject)Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = eventManager.GetComponent<SeaTravelDataManager>();
                }
            }
            return _instance;
        }
    }

    #endregion properties

    #region functions

    public void Awake()
    {
        GetHouseDataFromFile();
    }

    private void GetHouseDataFromFile()
    {
        //Read the text directly from the boats for hire file
        int curledBracket = 0;
        string jsonString = new System.IO.StreamReader(SystemsManager.Instance.DATA_FOLDER + "WorldSim/boatsForHire.json").ReadToEnd();
        List<string> actualStrings = new List<string>();

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (char c in jsonString)
        {
            if (c == '{')
                curledBracket++;
            if (c == '}')
                curledBracket--;

            sb.Append(c);

            // A fragment is emitted each time the depth is back at zero after a non-space
            // character. A closing brace therefore ends an object's text, and a space outside any
            // object stays in the buffer and leads the next fragment.
            if (curledBracket == 0 && c != ' ')
            {
                actualStrings.Add(sb.ToString());
                sb = new System.Text.StringBuilder();
            }
        }

        for (int i = 0; i < actualStrings.Count; i++)
        {
            ShipsToHireData h = JsonConvert.DeserializeObject<ShipsToHireData>(actualStrings[i]);
            if (h != null)
            {
                ShipsToHire ship = new ShipsToHire();
                ship.Data = h;
                _Ships.Add(ship);
                ShipsDictionary[ship.Data.Name] = ship;
            }
        }
    }

    public ShipsToHire GetRandomBoat()
    {
        // Each ship is equally likely to be picked. An empty list throws, because Range(0, 0)
        // returns index 0.
        return _Ships[UnityEngine.Random.Range(0, _Ships.Count)];
    }

    #endregion functions
}
