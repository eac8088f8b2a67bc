/// <summary>
/// Three combat input phases: choose an action, choose a target, or wait.
/// </summary>
public enum CombatState
{
	CHOOSE_ACTION,
	CHOOSE_TARGET,
	WAITING
}
