/*
 * Identifies one synergy bonus and carries a float value. Static tables give display text for each
 * bonus and group the bonuses into four tiers. Tier1 to Tier4 hold 8, 7, 5 and 2 bonuses. Each of
 * the 22 tiered bonuses appears in exactly one tier and has a description entry.
 */
using System.Collections.Generic;
using System;

public class SynergyBonusObject {
    /// <summary>
    /// Private setter, so only the constructor assigns the bonus kind.
    /// </summary>
    public SynergyBonuses BonusId { get; private set; }
    /// <summary>
    /// Nothing in this class reads it, and the description texts carry their own fixed numbers.
    /// </summary>
    public float value;

    /// <summary>
    /// Look up with the indexer; a bonus with no entry throws KeyNotFoundException. The
    /// ExplorationGold text takes Utility.CoinAbbrev once, at class initialization.
    /// </summary>
    public static Dictionary<SynergyBonuses, string> BonusDescriptions = new Dictionary<SynergyBonuses, string>{
        { SynergyBonuses.AvoidTraps, "+10% Chance To Avoid Traps"},
        { SynergyBonuses.AffinityBonus, "+10% Party Affinity Gains"},
        { SynergyBonuses.MaxHpUp, "+5% Max HP"},
        { SynergyBonuses.SecretFindChanceUp, "+10% Secret Find"},
        { SynergyBonuses.ExtraHealingItems, "Bonus Healing Items"},
        { SynergyBonuses.GuildLoyaltyGainUp, "+50% Guild Loyalty Gains"},
        { SynergyBonuses.ExplorationGold, "Receive 10" + Utility.CoinAbbrev+ " Per Tile Explored"},
        { SynergyBonuses.MerchantCostDown, "Merchant Costs Reduced By 10%"},
        { SynergyBonuses.SkillSpiritCostDown, "Ability Spirit Cost - 1"},
        { SynergyBonuses.CombatTimeReduced, "Time Costs From Combat Halved"},
        { SynergyBonuses.CampingTimeReduced, "Camping Takes Half Time"},
        { SynergyBonuses.EnvironmentHazardDmgDown, "Environment Hazards Deal 50% Damage"}, 
        { SynergyBonuses.MovementTimeReduced, "Movement In Dungeon Costs 25% Time"},
        { SynergyBonuses.SpiritRegenUp, "+10% Spirit Regen"},
        { SynergyBonuses.WaitingInCombatEvadeUp, "+25% To Evade When Waiting"},
        { SynergyBonuses.ScoutingTimeDown, "Scouting Time Reduced By 25%"},
        { SynergyBonuses.GoldFindUp, "+50% Gold Find"},
        { SynergyBonuses.DiscoverRandomTiles, "Show 3 Random Tiles At Start"},
        { SynergyBonuses.FirstActionInCombatCost0Spirit, "First Combat Action Costs 0 Spirit"},
        { SynergyBonuses.RestoreHpFromKills, "Every Kill Restores 5% HP"},
        { SynergyBonuses.XpIncreased, "+25% XP"},
        { SynergyBonuses.InjuriesSustainedRecoverFaster, "New Injuries Recover 25% Faster"}
    };

    public SynergyBonusObject(SynergyBonuses id) {
        BonusId = id;
    }

    /// <summary>
    /// Tiers list bonuses in the same order as the description table.
    /// </summary>
    public static SynergyBonuses[] Tier1 = new SynergyBonuses[] {
        SynergyBonuses.AvoidTraps,
        SynergyBonuses.AffinityBonus,
        SynergyBonuses.MaxHpUp,
        SynergyBonuses.SecretFindChanceUp,
        SynergyBonuses.ExtraHealingItems,
        SynergyBonuses.GuildLoyaltyGainUp,
        SynergyBonuses.ExplorationGold,
        SynergyBonuses.MerchantCostDown,
    };

    public static SynergyBonuses[] Tier2 = new SynergyBonuses[] {
        SynergyBonuses.SkillSpiritCostDown,
        SynergyBonuses.CombatTimeReduced,
        SynergyBonuses.CampingTimeReduced,
        SynergyBonuses.EnvironmentHazardDmgDown, 
        SynergyBonuses.MovementTimeReduced,
        SynergyBonuses.SpiritRegenUp,
        SynergyBonuses.WaitingInCombatEvadeUp,
    };

    public static SynergyBonuses[] Tier3 = new SynergyBonuses[] {
        SynergyBonuses.ScoutingTimeDown,
        SynergyBonuses.GoldFindUp,
        SynergyBonuses.DiscoverRandomTiles,
        SynergyBonuses.FirstActionInCombatCost0Spirit,
        SynergyBonuses.RestoreHpFromKills,
    };

    /// <summary>
    /// The smallest tier, holding two bonuses.
    /// </summary>
    public static SynergyBonuses[] Tier4 = new SynergyBonuses[] {
        SynergyBonuses.XpIncreased,
        SynergyBonuses.InjuriesSustainedRecoverFaster,
    };
}
