using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a tutorial tip as a popup. Each tip is shown once per run; asking again does nothing.
/// The tip's text is the translation of its name (e.g. LOW_HEALTH).
/// </summary>
public static class TutorialTooltip
{
    private static HashSet<TutorialToolTipType> ShownTooltips = new HashSet<TutorialToolTipType>();

    /// <summary>
    /// For Yarn and dialogue data, which name the tip as text.
    /// </summary>
    public static void CreateTutorialTooltip(string tooltip)
    {
        TutorialToolTipType type;
        if (Enum.TryParse(tooltip, out type))
        {
            CreateTutorialTooltip(type);
        }
        else
        {
            Debug.LogWarning("There is no tutorial tooltip named " + tooltip);
        }
    }

    public static void CreateTutorialTooltip(TutorialToolTipType tooltip)
    {
        // Popups live in the dungeon and world map scenes only.
        if (PopupManager.Instance == null || !ShownTooltips.Add(tooltip))
        {
            return;
        }

        GenPop pop = PopupManager.Instance.SpawnGenPop("Tutorial", Loc.Instance.Translate(tooltip.ToString()));
        pop.AddButton("Confirm", PopupManager.Instance.ShutdownCurrentPop);
        pop.Show();
    }
}
