/// <summary>
/// Three date parts: MONTH is 0, DAY is 1, YEAR is 2.
/// </summary>
public enum CalendarDateTime
{
	MONTH,
	DAY,
	YEAR
}
