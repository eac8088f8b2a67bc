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
	// Other spellings the code uses for the same directions.
	RIGHT_UP = UP_RIGHT,
	NE = UP_RIGHT,
	W = LEFT,
	RIGHT_DOWN = DOWN_RIGHT,
	LEFT_UP = UP_LEFT,
	LEFT_DOWN = DOWN_LEFT,
	/// <summary>
	/// This equals six, the count of real directions, and must stay last.
	/// </summary>
	TOTAL_DIRECTIONS
}
