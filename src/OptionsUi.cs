/*
 * Holds the options menu's highlight bar and swaps the game into the options-menu state while
 * enabled. The previous state is restored when it is disabled.
 */
using UnityEngine;

using UnityEngine.UI;


public class OptionsUi : MonoBehaviour
{
	
	private RectTransform 	mHilite;
	private int 			mCurIndex;
	private GameState		mPreviousGameState;
	
	void Start ()
	{
		mHilite = transform.Find( "OptionsMenu/Selection" ).gameObject.GetComponent<RectTransform>();
		GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
	}
	public void HiliteIndex( int index )
	{
		mCurIndex = index;
		// Each row sits 25 units below the last, starting at -63; index 2 gives -113.
		mHilite.anchoredPosition3D = new Vector3( 0, -63 - 25 * mCurIndex, 0 );
	}
	
	public void OnEnable()
	{
		mCurIndex = 0;  // use on enable to defult to first item
		mPreviousGameState = StateManager.Instance.CurrentGameState;
		StateManager.Instance.ChangeGameState(GameState.ViewOptionsMenu);	
	}
	
	public void OnDisable()
	{
		StateManager.Instance.ChangeGameState(mPreviousGameState);		
	}
}
