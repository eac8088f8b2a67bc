/// <summary>
/// Races a character can have; Human is the only one.
/// </summary>
public enum RaceEnum
{
	Human
}
