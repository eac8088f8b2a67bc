/// <summary>
/// Five backstory stages in order; the trailing Total equals 5.
/// </summary>
public enum BackstoryCategoryEnum
{
	Origin,
	Family,
	ChildhoodEvent,
	YoungAdultEvent,
	AdultEvent,
	Total
}
