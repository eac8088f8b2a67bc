using System;
using UnityEngine;

public static partial class GameHost
{
	// The pack slot the dungeon's inventory panels fill (ItemOnObject reads the icon as child 0 and the count as child 1).
	static GameObject s_ItemSlot;

	static void TownParts(string where)
	{
		// A start plays with the mouse until a controller button is pressed, with combat and injuries on (these statics
		// live on between boots here).
		if (where == "BootFlow")
		{
			TioInputManager.UsingController = false;
			ConsoleInitializer.mIsCombatEnabled = ConsoleInitializer.InjuriesEnabled = true;
		}
		if (where == "Prefabs")
		{
			s_ItemSlot = Template("ItemSlot", typeof(ItemOnObject), typeof(ConsumeItem), typeof(CanvasGroup));
			Obj("ItemSlot/Icon", null, typeof(UnityEngine.UI.Image));
			Obj("ItemSlot/Count", null, typeof(TMPro.TextMeshProUGUI));
			Prefab("Prefabs/UI/WorldMap/StoreSlot.prefab", "prefabs", null, typeof(ItemOnObject), typeof(PurchaseItem), typeof(CanvasGroup));
			Obj("StoreSlot/Icon", null, typeof(UnityEngine.UI.Image));
			Obj("StoreSlot/NumAvailableText", null, typeof(TMPro.TextMeshProUGUI));
			Obj("StoreSlot/CostText", null, typeof(TMPro.TextMeshProUGUI));
			Prefab("Prefabs/UI/WorldMap/TavernRecruit.prefab", "prefabs", null, typeof(TMPro.TextMeshProUGUI), typeof(UnityEngine.UI.Button));
			Prefab("Prefabs/UI/WorldMap/BountyNotice.prefab", "prefabs", null, typeof(TMPro.TextMeshProUGUI), typeof(UnityEngine.UI.Button));
		}
		if (where == "Dungeon")
		{
			// The loot window is the inventory that LootableObject and PlayerInventory know by its tag.
			Obj("Party/lootSystem", "LootOverlay");
			foreach (var screen in new[] { "inventory", "characterSystem", "postCombatRewardsGameObject", "lootSystem" })
				Set(Obj("Party/" + screen).GetComponent<Inventory>(), "prefabItem", s_ItemSlot);
		}
	}
}
