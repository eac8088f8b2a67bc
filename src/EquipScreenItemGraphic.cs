using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An item slot on the gear, storage and use-item screens. Pointing at it shows the item on its
/// Screen, clicking selects it (equipping it unless it is the current equipment).
/// </summary>
public class EquipScreenItemGraphic : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	public IEquipmentItemSelectable Screen;
	/// <summary>
	/// Set on the slot showing what is already equipped; selecting it does not equip.
	/// </summary>
	public bool IsCurEquipment;
	public bool IsHighlighted { get; private set; }

	[SerializeField] Image Art;
	[SerializeField] GameObject Highlight;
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

	public void SetHighlight(bool visible)
	{
		IsHighlighted = visible;
		Highlight.SetActive(visible);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		SetHighlight(true);
		if (Screen != null && mItem != null)
		{
			Screen.MouseOver(mItem);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		SetHighlight(false);
		if (Screen != null && mItem != null)
		{
			Screen.MouseExit(mItem);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (Screen != null && mItem != null)
		{
			Screen.ItemSelected(mItem, !IsCurEquipment);
		}
	}
}
