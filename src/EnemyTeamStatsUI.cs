/*
 * Team stat list for the enemy side, with 78-unit stat boxes. After the base Awake it points the
 * list at the enemy parent path and the EnemyStats prefab, replacing any values the base set.
 */
using Pathfinding;
using UnityEngine;

public class EnemyTeamStatsUI : PlayerTeamStatsUI
{
    // Prefab Variables
    public override float PLAYER_STAT_BOX_SIZE
    {
        get
        {
            return 78;
        }
    }


    public override void Awake()
    {
        base.Awake();
        mParentTransformLocation = "Canvas/CombatUIOther/EnemyTeamStats";
        mPrefabName = "Prefabs/UI/Combat/EnemyStats.prefab";
    }
}
