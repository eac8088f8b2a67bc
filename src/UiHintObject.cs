/*
 * Single hint widget that pairs an input's controller icon with text. If the input has no icon,
 * the object is destroyed and Input stays unset. Left-aligned places the text beside the icon and
 * sizes the layout to fit, otherwise the icon sits left of right-aligned text.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

	public class UiHintObject : MonoBehaviour
	{
		[HideInInspector]
		public TioInputAction Input;

		public void SetHint (TioInputAction input, string text)
		{
			SetHint(input, text, true);
		}

		public void SetHint(TioInputAction input, string text, bool leftAligned)
		{
			Sprite icon = TioInputManager.Instance.GetControllerIcon(input);
			if (icon == null)
			{
				Destroy(this.gameObject);
				return;
			}
			Input = input;
			var txt = GetComponentInChildren<TextMeshProUGUI>();
			txt.SetText(text);
			// Forces layout so preferredWidth reflects the new text.
			txt.ForceMeshUpdate();
			var iconImage = GetComponentInChildren<Image>();
			iconImage.overrideSprite = icon;
			iconImage.SetNativeSize();
			if (leftAligned)
			{
				// Icon width 24.4 puts the text at x 30, and text width 50 then gives a layout
				// width of 90.
				txt.GetComponent<RectTransform>().anchoredPosition = new Vector2(Mathf.Round(iconImage.preferredWidth + 6), 0);
				GetComponent<LayoutElement>().preferredWidth = Mathf.Round(txt.preferredWidth + txt.GetComponent<RectTransform>().anchoredPosition.x + 10);
			}
			else
			{
				var iconRT = iconImage.GetComponent<RectTransform>();
				iconRT.anchoredPosition = new Vector2(Mathf.Round(-txt.preferredWidth - 5 - iconRT.sizeDelta.x), 0);
				txt.alignment = TextAlignmentOptions.Right;
			}
		}
	}
