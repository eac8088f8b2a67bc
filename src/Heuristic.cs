/// <summary>
/// Picks a distance estimate: Manhattan, diagonal Manhattan, Euclidean, or none at all.
/// </summary>
public enum Heuristic
{
	Manhattan,
	DiagonalManhattan,
	Euclidean,
	None
}
