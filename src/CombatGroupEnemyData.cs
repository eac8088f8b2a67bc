using System.Collections.Generic;

/// <summary>
/// The enemies of one encounter of a CombatGroup.
/// </summary>
public class CombatGroupEnemyData
{
    public List<EnemyIds> enemies = new List<EnemyIds>();
}
