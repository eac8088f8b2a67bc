/*
 * Options screen with resolution and full-screen selectors. On enable it takes solo input focus,
 * hides the reticle, closes on cancel, and rebuilds both lists from the resolution manager and the
 * current screen state. OnApply sends the chosen resolution index to the resolution manager, along
 * with whether index 0, Enabled, is selected. Closing the screen destroys it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OptionsScreen : InputHandlerBase
{
	
	[SerializeField]
	GameObject				ListItemPrefab;
	[SerializeField]
	TextMeshProUGUI			Header;
	
	[SerializeField]
	TextSelector			ResolutionSelector;
	[SerializeField]
	TextSelector			FullScreenSelector;
	
	public void Awake()
	{
		Header.SetText( "Resolution" );
		Hints = new List<HintObject>();
		
	}
	public override void OnEnable()
	{
		base.OnEnable();
		AddCloseOnCancel();
		HasSoloFocus = true;
		TioInputManager.Instance.SetReticleVisible( false );
		BuildLists();
	}
	protected override void OnCloseButton()
	{
		base.OnCloseButton();
		
		Destroy( this.gameObject );
	}
	public void OnClose()
	{
		OnCloseButton();
	}
	public void OnApply()
	{
		ResolutionManager.Instance.SetResolution( ResolutionSelector.GetIndex(), FullScreenSelector.GetIndex() == 0 );
	}
	
	
	
	private void BuildLists()
	{
		// get the list of resolutions from the resolution manager
		List<Vector2>	resList = ResolutionManager.Instance.GetSupportedResolutions();
		List<string>	resTextList = new List<string>();
		
		// we need to figure out which one is selected initially
		int 			i = 0;
		int 			arrIndex = 0;
		
		foreach( Vector2 res in resList )
		{
			// The current resolution's position becomes the first selection; if none matches,
			// entry 0 stays selected, and if several match, the last one wins.
			if( res.x == Screen.currentResolution.width && res.y == Screen.currentResolution.height )
			{
				arrIndex = i;
			}
			resTextList.Add( res.x.ToString() + "x" + res.y.ToString() );
			i++;
		}
		ResolutionSelector.SetLabel( "Resolution" );
		ResolutionSelector.SetTextList( resTextList, null, null );
		ResolutionSelector.SetIndex( arrIndex );
		
		FullScreenSelector.SetLabel( "Full Screen" );
		FullScreenSelector.SetTextList( new List<string>() { "Enabled", "Disabled" }, null, null );
		// Index 0 is Enabled, which matches the check in OnApply.
		FullScreenSelector.SetIndex( Screen.fullScreen ? 0 : 1  );
		
		Hints = new List<HintObject>();
	}
}
