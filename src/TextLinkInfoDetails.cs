using System.Collections.Generic;

/// <summary>
/// One codex entry: the phrase that links to it, its fixed description and the texts added to it
/// over the game, each with the date it was written (a text added without a date gets the entry's own date).
/// </summary>
public class TextLinkInfoDetails
{
    /// <summary>
    /// A dated text added to an entry.
    /// </summary>
    public class EntryUpdate
    {
        public string Text;
        public string DateOfEntry;
    }

    public TextLinkInfoDetails(string phraseToLink, string description, string dynamicText, string dateOfEntry)
    {
        PhraseToLink = phraseToLink;
        Description = description;
        // The caller adds the first text itself (CodexDatabase.UpdateCodexEntry), so only its date is kept here.
        mDateOfEntry = dateOfEntry;
    }

    private string mDateOfEntry;

    public string PhraseToLink { get; private set; }

    public string Description { get; private set; }

    private List<EntryUpdate> mEntryUpdates = new List<EntryUpdate>();

    public void AddDynamicText(string text)
    {
        AddDynamicText(text, mDateOfEntry);
    }

    public void AddDynamicText(string text, string date)
    {
        mEntryUpdates.Add(new EntryUpdate { Text = text, DateOfEntry = date });
    }

    public IList<EntryUpdate> GetEntryUpdates()
    {
        return mEntryUpdates.AsReadOnly();
    }

    /// <summary>
    /// The description followed by every added text, each on its own paragraph.
    /// </summary>
    public string GetText()
    {
        string text = Description;
        for (int i = 0; i < mEntryUpdates.Count; i++)
        {
            if (text != string.Empty)
            {
                text += "\n\n";
            }
            text += mEntryUpdates[i].Text;
        }
        return text;
    }

    /// <summary>
    /// The texts written on the given date; the whole entry if none was.
    /// </summary>
    public string GetText(string date)
    {
        string text = string.Empty;
        for (int i = 0; i < mEntryUpdates.Count; i++)
        {
            if (mEntryUpdates[i].DateOfEntry == date)
            {
                if (text != string.Empty)
                {
                    text += "\n\n";
                }
                text += mEntryUpdates[i].Text;
            }
        }
        return text == string.Empty ? GetText() : text;
    }
}
