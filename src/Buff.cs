/// <summary>
/// Timed effect contract: applied to a unit, later undone, and cloneable.
/// </summary>
public interface Buff
{
	int Duration
	{
		get;
		set;
	}

	void Apply(Unit unit);

	void Undo(Unit unit);

	Buff Clone();
}
