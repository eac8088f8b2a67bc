/// <summary>
/// Which part of the world the player is in (GameSceneManager.CurrentWorldState). The dungeon is
/// state 0: ScriptedEventTextChoice shows party reactions only in world state 0.
/// </summary>
public enum WorldState
{
    DUNGEON,
    BOOTFLOW,
    WORLD_MAP,
    TOWN,
    DUNGEON_MAP,
    COMBAT,
    COMBAT_VIEW
}
