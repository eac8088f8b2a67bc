/// <summary>
/// How much a thing on a cell blocks line of sight. FULL is the default, so obstacles block
/// fully; units set PARTIAL.
/// </summary>
public enum ObstructionTypeEnum
{
	FULL,
	PARTIAL,
	NONE
}
