/*
 * Shows a fading panel that lists a character's injuries one label per line, or a single
 * no-injuries line. ShowInjuries moves the panel vertically, fills and sizes it, and starts FadeIn
 * after stopping FadeOut; HideInjuries does the reverse. Start finds the panel and text by child
 * name and sets the group fully transparent, so these calls rely on Start having run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InjuriesOverlay : MonoBehaviour
{
	
	
	private CanvasGroup mCanvasGroup;
	private TextMeshProUGUI mText;
	private Transform mPanel;
	
	
	
	void Start () {
		mCanvasGroup = GetComponent<CanvasGroup>();
		mPanel = transform.Find("Panel");
		mText = mPanel.Find("AllText").gameObject.GetComponent<TextMeshProUGUI>();
		mCanvasGroup.alpha = 0;
	}
	
	public void ShowInjuries( BaseClass character, float yPos )
	{
		transform.position = new Vector3( transform.position.x, yPos + 70, 0 );
		IList<BodyPartInjuryTier> injuries = character.GetInjuries(true);
		// Height is 52 plus 20 per line, and the empty case counts as one line, e.g. three
		// injuries give 112.
		int numLines = Mathf.Max( 1, injuries.Count );
		string line = string.Empty;
		if( injuries.Count == 0 )
		{
			line = "NO INJURIES";
		} 
		else
		{
			for( int j = 0; j < injuries.Count; j++ ) {
				BodyPartInjuryTier injury = injuries[j];
				line += injury.InjuryLabel;
				if( j != injuries.Count - 1 ) {
					line += "\n";
				}
			}
		}
		mText.SetText( line );
		
		RectTransform rt = transform.Find("Panel").GetComponent<Image>().rectTransform;
		rt.sizeDelta = new Vector2( rt.sizeDelta.x, 52 + numLines * 20 );
		// Coroutines can be stopped by name here because they were also started by name.
		StopCoroutine( "FadeOut" );
		StartCoroutine( "FadeIn" );
	}
	
	public void HideInjuries()
	{
		StopCoroutine( "FadeIn" );
		StartCoroutine( "FadeOut" );
	}
	
	
	IEnumerator FadeIn() {
		float time = 0.2f;
		
		while( mCanvasGroup.alpha < 1f ) {
			// Alpha changes by deltaTime / 0.2 each frame, so a full fade takes about 0.2 seconds;
			// an interrupted fade starts from the current alpha.
			mCanvasGroup.alpha += Time.deltaTime / time;
			yield return null;
		}
		mCanvasGroup.alpha = 1;
	}
	IEnumerator FadeOut() {
		float time = 0.2f;
		
		while( mCanvasGroup.alpha > 0f ) {
			mCanvasGroup.alpha -= Time.deltaTime / time;
			yield return null;
		}
		mCanvasGroup.alpha = 0;
	}
}
