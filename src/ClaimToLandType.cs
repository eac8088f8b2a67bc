/// <summary>
/// Six grounds for claiming land, numbered 0 to 5 in declaration order.
/// </summary>
public enum ClaimToLandType
{
	LAND_BELONGS_TO_KINGDOM,
	OWNING_HALF_TERRITORY_IN_KINGDOM,
	OWNING_HALF_TERRITORY_OUTSIDE_KINGDOM,
	DYNASTIC,
	RELIGIOUS,
	RESOURCES
}
