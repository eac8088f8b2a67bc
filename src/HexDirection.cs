/// <summary>
/// Members run clockwise from LEFT; adding 3 modulo 6 gives the opposite direction, e.g. 1 to 4.
/// </summary>
public enum HexDirection
{
	LEFT,
	UP_LEFT,
	UP_RIGHT,
	RIGHT,
	DOWN_RIGHT,
	DOWN_LEFT,
	/// <summary>
	/// This equals six, the count of real directions, and must stay last.
	/// </summary>
	TOTAL_DIRECTIONS
}
