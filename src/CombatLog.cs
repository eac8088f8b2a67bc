using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running record of what happened in combat, one line per event.
/// </summary>
public class CombatLog
{
    private static CombatLog _instance;

    public static CombatLog Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CombatLog();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The most recent MAX_LINES lines, oldest first.
    /// </summary>
    public List<string> Lines { get; private set; } = new List<string>();

    public const int MAX_LINES = 100;

    public void Log(string line)
    {
        Lines.Add(line);
        if (Lines.Count > MAX_LINES)
        {
            Lines.RemoveAt(0);
        }
        Debug.Log("[Combat] " + line);
    }
}
