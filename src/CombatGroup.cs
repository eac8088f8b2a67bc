using System.Collections.Generic;

/// <summary>
/// A named set of enemy encounters, read from a combat grouping file.
/// </summary>
public class CombatGroup
{
    public string name;
    public List<CombatGroupEnemyData> encounters = new List<CombatGroupEnemyData>();
}
