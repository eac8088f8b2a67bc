/// <summary>
/// Kinds of secret a dungeon event can hide; random picks one of the others.
/// </summary>
public enum SecretTypeEnum
{
    consumables,
    enemyEncounter,
    equipment,
    miscItems,
    random
}
