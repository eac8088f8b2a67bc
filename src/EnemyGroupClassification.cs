/// <summary>
/// Enemy group kinds; NONE comes last, so its value is 2.
/// </summary>
public enum EnemyGroupClassification
{
	SKELETON,
	HUMAN,
	NONE
}
