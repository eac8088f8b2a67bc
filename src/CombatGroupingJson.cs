/// <summary>
/// One entry of a Dungeons/CombatGroupings/*.json file: a named grouping with up to fifteen
/// encounters, each a list of EnemyIds names. Groups missing from the entry stay empty.
/// </summary>
public class CombatGroupingJson
{
    public string Name;
    public string[] Group0 = new string[0];
    public string[] Group1 = new string[0];
    public string[] Group2 = new string[0];
    public string[] Group3 = new string[0];
    public string[] Group4 = new string[0];
    public string[] Group5 = new string[0];
    public string[] Group6 = new string[0];
    public string[] Group7 = new string[0];
    public string[] Group8 = new string[0];
    public string[] Group9 = new string[0];
    public string[] Group10 = new string[0];
    public string[] Group11 = new string[0];
    public string[] Group12 = new string[0];
    public string[] Group13 = new string[0];
    public string[] Group14 = new string[0];
}
