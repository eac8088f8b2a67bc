/// <summary>
/// Four council seats, numbered 0 (HandOfKing) to 3 (MasterOfCoin) in order.
/// </summary>
public enum CouncilPositions
{
	HandOfKing,
	ReligiousLeader,
	EspionageMaster,
	MasterOfCoin
}
