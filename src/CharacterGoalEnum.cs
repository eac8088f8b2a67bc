/// <summary>
/// Six character goals plus None, which comes last with value 6.
/// </summary>
public enum CharacterGoalEnum
{
	LoyaltyQuest,
	BecomeWealthy,
	FindLove,
	LiveToGrowOld,
	SeeTheWorld,
	BattleExpert,
	None
}
