/// <summary>
/// Four flags, numbered 0 to 3, each naming a locked outcome.
/// </summary>
public enum AiLogicFrozenEnum
{
	RulerCannotDie,
	HouseCannotLoseLand,
	HouseCannotBecomeInvolvedInWar,
	ReligionLocked
}
