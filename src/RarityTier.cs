/// <summary>
/// Two rarity tiers, Common and Rare, in that order.
/// </summary>
public enum RarityTier
{
	Common,
	Rare
}
