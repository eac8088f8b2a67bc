/// <summary>
/// The unit is the one being given orders.
/// </summary>
public class UnitStateMarkedAsSelected : UnitState
{
    public UnitStateMarkedAsSelected(Unit unit) : base(unit)
    {
    }

    public override void Apply()
    {
        _unit.MarkAsSelected();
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
