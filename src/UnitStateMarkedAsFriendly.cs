/// <summary>
/// The unit belongs to the side whose turn it is.
/// </summary>
public class UnitStateMarkedAsFriendly : UnitState
{
    public UnitStateMarkedAsFriendly(Unit unit) : base(unit)
    {
    }

    public override void Apply()
    {
        _unit.MarkAsFriendly();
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
