/*
 * Keeps codex entries in a map keyed by lowercased phrase, seeded with fixed lore entries, plus a
 * JSON-loaded CodexData of random phrasings, all behind a lazily created shared instance.
 * UpdateCodexEntry adds or extends dynamic entries, GetTopics serves the codex search, and
 * AddLinkTagsToText wraps each whole-word, case-insensitive occurrence of a known phrase in link
 * and color tags.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UnityEngine;

public class CodexDatabase
{
    private static CodexDatabase _instance = null;

    //Contains all static description codex entries
    Dictionary<string, TextLinkInfoDetails> Database = new Dictionary<string, TextLinkInfoDetails>();

    //Contins all dynamic codex entries randomly chosen to be replaced by other text
    public CodexData Variables = null;


    public CodexDatabase()
    {
        // Every key is the lowercased phrase, so lookups must lowercase their argument as well.
        TextLinkInfoDetails temp = new TextLinkInfoDetails("Lithus", "South eastern region of Caelum near the ocean.", string.Empty, string.Empty);
        Database[temp.PhraseToLink.ToLowerInvariant()] = temp;

        temp = new TextLinkInfoDetails("Kathir", "Founded by Karsil Athira in 458. It is a coastal town in the Lithus region populated primarily by farmers and fishermen.", string.Empty, string.Empty);
        Database[temp.PhraseToLink.ToLowerInvariant()] = temp;

        temp = new TextLinkInfoDetails("Spymaster", "Someone who is responsible for all matters of intrigue, subterfuge, and secrets. Usually they work for a nobleman or high ranking government officials but are sometimes employed by larger guilds.", string.Empty, string.Empty);
        Database[temp.PhraseToLink.ToLowerInvariant()] = temp;

        temp = new TextLinkInfoDetails("Viscount", "A lower ranking nobleman.", string.Empty, string.Empty);
        Database[temp.PhraseToLink.ToLowerInvariant()] = temp;

        temp = new TextLinkInfoDetails("Caelum", "The name of the known world.", string.Empty, string.Empty);
        Database[temp.PhraseToLink.ToLowerInvariant()] = temp;

        temp = new TextLinkInfoDetails("Vanguard", "A once great order of knights and leaders whom have tasked themselves with protecting Caelum from any threat. They pledge loyalty to no one Kingdom.", string.Empty, string.Empty);
        Database[temp.PhraseToLink.ToLowerInvariant()] = temp;

        temp = new TextLinkInfoDetails("Hellfire", "Every few dozen years a new Hellfire is marked with coming of the great elder Dragon. A beast so large it can blot out the sun. It is not known where it comes from only that it brings death, plague, and destruction in it's path.", string.Empty, string.Empty);
        Database[temp.PhraseToLink.ToLowerInvariant()] = temp;


        // If the file is missing or fails to parse, the exception is swallowed and construction
        // still completes, so Variables may be left null.
        try
        {
            var json = System.IO.File.ReadAllText(SystemsManager.Instance.DATA_FOLDER + "Codex/codexVariables.json");
            Variables = Newtonsoft.Json.JsonConvert.DeserializeObject<CodexData>(json);
            Variables.Init();
        }
        catch (System.Exception)
        { }
    }


    public static CodexDatabase Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CodexDatabase();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Puts up the codex screen, or gives the one already open: one codex at a time.
    /// </summary>
    public GameObject ShowCodex()
    {
        CodexManager open = Object.FindObjectOfType<CodexManager>();
        // An existing CodexManager is reused; otherwise the prefab is created under the scene
        // object named Canvas.
        return open != null ? open.gameObject : Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Codex/Codex.prefab"), GameObject.Find("Canvas").transform);
    }

    public TextLinkInfoDetails GetLinkInfo(string word)
    {
        TextLinkInfoDetails details = null;
        // Returns null for an unknown phrase; matching ignores case because keys are stored
        // lowercased.
        if (!Database.TryGetValue(word.ToLowerInvariant(), out details))
        {
            return null;
        }

        return details;
    }

    public void UpdateCodexEntry(string phrase, string newText)
    {
        UpdateCodexEntry(phrase, newText, WorldInfo.Instance.GetDateStringSimple());
    }

    /// <summary>
    /// Adds a date-stamped description to the codex database associated with the phrase
    /// </summary>
    /// <param name="phrase"></param>
    /// <param name="newText"></param>
    /// <param name="date"></param>
    public void UpdateCodexEntry(string phrase, string newText, string date)
    {
        TextLinkInfoDetails details = null;

        //Replace tags with real values
        newText = Utility.ReplaceTags(newText);

        // A phrase not yet in the codex gets a new entry built from the phrase, the text and the
        // date, and is also given the text as dynamic text; otherwise the text is appended to the
        // existing entry under the given date.
        if (!Database.TryGetValue(phrase.ToLowerInvariant(), out details))
        {
            TextLinkInfoDetails entry = new TextLinkInfoDetails(phrase, string.Empty, newText, date);
            entry.AddDynamicText(newText);
            Database[entry.PhraseToLink.ToLowerInvariant()] = entry;
        }
        else
        {
            details.AddDynamicText(newText, date);
        }
    }

    public List<TextLinkInfoDetails> GetTopics(string search)
    {
        search = search.ToLowerInvariant();
        List<TextLinkInfoDetails> results = new List<TextLinkInfoDetails>();

        // Substring match on keys, so an empty search returns every entry, and "th" matches both
        // "lithus" and "kathir".
        foreach (var item in Database)
        {
            if (item.Key.ToLowerInvariant().Contains(search))
                results.Add(item.Value);
        }

        return results;
    }

    /// <summary>
    /// Scans the input for any codex entries and embeds link tags around them
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public string AddLinkTagsToText(string input)
    {
        string output = input;

        List<Match> matches = new List<Match>();

        foreach (var item in Database)
        {
            // The word boundaries stop a phrase from matching inside a longer word, and escaping
            // makes any punctuation in the phrase literal.
            Regex rx = new Regex(@"\b" + Regex.Escape(item.Value.PhraseToLink) + @"\b", RegexOptions.IgnoreCase);

            foreach (Match match in rx.Matches(input))
            {
                matches.Add(match);
            }
        }


        // Drops nested matches so no text is tagged twice: when match i lies inside match j's span
        // and their texts contain one another, only the longer one survives. For example, with
        // entries "Lithus" and "Lithus region", in "the Lithus region" the "Lithus" match at 4
        // lies inside the one spanning 4 to 17 and is removed.
        for (int i = 0; i < matches.Count; i++)
        {
            for (int j = 0; j < matches.Count; j++)
            {
                if (i != j)
                {
                    if (matches[i].Value.Contains(matches[j].Value) || matches[j].Value.Contains(matches[i].Value))
                    {
                        if (matches[i].Index >= matches[j].Index && matches[i].Index + matches[i].Length <= matches[j].Index + matches[j].Length)
                        {
                            if (matches[i].Length > matches[j].Length)
                                matches.RemoveAt(j--);
                            else
                            {
                                // Removing i ends the inner loop, and the decrement makes the
                                // outer loop revisit the element that shifted into slot i.
                                matches.RemoveAt(i--);
                                break;
                            }
                        }
                    }
                }
            }
        }

        // Sorting by start index lets each insertion shift only later matches, so one running
        // offset is enough.
        matches.Sort(Compare);


        int offset = 0;
        for (int i = 0; i < matches.Count; i++)
        {
            // The link id is the matched text as it appears in the input, not the stored phrase,
            // so its casing can differ from the key.
            string prefix = "<link=\"" + matches[i].Value + "\"><color=" + Utility.ColorToHex(Globals.GlobalStyles.CodexLinkColor) + ">";
            output = output.Insert(matches[i].Index + offset, prefix);
            output = output.Insert(matches[i].Index + matches[i].Length + prefix.Length + offset, "</link></color>");

            // 15 is the length of the closing-tag string, so with a 30-character prefix each later
            // match moves 45 characters right.
            offset += prefix.Length + 15;
        }

        return output;
    }

    int Compare(Match a, Match b)
    {
        if (a.Index < b.Index)
            return -1;

        if (a.Index > b.Index)
            return 1;
        return 0;
    }
}
