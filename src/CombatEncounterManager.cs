using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enemy groupings read from the data files, by name. A quest names a grouping; each fight
/// takes one of its encounters at random.
/// </summary>
public class CombatEncounterManager
{
    private static CombatEncounterManager _instance;

    public static CombatEncounterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CombatEncounterManager();
            }
            return _instance;
        }
    }

    private Dictionary<string, CombatGroup> mGroups = new Dictionary<string, CombatGroup>();

    /// <summary>
    /// A grouping with a name already known replaces the earlier one.
    /// </summary>
    public void AddEncounterGroup(CombatGroup group)
    {
        mGroups[group.name] = group;
    }

    /// <summary>
    /// A random encounter of the named grouping. An unknown or empty name draws from every
    /// grouping; with no groupings at all the encounter has no enemies.
    /// </summary>
    public CombatGroupEnemyData GetEncounter(string groupName)
    {
        List<CombatGroupEnemyData> pool = new List<CombatGroupEnemyData>();
        CombatGroup group;
        if (groupName != null && mGroups.TryGetValue(groupName, out group))
        {
            pool.AddRange(group.encounters);
        }
        else
        {
            if (!string.IsNullOrEmpty(groupName))
            {
                Debug.LogWarning("No combat grouping named " + groupName + ", using any grouping");
            }
            foreach (CombatGroup g in mGroups.Values)
            {
                pool.AddRange(g.encounters);
            }
        }

        if (pool.Count == 0)
        {
            return new CombatGroupEnemyData();
        }
        CombatGroupEnemyData picked = pool[Random.Range(0, pool.Count)];
        // A copy, so the tile's battle can be emptied without touching the grouping.
        CombatGroupEnemyData result = new CombatGroupEnemyData();
        result.enemies.AddRange(picked.enemies);
        return result;
    }
}
