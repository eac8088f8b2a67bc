/// <summary>
/// Three blood amounts; the trailing COUNT equals 3, their number.
/// </summary>
public enum BLOOD_EFFECT
{
	SMALL_AMOUNT,
	MEDIUM_AMOUNT,
	LARGE_AMOUNT,
	COUNT
}
