/// <summary>
/// Which part of the world the player is in (GameSceneManager.CurrentWorldState).
/// </summary>
public enum WorldState
{
    BOOTFLOW,
    WORLD_MAP,
    TOWN,
    LOCATION,
    DUNGEON,
    DUNGEON_MAP,
    COMBAT,
    COMBAT_VIEW
}
