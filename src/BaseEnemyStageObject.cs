using UnityEngine;

/// <summary>
/// Stage object of an enemy placed in a scene or event prefab. EnemyId, set on the prefab, names
/// the enemy class that Utility.AddEnemyToObject puts on it when the fight starts.
/// </summary>
public class BaseEnemyStageObject : BaseUnitStageObject
{
	public EnemyIds EnemyId;
}
