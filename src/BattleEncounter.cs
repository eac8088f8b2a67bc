/*
 * Holds a list of enemy ids and an enabled flag that defaults to true.
 */
using System.Collections.Generic;

public class BattleEncounter
{
    public List<EnemyIds> enemyIds = new List<EnemyIds>();
    public bool battleEnabled = true;
}
