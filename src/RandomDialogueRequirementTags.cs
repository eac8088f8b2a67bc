/// <summary>
/// Tags a dynamic dialogue can require of its speaker or of the moment it fires.
/// </summary>
public enum RandomDialogueRequirementTags
{
    REQUIRES_LOW_HEALTH,
    RANDOM_CHANCE_1_PERCENT,
    RANDOM_CHANCE_5_PERCENT,
    RANDOM_CHANCE_10_PERCENT,
    RANDOM_CHANCE_25_PERCENT,
    RANDOM_CHANCE_50_PERCENT,
    RANDOM_CHANCE_75_PERCENT,
    IS_RESTING,
    IS_NOT_RESTING
}
