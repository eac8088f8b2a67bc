/// <summary>
/// Party synergy bonuses, in the order SynergyBonusObject lists their texts.
/// </summary>
public enum SynergyBonuses
{
	AvoidTraps,
	AffinityBonus,
	MaxHpUp,
	SecretFindChanceUp,
	ExtraHealingItems,
	GuildLoyaltyGainUp,
	ExplorationGold,
	MerchantCostDown,
	SkillSpiritCostDown,
	CombatTimeReduced,
	CampingTimeReduced,
	EnvironmentHazardDmgDown,
	MovementTimeReduced,
	SpiritRegenUp,
	WaitingInCombatEvadeUp,
	ScoutingTimeDown,
	GoldFindUp,
	DiscoverRandomTiles,
	FirstActionInCombatCost0Spirit,
	RestoreHpFromKills,
	XpIncreased,
	InjuriesSustainedRecoverFaster
}
