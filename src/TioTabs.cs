/*
 * Shows the previous/next tab hints and marks the selected tab. Each child Button has a child
 * named "Selected", shown only for the button at the selected index.
 */
using UnityEngine;

public class TioTabs : MonoBehaviour
{
	[SerializeField]
	private UiHintObject LeftHint;
	[SerializeField]
	private UiHintObject RightHint;
	/// <summary>
	/// -1 selects no tab, so Awake hides every button's marker.
	/// </summary>
	int CurTab = -1;

	public TioTabs()
	{
	}
	
	public void Awake()
	{
		LeftHint.SetHint(TioInputAction.PREV_TAB, string.Empty);
		RightHint.SetHint(TioInputAction.NEXT_TAB, string.Empty);
		
		UnityEngine.UI.Button[] buttons = transform.GetComponentsInChildren<UnityEngine.UI.Button>();
		for(int i=0; i<buttons.Length; ++i)
		{
			var button = buttons[i];
			if(CurTab != i)
			{
				button.transform.Find("Selected").gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The index counts buttons in GetComponentsInChildren order; an index outside that range hides
	/// every marker.
	/// </summary>
	public void SetTabSelected(int index)
	{
		CurTab = index;
		UnityEngine.UI.Button[] buttons = transform.GetComponentsInChildren<UnityEngine.UI.Button>();
		for(int i=0; i<buttons.Length; ++i)
		{
			UnityEngine.UI.Button button = buttons[i];

			if(i != index)
			{
				button.transform.Find("Selected").gameObject.SetActive(false);
			}
			else
			{
				button.transform.Find("Selected").gameObject.SetActive(true);
			}
		}
	}
}
