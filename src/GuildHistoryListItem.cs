using TMPro;
using UnityEngine;

/// <summary>
/// One note of the guild's history: its date, what happened and the renown it brought.
/// </summary>
public class GuildHistoryListItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI DateText;

    [SerializeField]
    private TextMeshProUGUI DescriptionText;

    [SerializeField]
    private TextMeshProUGUI RenownText;

    public void SetDetails(GuildHistoryNote note)
    {
        DateText.SetText(Utility.GetDateString(note.Date));
        DescriptionText.SetText(note.Description);
        RenownText.SetText(note.RenownChange == 0 ? string.Empty : (note.RenownChange > 0 ? "+" : string.Empty) + note.RenownChange + " " + Utility.RenownIcon);
    }
}
