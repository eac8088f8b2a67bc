using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An item slot on the gear, storage and use-item screens, and an item of their scroll lists. Pointing
/// at it shows the item on its Screen; selecting it (a click, or CONFIRM on the list's selection)
/// hands the item to the Screen (equipping it unless it is the current equipment).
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

	public override void OnSelect()
	{
		base.OnSelect();
		if (Screen != null && mItem != null)
		{
			Screen.ItemSelected(mItem, !IsCurEquipment);
		}
	}
}
