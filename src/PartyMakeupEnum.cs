/// <summary>
/// Which party members a dynamic dialogue needs to take part in it.
/// </summary>
public enum PartyMakeupEnum
{
    ANY,
    SAME_PARTY,
    TARGET,
    TARGET_AND_RAND_HATED_ALLY,
    TARGET_AND_RAND_ALLY,
    TWO_NON_TARGET_RAND_FRIENDLY_ALLY,
    TWO_NON_TARGET_RAND_ALLY
}
