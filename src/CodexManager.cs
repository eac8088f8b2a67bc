/*
 * Drives the codex window: the search field lists matching topics as links, clicking a topic shows
 * its text and lists the dates of its updates as links, and clicking a date shows the entry's text
 * for that date. The chosen entry is kept in CurrentTextLinkInfoDetails, which date clicks read.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class CodexManager : MonoBehaviour, IPointerClickHandler
{
    //UI Stuff
    public TextMeshProUGUI SearchResultsText;
    public TextMeshProUGUI TopicText;
    public TextMeshProUGUI EntryText;
    public TextMeshProUGUI EntryYearText;
    public TMP_InputField SearchFieldText;

    //Active information for the UI
    TextLinkInfoDetails CurrentTextLinkInfoDetails;

    public void Awake()
    {
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        // Fills the result list at once; with an empty field every topic is listed, since
        // GetTopics matches any key on an empty search.
        OnSearchFieldTextChange();
    }

    public void SetCurrentEntry(string entry)
    {
        CurrentTextLinkInfoDetails = CodexDatabase.Instance.GetLinkInfo(entry);
        UpdateEntryText(CurrentTextLinkInfoDetails);
    }

    public void OnClose()
    {
        Destroy(this.gameObject);

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        //Search results are clickable
        int index = TMP_TextUtilities.FindIntersectingLink(SearchResultsText, TioInputManager.Instance.CursorPosition, CameraAnimManager.GetCamera());

        // Result links are tried first; the date links are checked only when the click missed
        // them.
        if (index != -1)
        {
            TMP_LinkInfo info = SearchResultsText.textInfo.linkInfo[index];

            // The link id is the topic phrase, looked up again case-insensitively.
            UpdateEntryText(CodexDatabase.Instance.GetLinkInfo(info.GetLinkText()));

        }
        else //The year associated with a dynamically generated description in the codex
        {
            index = TMP_TextUtilities.FindIntersectingLink(EntryYearText, TioInputManager.Instance.CursorPosition, CameraAnimManager.GetCamera());
            if (index != -1)
            {
                TMP_LinkInfo info = EntryYearText.textInfo.linkInfo[index];
                UpdateEntryText(info.GetLinkText());
            }
        }
    }


    void UpdateEntryText(string date)
    {
        // Does nothing until a topic has been chosen, because date links belong to the current
        // entry.
        if (CurrentTextLinkInfoDetails != null)
            EntryText.SetText(CurrentTextLinkInfoDetails.GetText(date));
    }

    void UpdateEntryText(TextLinkInfoDetails entry)
    {
        CurrentTextLinkInfoDetails = entry;

        TopicText.SetText(entry.PhraseToLink);
        EntryText.SetText(entry.GetText());


        //Update Year entries if they exist
        string text = string.Empty;
        var updates = entry.GetEntryUpdates();
        for (int i = 0; i < updates.Count; i++)
        {
            //Only add in non empty year links
            if (updates[i].DateOfEntry != string.Empty)
                text += "<link=" + updates[i].DateOfEntry + ">" + updates[i].DateOfEntry + "</link>\n";
        }
        EntryYearText.SetText(text);
    }


    public void OnSearchFieldTextChange()
    {
        var texts = CodexDatabase.Instance.GetTopics(SearchFieldText.text);
        string results = string.Empty;

        for (int i = 0; i < texts.Count; i++)
        {
            results += "<link=" + texts[i].PhraseToLink + ">" + texts[i].PhraseToLink + "</link>\n";
        }
        SearchResultsText.SetText(results);
    }
}
