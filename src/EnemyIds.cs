/// <summary>
/// Enemy identifiers; NONE is 0, the default value. Values follow declaration order, so inserting a
/// member mid-list shifts every later number and breaks any stored integer.
/// </summary>
public enum EnemyIds
{
	NONE,
	Skeleton,
	SkeletonArcher,
	SkeletonBrute,
	SoulConjurer,
	DeathLord,
	Necrocat,
	BountyHunter,
	Undead,
	OutlawBackstabber,
	OutlawMarksman,
	OutlawChief,
	OutlawEnforcer,
	RisenGeneral,
	HouseCommander,
	AdultHoarwulf,
	YoungHoarwulf,
	DireHoarwulf,
	RisenScourge,
	AncientWealdere,
	BuckWealdere,
	DoeWealdere,
	Warhound,
	CharionBehemoth,
	MatureCharion,
	CharionBroodling,
	OutlawBladedancer,
	NullbeastStalker,
	NullbeastPrime,
	NullbeastDisrupter,
	BrightmaneCub,
	BrightmaneHunter,
	BrightmaneKing,
	Dreadknight,
	Temptress,
	Tormentor
}
