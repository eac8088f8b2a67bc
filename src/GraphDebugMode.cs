/// <summary>
/// Seven graph debug display modes, numbered 0 (Areas) to 6 (Tags).
/// </summary>
public enum GraphDebugMode
{
	Areas,
	G,
	H,
	F,
	Penalty,
	Connections,
	Tags
}
