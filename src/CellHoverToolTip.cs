/*
 * Sets a hex cell tooltip's name and description, then sizes its panel to both texts' preferred
 * heights plus 25 units of padding.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CellHoverToolTip : MonoBehaviour
{
	public TextMeshProUGUI NameText;
	public TextMeshProUGUI DescriptionText;
	
	[SerializeField]
	protected RectTransform mRectTransform;
	
	public MyHexagon Hex;
	public void SetText(string text, string desc)
	{
		NameText.SetText( text );
		DescriptionText.SetText( desc );
		mRectTransform.sizeDelta = new Vector2( mRectTransform.sizeDelta.x, DescriptionText.preferredHeight + NameText.preferredHeight + 25 );
    }
}
