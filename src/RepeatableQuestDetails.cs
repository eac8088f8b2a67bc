using System.Collections.Generic;

/// <summary>
/// How a quest template repeats in hub towns, from the dialogue variable $RepeatableDetails:
/// the requirement part (which rulers or kingdoms may offer it) and the drive type, which names
/// the kind of repeatable quest. A template made without details is not repeatable.
/// </summary>
public class RepeatableQuestDetails
{
    public RepeatableQuestDetails()
    {
        IsRepeatable = false;
    }

    public RepeatableQuestDetails(string[] requires, string driveType)
    {
        IsRepeatable = true;
        Requires = new List<string>(requires);
        DriveType = driveType.Trim();

        // The drive type names the kind; any requirement naming a variant picks it, else Common.
        Type = Utility.GetEnumFromString<RepeatableQuestType>(DriveType);
        Variant = RepeatableQuestVariant.Common;
        for (int i = 0; i < Requires.Count; i++)
        {
            RepeatableQuestVariant variant;
            if (System.Enum.TryParse(Requires[i].Trim(), true, out variant))
            {
                Variant = variant;
            }
        }
    }

    public bool IsRepeatable { get; private set; }

    public List<string> Requires = new List<string>();

    public string DriveType = string.Empty;

    public RepeatableQuestType Type;

    public RepeatableQuestVariant Variant;
}
