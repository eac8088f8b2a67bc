/// <summary>
/// Steps of resting in a dungeon: waiting to start, choosing how long, then simulating the rest.
/// </summary>
public enum RestingState
{
    WAITING,
    CHOOSE_LENGTH,
    SIMMING
}
