/// <summary>
/// Named integer constants; three members share the value 50, so they compare equal.
/// </summary>
public enum AI_USEFULLNESS_DEFINES
{
	ATTACK_OF_OPPORTUNITY = 110,
	POTENTIAL_ATTACK_POSITION = 50,
	DISTANCE_TO_ENEMY_CELL_BONUS = 20,
	BAD_SPOT = 50,
	BUFF_ALLY_IN_RANGE = 50
}
