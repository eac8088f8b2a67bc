/// <summary>
/// A passive of an enemy class and its two counters (e.g. Volatile counts turns in TurnCount up to
/// TurnLimit).
/// </summary>
public class CharacterPassiveDetails
{
	public CharacterPassiveEnum Passive;
	public int TurnCount;
	public int TurnLimit;

	public CharacterPassiveDetails(CharacterPassiveEnum passive, int varNum, int varNum2)
	{
		Passive = passive;
		TurnCount = varNum;
		TurnLimit = varNum2;
	}
}
