using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One council seat on the council tab: the member's name, stats and current task, and the two
/// task buttons the council screen wires to that seat's tasks (and hides once a task is given).
/// </summary>
public class GuildCouncilUiComponent : MonoBehaviour
{
    public TextMeshProUGUI NameText;

    public TextMeshProUGUI StatsText;

    public TextMeshProUGUI TaskText;

    public Button TaskButton1;

    public Button TaskButton2;

    /// <summary>
    /// Shows the member in the seat; an empty seat clears the texts.
    /// </summary>
    public void UpdateInfo(GuildCouncilMemberBase member)
    {
        SetText(NameText, member == null ? string.Empty : member.FirstLastName);
        SetText(StatsText, member == null ? string.Empty : member.GetStatsDescriptionTextForCouncilScreen());
        SetText(TaskText, member == null ? string.Empty : member.GetCurrentTaskInfo());
    }

    private void SetText(TextMeshProUGUI text, string value)
    {
        if (text != null)
        {
            text.SetText(value);
        }
    }
}
