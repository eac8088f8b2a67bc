/// <summary>
/// Two places a character can be: the party or the infirmary.
/// </summary>
public enum PlayerLocation
{
	PARTY,
	INFIRMARY
}
