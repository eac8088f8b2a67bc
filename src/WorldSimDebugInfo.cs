/*
 * Toggle callbacks that copy each toggle's state into RealmSimManager's static debug flags for
 * drawing battle and faction lines.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldSimDebugInfo : MonoBehaviour
{
    public void ToggleBattleLinesValueChanged(Toggle change)
    {
        RealmSimManager.DEBUG_DRAW_BATTLE_LINES = change.isOn;
    }

    public void ToggleFactionLinesValueChanged(Toggle change)
    {
        RealmSimManager.DEBUG_DRAW_FACTION_LINES = change.isOn;
    }
}
