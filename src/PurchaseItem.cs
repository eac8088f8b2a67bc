using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An item slot in a store: clicking it buys one of the item for its cost, if the guild has the
/// gold.
/// </summary>
public class PurchaseItem : MonoBehaviour, IPointerClickHandler
{
	public Item item;

	public void OnPointerClick(PointerEventData eventData)
	{
		if (item == null || GuildManager.Instance.Gold < item.GetCost())
		{
			return;
		}
		GuildManager.Instance.ModifyGold(-item.GetCost(), GuildManager.GoldOriginType.ItemsPurchased);
		Item bought = item.getCopy();
		bought.itenCount = 1;
		GuildManager.Instance.AddItemToGuildInventory(bought);
	}
}
