/*
 * Holds lists of alternative phrasings loaded from JSON; Init must run after deserialization to
 * key them by field name, and GetVariable then returns one element of the named list chosen at
 * random.
 */
using System.Collections.Generic;

public class CodexData
{
    public string[] RevoltSuccessRulerSetAsInactive;
    public string[] RevoltSuccessRulerSeatMovedToHolding;

    Dictionary<string, string[]> Variables = new Dictionary<string, string[]>();

    public void Init()
    {

        Variables["RevoltSuccessRulerSetAsInactive"] = RevoltSuccessRulerSetAsInactive;
        Variables["RevoltSuccessRulerSeatMovedToHolding"] = RevoltSuccessRulerSeatMovedToHolding;
    }

    public string GetVariable(string var)
    {
        return Variables[var][UnityEngine.Random.Range(0, Variables[var].Length)];
    }
}
