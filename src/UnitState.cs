using UnityEngine;

/// <summary>
/// UnitState state.
/// 
/// This is an abstract class that is used to determine how units appear in a given game state
/// Examples include Highlighted States, Hovering States, and Stasis States
/// </summary>
public abstract class UnitState
{
    protected Unit _unit;
    /// <summary>
    /// Each state is bound to one unit. Unit.SetState asks the current state to make the transition
    /// to the next one.
    /// </summary>
    public UnitState( Unit unit )
    {
        _unit = unit;
    }

    /// <summary>
    /// Applies the unit state's behaviors.
    /// </summary>
    public abstract void Apply();

    /// <summary>
    /// Makes a transition to a different or new state if the unit changes states during the game
    /// </summary>
    /// <param name="state">State.</param>
    public abstract void MakeTransition(UnitState state);
}
