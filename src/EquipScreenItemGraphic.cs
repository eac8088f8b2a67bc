using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An item slot on the gear, storage and use-item screens, and an item of their scroll lists. Pointing
/// at it (or the controller's focus) shows the item on its Screen; a click, or with a controller
/// CONFIRM on the list's selection, hands the item to the Screen (equipping it unless it is the
/// current equipment).
/// </summary>
public class EquipScreenItemGraphic : GridListItem
{
	public IEquipmentItemSelectable Screen;
	/// <summary>
	/// Set on the slot showing what is already equipped; selecting it does not equip.
	/// </summary>
	public bool IsCurEquipment;

	[SerializeField] Image Art;
	[SerializeField] TextMeshProUGUI CountText;

	private Item mItem;

	public void SetItem(Item item)
	{
		mItem = item;
		if (item == null)
		{
			Art.enabled = false;
			CountText.SetText(string.Empty);
			return;
		}
		Art.enabled = true;
		Art.sprite = item.itemIcon;
		CountText.SetText(item.maxStack > 1 ? item.itenCount.ToString() : string.Empty);
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		if (Screen != null && mItem != null)
		{
			Screen.MouseOver(mItem);
		}
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		if (Screen != null && mItem != null)
		{
			Screen.MouseExit(mItem);
		}
	}

	/// <summary>
	/// The controller's focus shows the item on the Screen and makes it the list's selection, which
	/// CONFIRM selects.
	/// </summary>
	public override void SetHighlight(bool visible, bool updateFocusPos)
	{
		base.SetHighlight(visible, updateFocusPos);
		if (visible && TioInputManager.UsingController)
		{
			TioScrollRect scrollRect = GetComponentInParent<TioScrollRect>();
			if (scrollRect != null && scrollRect.CurrentSelection != this)
			{
				scrollRect.SetCurSelection(this);
			}
			if (Screen != null && mItem != null)
			{
				Screen.MouseOver(mItem);
			}
		}
	}

	/// <summary>
	/// With the mouse the click hands the item over (its press, a CONFIRM, does not).
	/// </summary>
	public override void OnPointerClick(PointerEventData eventData)
	{
		base.OnPointerClick(eventData);
		if (!TioInputManager.UsingController)
		{
			HandOver();
		}
	}

	/// <summary>
	/// With a controller CONFIRM on the list's selection hands the item over.
	/// </summary>
	public override void OnSelect()
	{
		base.OnSelect();
		if (TioInputManager.UsingController)
		{
			HandOver();
		}
	}

	private void HandOver()
	{
		if (Screen != null && mItem != null)
		{
			Screen.ItemSelected(mItem, !IsCurEquipment);
		}
	}
}
