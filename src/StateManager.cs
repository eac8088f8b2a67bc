/*
 * Lazily created singleton holding the current GameState. The constructor sets PlayerControl over
 * the field's MainMenu default, and InitializeState resets it to MainMenu. ChangeGameState ignores
 * a request for the state already held and every change once ShuttingDown is reached. Otherwise it
 * logs the change and raises EventManager's state-changed event with the old and new states.
 */
using UnityEngine;

public class StateManager {
	private static StateManager _instance;

    private GameState mCurrentGameState = GameState.MainMenu;

    public StateManager() {
        mCurrentGameState = GameState.PlayerControl;
    }

	public static StateManager Instance {
		get {
			if (_instance == null) {
                _instance = new StateManager ();
			}
			return _instance;
		}
	}

    public GameState CurrentGameState
    {
        get
        {
            return mCurrentGameState;
        }
    }

	public void InitializeState() {
		mCurrentGameState = GameState.MainMenu;
	}

	public void ChangeGameState ( GameState state )
	{
        if (mCurrentGameState != state && mCurrentGameState != GameState.ShuttingDown )
        {
            GameState oldState = mCurrentGameState;
            Debug.Log("Changing our old game state from " + mCurrentGameState + " -> " + state);
            mCurrentGameState = state;
            EventManager.Instance.TriggerGameStateChanged(oldState, mCurrentGameState);
        }
	}
}
