/// <summary>
/// A character's rank in the guild, from Novice up to Master.
/// </summary>
public class CharacterRank
{
	public CharacterRankEnum Rank { get; private set; }

	public CharacterRank()
	{
		Rank = CharacterRankEnum.Novice;
	}

	public string RankLabel
	{
		get
		{
			switch (Rank)
			{
				case CharacterRankEnum.Novice:
					return "Novice";
				case CharacterRankEnum.Rookie:
					return "Rookie";
				case CharacterRankEnum.Verteran:
					return "Veteran";
				case CharacterRankEnum.Master:
					return "Master";
				default:
					return string.Empty;
			}
		}
	}

	/// <summary>
	/// Moves up one rank; Master is the last.
	/// </summary>
	public void AdvanceRank()
	{
		if (Rank < CharacterRankEnum.Master)
		{
			Rank++;
		}
	}
}
