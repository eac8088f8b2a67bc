/// <summary>
/// Translates a FocusSpiritChangeAction into whole-number changes to focus and to spirit, using two
/// parallel switch tables that callers query separately. A shared object is available through
/// Instance, which creates it on first use. The tables hold no state, so the two methods can be
/// called in any order. Gains are positive and losses negative, and only the resting spirit amount
/// is random.
/// </summary>
public class FocusAndSpiritGenAmouts
{
   	/// <summary>
   	/// Only the Instance getter assigns this; building an object with the public constructor leaves
   	/// it untouched.
   	/// </summary>
   	private static FocusAndSpiritGenAmouts _instance;
	
	public FocusAndSpiritGenAmouts() { }
	
	/// <summary>
	/// Turns true once Instance has been read, not when the class is created directly with new.
	/// </summary>
	public static bool isActive { get { return _instance != null; } }

	public static FocusAndSpiritGenAmouts Instance {
		get {
			// The first access creates the object, and every later access returns that same one.
			if( _instance == null )
				_instance = new FocusAndSpiritGenAmouts();
			return _instance;
		}
	}
	
	/// <summary>
	/// Returns a fixed focus change for the action. For example, PASS_TURN gives +4 and DEATH gives
	/// -5, so repeated calls for one action give the same value.
	/// </summary>
	public int GetFocusFromAction(FocusSpiritChangeAction action)
	{
		switch(action)
		{
		case FocusSpiritChangeAction.RESTING:
			return 20;
		case FocusSpiritChangeAction.WINNING_BATTLE:
			return 5;
		case FocusSpiritChangeAction.REGAIN_CONSCIOUSNESS:
			return 1;
		case FocusSpiritChangeAction.MADE_KILLING_BLOW:
			return 1;
		case FocusSpiritChangeAction.GOT_CRITICAL_HIT:
			return 0;
		case FocusSpiritChangeAction.PASS_TURN:
			return 4;
		case FocusSpiritChangeAction.NORMAL_ATTACK:
			return 2;
		case FocusSpiritChangeAction.EXPLORE_BONUS:
			return 1;
		case FocusSpiritChangeAction.POSITIVE_PARTY_INTERACTION:
			return 1;
		case FocusSpiritChangeAction.HEAL_RECEIVED:
			return 1;
		case FocusSpiritChangeAction.CONDITION_REMOVED:
			return 0;
		case FocusSpiritChangeAction.DODGE_ATTACK:
			return 1;
		case FocusSpiritChangeAction.MOVING_TO_BACK_ROW_IN_COMBAT:
			return 0;
		case FocusSpiritChangeAction.USING_ABILITY:
			return 0;
		case FocusSpiritChangeAction.DEATH:
			return -5;
		case FocusSpiritChangeAction.RUNNING_AWAY_FROM_BATTLE:
			return -5;
		case FocusSpiritChangeAction.FALLING_UNCONSCIOUS:
			return -5;
		case FocusSpiritChangeAction.RECEIVED_CRITICAL_HIT:
			return 0;
		case FocusSpiritChangeAction.BEING_PULLED_FROM_BACK_TO_FRONT:
			return 0;
		case FocusSpiritChangeAction.INJURY_RECEIVED:
			return -1;
		case FocusSpiritChangeAction.PET_KILLED:
			return 0;
		case FocusSpiritChangeAction.CHANNEL_INTERRUPTED:
			return 0;
		case FocusSpiritChangeAction.DUNGEON_INTERACTION_REQ_SPIRIT:
			return 0;
		case FocusSpiritChangeAction.TRAP_DAMAGE:
			return 0;
		case FocusSpiritChangeAction.NEGATIVE_PARTY_INTERACTION:
			return 0;
		case FocusSpiritChangeAction.COUGHT_DISEASE:
			return 0;
		case FocusSpiritChangeAction.ABILITY_MISSED:
			return 0;
		// Actions without a case here leave focus unchanged, the same as the explicit zero entries
		// above.
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// The spirit counterpart of the focus table, with mostly larger magnitudes. For example,
	/// NORMAL_ATTACK gives 20 spirit but only 2 focus.
	/// </summary>
	public int GetSpiritFromAction(FocusSpiritChangeAction action)
	{
		switch(action)
		{
		case FocusSpiritChangeAction.RESTING:
			// Unity's integer Random.Range excludes its upper bound, so resting yields 15 to 25
			// inclusive and can differ from call to call.
			return UnityEngine.Random.Range(15, 26); 
		case FocusSpiritChangeAction.WINNING_BATTLE:
			return 10;
		case FocusSpiritChangeAction.REGAIN_CONSCIOUSNESS:
			return 15;
		case FocusSpiritChangeAction.MADE_KILLING_BLOW:
			return 2;
		case FocusSpiritChangeAction.GOT_CRITICAL_HIT:
			return 2;
		case FocusSpiritChangeAction.PASS_TURN:
			return 10;
		case FocusSpiritChangeAction.NORMAL_ATTACK:
			return 20;
		case FocusSpiritChangeAction.EXPLORE_BONUS:
			return 5;
		case FocusSpiritChangeAction.POSITIVE_PARTY_INTERACTION:
			return 3;
		case FocusSpiritChangeAction.HEAL_RECEIVED:
			return 3;
		case FocusSpiritChangeAction.CONDITION_REMOVED:
			return 0;
		case FocusSpiritChangeAction.DODGE_ATTACK:
			return 5;
		case FocusSpiritChangeAction.MOVING_TO_BACK_ROW_IN_COMBAT:
			return 5;
		case FocusSpiritChangeAction.USING_ABILITY:
			return 0;
		case FocusSpiritChangeAction.DEATH:
			return -50;
		case FocusSpiritChangeAction.RUNNING_AWAY_FROM_BATTLE:
			return -20;
		case FocusSpiritChangeAction.FALLING_UNCONSCIOUS:
			return -10;
		case FocusSpiritChangeAction.RECEIVED_CRITICAL_HIT:
			return -5;
		case FocusSpiritChangeAction.BEING_PULLED_FROM_BACK_TO_FRONT:
			return -5;
		case FocusSpiritChangeAction.INJURY_RECEIVED:
			return -10;
		case FocusSpiritChangeAction.PET_KILLED:
			return -10;
		case FocusSpiritChangeAction.CHANNEL_INTERRUPTED:
			return -5;
		case FocusSpiritChangeAction.DUNGEON_INTERACTION_REQ_SPIRIT:
			return -5;
		case FocusSpiritChangeAction.TRAP_DAMAGE:
			return -5;
		case FocusSpiritChangeAction.NEGATIVE_PARTY_INTERACTION:
			return -5;
		case FocusSpiritChangeAction.COUGHT_DISEASE:
			return -5;
		case FocusSpiritChangeAction.ABILITY_MISSED:
			return -5;
		// Unlisted actions change spirit by 0.
		default:
			return 0;
		}
	}
}
