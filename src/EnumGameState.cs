/// <summary>
/// Game-state groups older scripts compare against: RUNNING is the state in which the player
/// has control and walks the map.
/// </summary>
public static class EnumGameState
{
    public const GameState RUNNING = GameState.PlayerControl;
}
