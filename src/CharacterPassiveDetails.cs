/// <summary>
/// A passive of an enemy class and its two counters (e.g. Volatile counts turns in VarNum up to
/// VarNum2).
/// </summary>
public class CharacterPassiveDetails
{
	public CharacterPassiveEnum Passive;
	public int VarNum;
	public int VarNum2;

	public CharacterPassiveDetails(CharacterPassiveEnum passive, int varNum, int varNum2)
	{
		Passive = passive;
		VarNum = varNum;
		VarNum2 = varNum2;
	}
}
