/*
 * Loads religion definitions from WorldSim/religions.json once in Awake into a list and a
 * name-keyed dictionary, and hands out random religions. The lazily created singleton finds an
 * existing instance or instantiates the Global prefab. PopulationManager asks it for a random
 * religion when a new person has no father, so the file must be loaded by then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;
using Newtonsoft.Json;

class ReligionDataManager : MonoBehaviour
{  
    static ReligionDataManager _instance;


    /// <summary>
    /// Both collections hold the same ReligionStats objects; with duplicate names the list keeps
    /// all of them while the dictionary keeps the last.
    /// </summary>
    private Dictionary<string, ReligionStats> _ReligionsDictionary = new Dictionary<string, ReligionStats>();
    private List<ReligionStats> _Religions = new List<ReligionStats>();

    public IDictionary<string, ReligionStats> ReligionsDictionary
    {
        get
        {
            return _ReligionsDictionary;
        }
    }

    public IList<ReligionStats> Religions
    {
        get
        {
            return _Religions;
        }
    }

    #region Instance

    /// <summary>
    /// Returns null during shutdown when no instance exists, instead of creating one.
    /// </summary>
    public static ReligionDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ReligionDataManager)) as ReligionDataManager;

                //if not, set one up
                if (_instance == null)
                {
                    if (StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                    {
                        GameObject SceneManagerObj = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                        _instance = SceneManagerObj.GetComponent<ReligionDataManager>();
                    }
                }
            }
            return _instance;
        }

    }
    #endregion

   

    public void Awake()
    {
        LoadReligionsFromFile();
    }

    /// <summary>
    /// Same brace-depth split as the trait loader: each top-level object becomes one string, and
    /// entries that deserialize to null are dropped.
    /// </summary>
    void LoadReligionsFromFile()
    {
        int depth = 0;
        string fileName = "WorldSim/religions.json";

        TextReader tr = new StreamReader(SystemsManager.Instance.DATA_FOLDER + fileName);
        string field = tr.ReadToEnd();

        List<string> objects = new List<string>();
        StringBuilder sb = new StringBuilder();
        foreach (char c in field)
        {
            if (c == '{')
            {
                depth++;
            }
            else if (c == '}')
            {
                depth--;
            }
            sb.Append(c);

            // An object is closed whenever depth returns to 0; other characters between objects,
            // such as commas or line breaks, are discarded.
            if (depth == 0 && c != ' ')
            {
                if (c == '}')
                {
                    objects.Add(sb.ToString());
                }
                sb = new StringBuilder();
            }
        }

        foreach (string r in objects)
        {
            ReligionStats rs = JsonConvert.DeserializeObject<ReligionStats>(r);

            if (rs != null)
            {
                _Religions.Add(rs);
                _ReligionsDictionary[rs.Name] = rs;
            }
        }
    }

   public ReligionStats GetRandomReligion()
    {
        // The int overload of Random.Range excludes the maximum, so any loaded religion may be
        // picked; with none loaded, the index is out of range.
        return _Religions[UnityEngine.Random.Range(0, _Religions.Count)];
    }
}
