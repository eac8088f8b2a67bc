/*
 * Spawns a copy of ObjectToShowHide under the UiLayer-tagged object while the pointer is over this
 * object, and destroys it on pointer exit or disable. When AllowOnlyInState is non-empty, the copy
 * appears only in a listed game state and is destroyed when the state changes to an unlisted one.
 * An empty list allows every state and skips the state subscription.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShowHideOnMouseOver : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
{
	public GameObject ObjectToShowHide = null;
	protected GameObject mLoadedObject = null;
	/// <summary>
	/// An empty array means the popup may show in any game state.
	/// </summary>
	public GameState[] AllowOnlyInState = new GameState[] { };
	protected bool SetMouseOverObjectAsChild = true;
	// Layer for full screen effect -- make sure Canvas layers match this
	protected string UiLayer = "UiTop";

	private void OnEnable()
	{
		if (AllowOnlyInState.Length > 0)
		{
			EventManager.Instance.OnGameStateChanged += StateChanged;
		}
	}

	private void OnDisable()
	{
		if (mLoadedObject != null)
		{
			Destroy(mLoadedObject);
		}
		EventManager.Instance.OnGameStateChanged -= StateChanged;
	}

	private void StateChanged(GameState oldState, GameState newState)
	{
		// check if we are no longer in a state we need to have this open
		if (mLoadedObject != null && AllowOnlyInState.Length > 0)
		{
			// Keeps the popup if the new state is listed; otherwise destroys it.
			for (int i = 0; i < AllowOnlyInState.Length; i++)
			{
				if (AllowOnlyInState[i] == newState)
				{
					return;
				}
			}
			Destroy(mLoadedObject);
		}
	}

	public virtual void OnPointerEnter(PointerEventData eventData)
	{
		bool allowedToShow = false;
		if (AllowOnlyInState.Length > 0)
		{
			for (int i = 0; i < AllowOnlyInState.Length; i++)
			{
				if (AllowOnlyInState[i] == StateManager.Instance.CurrentGameState)
				{
					allowedToShow = true;
					break;
				}
			}
		}
		else
		{
			allowedToShow = true;
		}

		if (ObjectToShowHide != null && allowedToShow)
		{
			// Any previous copy is destroyed first, so at most one copy tracked by this component
			// exists.
			if (mLoadedObject != null)
			{
				Destroy(mLoadedObject);
			}
			mLoadedObject = Instantiate(ObjectToShowHide, Vector3.zero, Quaternion.identity);
			// The prefab must carry ShowHideOnMouseOverObjBase, which is told which object it was
			// spawned from.
			mLoadedObject.GetComponent<ShowHideOnMouseOverObjBase>().MouseOverObject = this.gameObject;
			// Passing false keeps the prefab's local layout under the new parent.
			mLoadedObject.transform.SetParent(GameObject.FindGameObjectWithTag(UiLayer).transform, false);
			mLoadedObject.SetActive(true);
		}
	}
	public virtual void OnPointerExit(PointerEventData eventData)
	{
		if (mLoadedObject != null)
		{
			Destroy(mLoadedObject);
		}
	}
	public virtual void OnPointerUp(PointerEventData eventData)
	{

	}
}
