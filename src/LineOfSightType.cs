/// <summary>
/// Three line of sight modes, numbered zero to two in declared order.
/// </summary>
public enum LineOfSightType
{
	LOS_REQUIRED,
	LOS_NOT_REQUIRED,
	LOS_ONLY_FULL_BLOCKED
}
