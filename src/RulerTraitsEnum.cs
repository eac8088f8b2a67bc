/// <summary>
/// Traits a ruler can have; each name matches an entry of traits.json with spaces and dashes removed.
/// </summary>
public enum RulerTraitsEnum
{
    Ambitious,
    BattlefieldLeader,
    Cautious,
    Charismatic,
    Content,
    Greedy,
    Honorable,
    Insane,
    Militant,
    Pacifist,
    Prodigy,
    Rash,
    Repulsive,
    SelfPreserving,
    Sickly,
    Skeptic,
    Strategist,
    Stubborn,
    Submissive,
    TacticallyInept,
    Thrifty,
    Treacherous,
    Tyrant
}
