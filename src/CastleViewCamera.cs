/*
 * Lets the player drag-pan a UI panel. The pointer down and up handlers toggle a flag. While that
 * flag is set, Update translates the panel by the mouse deltas. It then clamps the panel's
 * anchored position to bounds derived from the screen size and the canvas scale.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

internal class CastleViewCamera : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IEventSystemHandler
{
	private float CAMERA_X_MAX = 1920f;
	
	private float CAMERA_Y_MAX = 1138f;

	private bool mIsMouseDown;

	// Use this for initialization
	public void Start()
	{
		PartyManager.Instance.GetCurrentParty();
	}


	// Update is called once per frame
	public void Update()
	{
		if (StateManager.Instance.CurrentGameState == GameState.PlayerControl)
		{
			if (mIsMouseDown)
			{
				RectTransform panel = GetComponent<RectTransform>();

				// Dragging pans at 15 times the mouse axis delta, only while the pointer is held
				// and the game state is PlayerControl.
				float x = 15.0f * Input.GetAxis("Mouse X");
				float y = 15.0f * Input.GetAxis("Mouse Y");

				panel.transform.Translate(x, y, 0f);

				Canvas canvas = GetComponentInParent<Canvas>();
				// Without a parent Canvas, the scale factor defaults to 1.
				float scale = canvas != null ? canvas.scaleFactor : 1f;
				// Bounds are in canvas units. At a screen height of 1080 and scale 1, maxY = 1138
				// - 1080 = 58. A screen taller than 1138 gives 0.
				float maxY = Mathf.Max(0f, CAMERA_Y_MAX - Screen.height / scale);
				// The panel may only slide left. At a width of 1280 and scale 1, minX = 1280 -
				// 1920 = -640, so x stays within [-640, 0].
				float minX = Mathf.Min(0f, Screen.width / scale - CAMERA_X_MAX);

				//bounds
				if (panel.anchoredPosition.y < 0f)
				{
					panel.anchoredPosition = new Vector3(panel.anchoredPosition.x, 0f, 0f);
				}
				else if (panel.anchoredPosition.y > maxY)
				{
					panel.anchoredPosition = new Vector3(panel.anchoredPosition.x, maxY, 0f);
				}

				if (panel.anchoredPosition.x > 0f)
				{
					panel.anchoredPosition = new Vector3(0f, panel.anchoredPosition.y, 0f);
				}
				else if (panel.anchoredPosition.x < minX)
				{
					panel.anchoredPosition = new Vector3(minX, panel.anchoredPosition.y, 0f);
				}
			}
		}
	}

	private void FixedUpdate()
	{
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		mIsMouseDown = false;
	}
	public void OnPointerDown(PointerEventData eventData)
	{

		mIsMouseDown = true;

	}

	public void StartQuestButtonDebug()
	{
		ConversationManager.Instance.StartQuestDialogue(QuestEngine.Instance.GetQuestById(QuestEngine.DEBUG_QUEST_ID));
	}
}
