/// <summary>
/// Holds a fixed table of party make-up names as strings in one static array for shared lookup.
/// </summary>
public class DialogueHelperUtility
{
    public static string[] PartyMakeUpStrings =
    {
        "Any", "SameParty", "Target", "Target+RandAlly", "Target+RandGoodAlly", "Target+RandEvilAlly",
        "Target+RandFriendly", "Target+RandRival", "Target+2RandAlly", "Target+2GoodAllies",
        "2NonTargetFriendlyAllies", "2NonTargetAllies",
    };
}
