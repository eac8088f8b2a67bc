using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An item slot on the provisions page: clicking it takes one of the item from the guild
/// inventory into the party's packs.
/// </summary>
public class ProvisionsItem : MonoBehaviour, IPointerClickHandler
{
	public Item item;

	public void OnPointerClick(PointerEventData eventData)
	{
		if (item == null)
		{
			return;
		}
		Item taken = item.getCopy();
		taken.itenCount = 1;
		GuildManager.Instance.RemoveItemFromGuildInventory(item);
		PartyManager.Instance.AddItemToInventory(taken);
	}
}
