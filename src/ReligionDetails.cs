using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// The numeric values are not in declaration order; Random.Range(0, 4) in CreateRulerPerson relies
/// on them covering 0 to 3.
/// </summary>
public enum ReligiousDevotionStatus { Apostate = 0, Fanatic = 3, Pious = 2, Regular = 1 }
//Apostate = Did not practice the faith growing up, now Regular
//Fanatic = The Religion gives a bonus to supporting if they have same religion
//Pious = Practiced since childhood, but by the time you are an adult you are only Regular
//Regular = practices the faith as an adult. 

public class ReligionDetails
{
    public string ReligionName;
    public float SupportForReligion;
    public ReligiousDevotionStatus DevotionToReligion;
    public bool IsEnforced = true;
}

/// <summary>
/// One religion's settings, as read from religions.json.
/// </summary>
public class ReligionStats
{
    public string Name;
    public string Description;
    public float Aggression; //Probability to gain 1 point in warfare
    public string DietyName;
    public string DietyDescription;
    public string[] OtherReligionRelationship; //[Name:#, Name:#, Name:#]

    public int YearFounded;  //The year the religion started getting practiced.

    public string[] TraitsForReligiousPeople;
    public bool AllowExecutions;
    public bool AllowGayMarriage;
    public bool AllowDivorce;
    public bool AllowWomenBishops;
    public bool AllowMenBishops;

    public float Tithe; //How much it is tithed 
}
