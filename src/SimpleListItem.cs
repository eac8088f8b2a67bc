/*
 * Grid list item with a single text label that subclasses extend.
 */
using TMPro;
using UnityEngine;

	public class SimpleListItem : GridListItem
	{
		[SerializeField]
		protected TextMeshProUGUI Text = null;

		public virtual void SetText(string text)
		{
			Text.SetText(text);
		}
	}
