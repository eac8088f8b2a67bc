using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The developer console's output: lines that scripts write for the developer to read, such as the
/// seed of a dungeon floor. Each line also goes to the debug log.
/// </summary>
public class ConsoleLog
{
    private static ConsoleLog _instance;

    private List<string> mLines = new List<string>();

    public static ConsoleLog Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ConsoleLog();
            }
            return _instance;
        }
    }

    public List<string> Lines
    {
        get { return mLines; }
    }

    public void Log(string text)
    {
        mLines.Add(text);
        Debug.Log(text);
    }
}
