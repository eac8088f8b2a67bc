/// <summary>
/// A Resist that also records rounds, with TotalRounds defaulting to 1.
/// </summary>
public class TempResist : Resist
{
	public TempResist(ResistType type, float amount, int numRounds)
	{
		Type = type;
		Amount = amount;
		TotalRounds = numRounds;
	}

	public int CurrentRound;

	public int TotalRounds = 1;
}
