/// <summary>
/// Four movement directions plus None, which is last with value 4.
/// </summary>
public enum Directions
{
	Up,
	Down,
	Left,
	Right,
	None
}
