using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The turn order strip: one line per fighter still to act this round, the fighter whose turn it
/// is first. Hovered or warned fighters are highlighted.
/// </summary>
public class TurnOrderUI : MonoBehaviour
{
    /// <summary>
    /// Vertical spacing of the lines.
    /// </summary>
    public float EntryHeight = 30f;

    private List<BaseClass> mOrder = new List<BaseClass>();
    private List<TextMeshProUGUI> mEntries = new List<TextMeshProUGUI>();
    private BaseClass mCurrent;
    private Dictionary<BaseClass, Color> mHighlighted = new Dictionary<BaseClass, Color>();

    /// <summary>
    /// Shows order, with current marked as acting.
    /// </summary>
    public void SetTurnOrder(List<BaseClass> order, BaseClass current)
    {
        mOrder = new List<BaseClass>(order);
        mCurrent = current;
        Refresh();
    }

    /// <summary>
    /// Highlights character's line (cyan for a hover, red for a warning) or removes the
    /// highlight.
    /// </summary>
    public void SetHighlighted(BaseClass character, bool visible, bool isSelection)
    {
        if (visible)
        {
            mHighlighted[character] = isSelection ? Color.cyan : Color.red;
        }
        else
        {
            mHighlighted.Remove(character);
        }
        Refresh();
    }

    private void Refresh()
    {
        while (mEntries.Count < mOrder.Count)
        {
            GameObject go = new GameObject("TurnOrderEntry" + mEntries.Count);
            go.transform.SetParent(transform, false);
            mEntries.Add(go.AddComponent<TextMeshProUGUI>());
        }
        for (int i = 0; i < mEntries.Count; i++)
        {
            TextMeshProUGUI entry = mEntries[i];
            if (i >= mOrder.Count)
            {
                entry.gameObject.SetActive(false);
                continue;
            }
            BaseClass c = mOrder[i];
            entry.gameObject.SetActive(true);
            entry.transform.localPosition = new Vector3(0f, -EntryHeight * i, 0f);
            entry.SetText((c == mCurrent ? "> " : "  ") + c.CharacterInfo.FirstLastName);
            Color color;
            entry.color = mHighlighted.TryGetValue(c, out color) ? color : Color.white;
        }
    }
}
