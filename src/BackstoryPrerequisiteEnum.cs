/// <summary>
/// Fourteen backstory conditions covering birthplace, war or plague timing, and class type.
/// </summary>
public enum BackstoryPrerequisiteEnum
{
	BornInSmallTown,
	BornInWild,
	BornUnknown,
	BornInLargeCity,
	BornInCapital,
	BornInTemple,
	BornInPortCity,
	DuringWar,
	NotDuringWar,
	DuringPlague,
	ClassTypeRogue,
	ClassTypeMage,
	ClassTypeMelee,
	ClassTypeNature
}
