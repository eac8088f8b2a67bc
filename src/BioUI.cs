/*
 * Shows the active party character's origin description in a UI text, caches the text's
 * RectTransform on first use, and sets its height to the text's preferred height.
 */
using UnityEngine;

using UnityEngine.UI;


public class BioUI : MonoBehaviour
{
	
	public Text			BackgroundText;
	
	private RectTransform textRect;
	public void UpdateText()
	{
		BaseClass character = PartyManager.Instance.GetCurrentlyActiveCharacter();
		BackgroundText.text = character.CharacterInfo.PlainTextOriginDescription;
		if( textRect == null )
		{
			textRect = BackgroundText.GetComponent<RectTransform>();
		}
		textRect.sizeDelta = new Vector2( textRect.sizeDelta.x, BackgroundText.preferredHeight );
	}
}
