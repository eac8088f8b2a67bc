/*
 * Holds plain data containers, most with only public fields and no behavior of their own. Two
 * types carry logic: PortraitDataObject picks a random sprite from the list stored for a portrait
 * layer, and CouncilSuggestion builds itself from a CouncilSuggestionJson, turning that object's
 * string Type into a GuildReportStatus value and copying its other fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PortraitDataObject
{
    public Dictionary<PortraitLayerEnum, List<Sprite>> Images = new Dictionary<PortraitLayerEnum, List<Sprite>>();
    public Sprite GetRandomItem(PortraitLayerEnum layer)
    {
        // The integer overload of Random.Range excludes its upper bound, so the index falls in
        // 0..Count-1. A layer with no key throws KeyNotFoundException. An empty list gives
        // Range(0, 0), which returns 0, and indexing at 0 then throws.
        return Images[layer][UnityEngine.Random.Range(0, Images[layer].Count)];
    }
}
public class MerchantJsonObject
{
    public string[] Tags;
    public string[] Items;
}

public class GameOptionsJsonObject
{
    public string System;
}

public class RecruitmentJsonObject
{
    public int[] Salary;
    public int[] Duration;
    public int[] Bonus;

    public float SalaryValuePointAssignment;
    public float DurationValuePointAssignment;
}
public class DynamicDialogueJsonObject
{
    public string UniqueName = string.Empty;
    public string Catalyst;
    public string Trigger;
    public string MetaData = string.Empty;
    public string QuestName = string.Empty;
    public string[] Text;
    public int AutoAdvanceTime = 3;
    /// <summary>
    /// These -1 values, and the other initializers in this class, stay in place whenever an
    /// instance is created without these fields being set.
    /// </summary>
    public int DaysUntilRepeat = -1;
    public int DaysUntilExpiration = -1;
    public int DayDelayForTrigger = -1;
    public int Priority = 1;
    public bool ClearQueueOnFinish = true;
    public string[] ClassReq = new string[0];
    public string ToolTip = string.Empty;
    public string PartyMakeupReq;
    public string TargetPersonality;
    public string OtherPersonality;
    public bool FireImmediately;
    public bool CurrentGuildMembersOnly;




}
public class GuildCouncilBattlemasterJson
{
    public string Description;
    public string Sex;
    public int[] Levels;
}

public class GuildCouncilEmissaryJson
{
    public string Description;
    public string Sex;
    public int[] Levels;

}

public class GuildCouncilSpymasterJson
{
    public string Description;
    public string Sex;
    public int[] Levels;
}
public class CouncilSuggestionJson
{
    public string Type;
    public int DelayUntilRepeat;
    public string Text;

}

public class CouncilSuggestion
{
    public GuildReportStatus Type;
    public int DelayUntilRepeat;
    /// <summary>
    /// The constructor never assigns this, so it starts at 0.
    /// </summary>
    public int NextDayAvailable;
    public string Text;

    public CouncilSuggestion(CouncilSuggestionJson c)
    {
        // The string must name a GuildReportStatus member for the conversion to produce a
        // meaningful value.
        Type = Utility.GetEnumFromString<GuildReportStatus>(c.Type);
        DelayUntilRepeat = c.DelayUntilRepeat;
        Text = c.Text;
    }
}

public class DynamicArt
{
    public Sprite Art;
    public string Name;
}

public class MissionLocationArtJson
{
    public string[] Regions;
    public string Id;
    public string Type;
    public string Image;
}

public class MissionLocationArt
{
    public DynamicArt Art;
    public MissionLocationEnum Type;
    public string Id;
    public string[] Regions;
}

public class CharacterConfigJson
{
    public int STR;
    public int DEX;
    public int INT;
    public int CHA;
    public int CON;
    public int WIS;
    public int SPD;
    public int Move;
    public string[] Resists;
    public string[] Immunities;
    public string[] Vulnerabilities;
    /// <summary>
    /// These lists start empty and are separate from the string arrays above. Nothing in this class
    /// fills them from Resists, Immunities or Vulnerabilities.
    /// </summary>
    public List<ResistType> ResistEnums = new List<ResistType>();
    public List<ResistType> ImmunitieEnums = new List<ResistType>();
    public List<ResistType> VulnerabilitiesEnums = new List<ResistType>();
}

public class CharacterPortraitObjectJson
{
    public string Layer;
    public string[] CompatibleBase;
    public string[] Tags;


}

public class TimePartyModifier
{
    public string Mod;
    public string Image;
    public TimePartyModEnum ModEnum;
    public int[] TiersAvailable;
    public float Weight;
    public int IsPositive;
    public string Description;
    public string Name;
    public string PlainText;

}
