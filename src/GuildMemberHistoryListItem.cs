/*
 * Sizes a history entry to fit its text: SetDetails places the body text below the title and
 * resizes the item's height to match.
 */
using TMPro;
using UnityEngine;

public class GuildMemberHistoryListItem : MonoBehaviour {

    RectTransform RT;

    [SerializeField] TextMeshProUGUI Title;
    [SerializeField] TextMeshProUGUI Text;
	
    public virtual void Awake () {
        // Cached here, so SetDetails only works once Awake has run.
        RT = GetComponent<RectTransform>();
    }

    public void SetDetails (string title, string text) {
        Title.SetText(title);
        Text.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, Title.preferredHeight);
        Text.SetText(text);
        // The height is the text height plus 5, minus the text's y offset, then rounded. With
        // offset 0 and text height 100, this gives 105.
        RT.sizeDelta = new Vector2(RT.sizeDelta.x, Mathf.Round(-Text.GetComponent<RectTransform>().anchoredPosition.y + Text.preferredHeight + 5));
    }
}
