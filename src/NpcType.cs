/// <summary>
/// Kinds of non-player character that random chatter is written for.
/// </summary>
public enum NpcType
{

}
