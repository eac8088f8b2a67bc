/// <summary>
/// Plain look: all unit marks are removed.
/// </summary>
public class UnitStateNormal : UnitState
{
    public UnitStateNormal(Unit unit) : base(unit)
    {
    }

    public override void Apply()
    {
        _unit.UnMark();
    }

    /// <summary>
    /// The new state is applied and becomes the unit's state.
    /// </summary>
    public override void MakeTransition(UnitState state)
    {
        state.Apply();
        _unit.UnitState = state;
    }
}
