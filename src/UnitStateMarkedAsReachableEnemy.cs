/// <summary>
/// The unit can be hit by the selected skill.
/// </summary>
public class UnitStateMarkedAsReachableEnemy : UnitState
{
    public UnitStateMarkedAsReachableEnemy(Unit unit) : base(unit)
    {
    }

    public override void Apply()
    {
        _unit.MarkAsReachableEnemy();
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
