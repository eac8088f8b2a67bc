/// <summary>
/// Three cursor looks: HAND is 0, BOOT is 1, HOVER is 2.
/// </summary>
public enum CursorType
{
	HAND,
	BOOT,
	HOVER
}
