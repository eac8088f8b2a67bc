/*
 * Sets a list row's inherited label and its separate value text.
 */
using UnityEngine;
using TMPro;

	public class AttributeListItem : SimpleListItem
	{
		[SerializeField]
		private TextMeshProUGUI Value = null;


		public void SetText(string text, string value)
		{
			Text.SetText(text);
			Value.SetText(value);
		}
	}
