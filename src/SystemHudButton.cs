/*
 * HUD button that shows a child named Selection as a highlight while the pointer is over it. On
 * click it toggles the system screen that matches its mId through SystemsManager.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class SystemHudButton : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	
	private GameObject mHighlight;
	public SystemHudItem	mId;
		
	
	
	// Use this for initialization
	void Start () 
	{
		mHighlight = transform.Find( "Selection" ).gameObject;
	}
	
	public void OnPointerEnter( PointerEventData eventData )
	{
		mHighlight.SetActive( true );	
	}
	public void OnPointerDown( PointerEventData eventData )
	{
	}
	public void OnPointerUp(PointerEventData eventData)
	{
	}
	public void OnPointerClick(PointerEventData eventData )
	{
		switch( mId )
		{
			case SystemHudItem.HUD_GUILD:
				SystemsManager.Instance.ShowHideGuildManagement();
				break;
			case SystemHudItem.HUD_INVENTORY:
				SystemsManager.Instance.ShowHideInventory();
				break;
			case SystemHudItem.HUD_SHEET:
				SystemsManager.Instance.ShowHideCharacterSystem();
				break;		
			case SystemHudItem.HUD_JOURNAL:
				SystemsManager.Instance.ShowHideQuestJournal();
				break;
			case SystemHudItem.HUD_OPTIONS:
				SystemsManager.Instance.ShowHideOptions();
				break;
		}
		// After a click the highlight is cleared as if the pointer had left; an mId with no case
		// here only clears the highlight.
		OnPointerExit( null );
	}
	public void OnPointerExit(PointerEventData eventData)
	{
		mHighlight.SetActive( false );	
	}
}
