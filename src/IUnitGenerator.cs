using System.Collections.Generic;

/// <summary>
/// Callers should not assume the returned list has one unit per cell.
/// </summary>
public interface IUnitGenerator
{
	/// <summary>
	/// Creates base units from database, uses GetUnitGenerationData on each unit's base class
	/// </summary>
	List<Unit> SpawnUnits(List<Cell> cells);

	/// <summary>
	/// Creates specific encounter units from details passed in, assigned to passed in cell
	/// </summary>
	Unit SpawnUnit(BaseClass character, Cell cell, Unit unit);
}
