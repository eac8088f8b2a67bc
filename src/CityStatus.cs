/// <summary>
/// City conditions; NORMAL is 0, and Busy, declared last, is 3.
/// </summary>
public enum CityStatus
{
	NORMAL,
	REVOLTING,
	DESTROYED,
	Busy
}
