/*
 * Runs a generic popup with a header, body text and a vertical list of buttons. On enable it blurs
 * the camera when DoBlurring is set, raises the popup-show event, hides the reticle, takes solo
 * input focus and registers HandleInput for vertical moves and confirm. On disable it undoes these
 * steps unless the game is shutting down. Callers fill the popup through SetText and AddButton,
 * then call Show, which places the buttons and sizes the panel from the text height and the button
 * count. HandleInput lets a controller move a hover highlight through the buttons and click the
 * current one, tracked in CurChoice.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class GenPop : InputHandlerBase
{
	
	public TextMeshProUGUI 						mHeader;
	public TextMeshProUGUI 						mText;
	public RectTransform 							mPanelRect;
	public RectTransform							mChoicesRect;
	protected bool DoBlurring = true;
	private RectTransform							mThisRT;
	private List<PopupButtonObject> 				mChoices = new List<PopupButtonObject>();
	/// <summary>
	/// -1 counts as no choice: confirm ignores it, and a vertical move restarts from 0.
	/// </summary>
	public int 										CurChoice = 0;
	
	public bool HandleInput(TioInputAction action, float inputValue)
	{
		// With no buttons nothing can be selected, so the input is reported as unhandled.
		if( mChoices.Count == 0 )
		{
			return false;
		}
		switch( action )
		{
			case TioInputAction.CONFIRM:
				// Only controller input with a nonzero value clicks, and it passes no pointer
				// data.
				if( TioInputManager.UsingController && inputValue != 0 && CurChoice != -1 )
				{
					mChoices[CurChoice].OnPointerClick( null );
					return true;
				}
				break;
			case TioInputAction.MOVE_VERT:
			case TioInputAction.VERT:
				if( TioInputManager.UsingController )
				{
					// Positive input lowers CurChoice by one, clamped at 0; the old button gets a
					// pointer exit and the new one a pointer enter, e.g. 2 goes to 1 and 0 stays
					// 0.
					if( inputValue > 0 )
					{
						if( CurChoice == -1 )
						{
							CurChoice = 0;
						}
						mChoices[CurChoice].OnPointerExit(null );
						CurChoice = Mathf.Max( 0, CurChoice - 1 );
						mChoices[CurChoice].OnPointerEnter(null );
						return true;
					} 
					else if ( inputValue < 0 )
					{
						if( CurChoice == -1 )
						{
							CurChoice = 0;
						}
						mChoices[CurChoice].OnPointerExit(null );
						
						// The index is clamped at the last button, e.g. with 3 buttons, 2 stays 2.
						CurChoice = Mathf.Min( mChoices.Count - 1,  CurChoice + 1 );
						mChoices[CurChoice].OnPointerEnter(null );
						return true;
					}
				}
				break;
			default:
				break;
				
		}
		return false;
	}
	protected override void OnDisable()
	{
		// While the game is shutting down, all of this cleanup is skipped, base.OnDisable
		// included.
		if( StateManager.Instance.CurrentGameState != GameState.ShuttingDown )
		{
			if ( DoBlurring )
			{
				CameraAnimManager.Instance.Effects.UnDoBlur();
			}
			
			FModSounds.Instance.PlayOneShot( FModEvents.ClosePopup );
			EventManager.Instance.TriggerPopupClose();
			base.OnDisable();
			TioInputManager.Instance.SetReticleVisible( true );
		}
		
	}
	public override void OnEnable()
	{
		base.OnEnable();
		if ( DoBlurring )
		{
			CameraAnimManager.Instance.Effects.DoBlur();
		}
		EventManager.Instance.TriggerPopupShow();
		// mThisRT is only set here, so SetToScreenPositionByTransform needs the popup to have been
		// enabled first.
		mThisRT = GetComponent<RectTransform>();
		Inputs.Add( TioInputManager.Instance.RegisterInput( TioInputAction.VERT, HandleInput, this ) );
		Inputs.Add( TioInputManager.Instance.RegisterInput( TioInputAction.MOVE_VERT, HandleInput, this ) );
		Inputs.Add( TioInputManager.Instance.RegisterInput( TioInputAction.CONFIRM, HandleInput, this ) );
		TioInputManager.Instance.SetReticleVisible( false );
		HasSoloFocus = true;
	}
	
	
	public void SetWidth( float width )
	{
		mPanelRect.sizeDelta = new Vector2( width, mPanelRect.sizeDelta.y );
	}
	public void SetToScreenPositionByTransform( Transform tr, Vector3 offset )
	{
		// Anchors and pivot go to the top-left, so the computed screen point plus the offset
		// places the popup's top-left corner.
		mThisRT.anchorMin = new Vector2( 0, 1 );
		mThisRT.anchorMax = new Vector2( 0, 1 );
		mThisRT.pivot = new Vector2( 0, 1 );
		transform.position = Utility.GetScreenPositionForUI( tr.position, mThisRT, CameraAnimManager.GetCamera() ) + offset;
	}
	
	public void AddButton( string text, PopupManager.PopupButtonCallback callback )
	{
		AddButton( text, callback, null );
	}
	
	public void AddButton( string text, PopupManager.PopupButtonCallback callback, PopupManager.PopupButtonCallback hoverCallback )
	{
		GameObject obj = Instantiate(Loader.Instance.LoadAsset( "Prefabs/UI/Popup/PopupButton.prefab" ), Vector3.zero, Quaternion.identity );
		PopupButtonObject btn = obj.GetComponent<PopupButtonObject>();
		// The list is stored newest first and Index is each button's position in it (hovering sets
		// CurChoice to it), so the new button takes 0 and the earlier ones move down one.
		mChoices.ForEach( choice => choice.Index++ );
		btn.Index = 0;
		btn.Popup = this;
		if( callback == null )
		{
			// A button given no callback closes the current popup when clicked.
			callback = new PopupManager.PopupButtonCallback( GenericShutdownCallback );
		}
		btn.SetHoverCallback( hoverCallback );
		btn.SetCallback( callback );
		btn.transform.SetParent( mChoicesRect, false );
		btn.SetText( text );
		mChoices.Insert( 0, btn );
	}
	
	
	
	
	
	private void GenericShutdownCallback( )
	{
		PopupManager.Instance.ShutdownCurrentPop();
	}
	
	
	public void Show()
	{
		mText.ForceMeshUpdate();
		// The text is meshed first so preferredHeight matches the new text. The body adds 50 and
		// any buttons add 60 plus 50 each, e.g. 100-high text with 2 buttons gives 100+50+60+100 =
		// 310.
		float totalHeight = mText.preferredHeight + 50;
		
		for( int i = 0; i < mChoices.Count; i ++ )
		{
			RectTransform rt = mChoices[i].GetComponent<RectTransform>();
			// Button i sits at y 50 + 50i, so index 0, the newest, is at 50 and each older button
			// is 50 further along.
			rt.anchoredPosition = new Vector2( rt.anchoredPosition.x, 50 + 50 * i );
		}
		if ( mChoices.Count > 0 )
		{
			totalHeight += 60;
		}
		
		mPanelRect.sizeDelta = new Vector2( mPanelRect.sizeDelta.x, Mathf.Round( totalHeight + (mChoices.Count * 50) ));
	}
	
	
	public void SetText( string header, string body )
	{
		mHeader.text = header;
		mText.text = body;
		// With no header, the body moves to the header's position and its bottom offset becomes
		// 10.
		if ( header == string.Empty )
		{
			mText.transform.position = mHeader.transform.position;
			RectTransform rt = mText.GetComponent<RectTransform>();
			rt.offsetMin = new Vector2( rt.offsetMin.x, 10 );
		}
	}
	
	public void SetWidth( int width )
	{
		mPanelRect.sizeDelta = new Vector2( width, mPanelRect.sizeDelta.y );
	}
	
	public void SetTextAlignment( TextAlignmentOptions alignment )
	{
		mText.alignment = alignment;
	}
	
	
	public void Shutdown()
	{
		// Buttons are shut down before the list is cleared and the popup is destroyed.
		foreach( PopupButtonObject poi in mChoices )
		{
			poi.Shutdown();
		}
		mChoices.Clear();
		Destroy( this.gameObject );
	}
}
