/// <summary>
/// Three enemy roles: RANGED is 0, MELEE is 1, HEALER is 2.
/// </summary>
public enum EnemyType
{
	RANGED,
	MELEE,
	HEALER
}
