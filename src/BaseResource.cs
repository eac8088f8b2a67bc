/*
 * Holds a resource name and id; GOLD_ICON takes Utility.CoinAbbrev at class initialization.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal class BaseResource
{
    public string name;
    public int id;

    public static string GOLD_ICON = Utility.CoinAbbrev;
}
