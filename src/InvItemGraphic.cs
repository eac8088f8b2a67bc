using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An item in a grid list (loot, rewards, the party's packs); an empty slot when it has no item.
/// Selecting it hands the slot to SelectedCallback.
/// </summary>
public class InvItemGraphic : GridListItem
{
	public Item item;
	public OnItemSelected SelectedCallback;

	[SerializeField] Image Art;
	[SerializeField] TextMeshProUGUI CountText;

	public void SetItem(Item newItem)
	{
		item = newItem;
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

	public override void OnSelect()
	{
		base.OnSelect();
		if (item != null && SelectedCallback != null)
		{
			SelectedCallback(this);
		}
	}
}
