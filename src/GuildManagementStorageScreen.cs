/*
 * Browses guild storage by showing inventory items in one of five categories, optionally sorted,
 * in a scroll list padded to 32 entries, with a detail panel that MouseOver fills. The filter
 * buttons and the PREV_TAB/NEXT_TAB actions both go through ChangeFilter, which rebuilds only when
 * the filter actually changes. SORT toggles between Rarity and Cost and rebuilds. Unlike the gear
 * screen, the list is built in OnEnable, and ItemSelected does nothing, so confirming an entry
 * changes no state here.
 */
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildManagementStorageScreen : BaseGuildManagementScreen, IEquipmentItemSelectable{
	
	[SerializeField]
	private GameObject ListItemPrefab;
	[SerializeField]
	private TioScrollRect ItemsScrollRect;
	[SerializeField]
	private UiHintObject SortHint;
	[SerializeField]
	private TextMeshProUGUI Header;
	[SerializeField]
	private TextMeshProUGUI DescriptionHeader;
	[SerializeField]
	private TextMeshProUGUI EquippedItemName;
	[SerializeField]
	private TextMeshProUGUI EquippedRarityTier;
	[SerializeField]
	private TextMeshProUGUI EquippedValueText;
	[SerializeField]
	private TextMeshProUGUI EquippedItemType;
	[SerializeField]
	private TextMeshProUGUI EquippedItemDescription;
	[SerializeField]
	private TextMeshProUGUI EquippedItemCost;
	[SerializeField]
	private TextMeshProUGUI FilterName;
	[SerializeField]
	private EquipScreenItemGraphic EquippedItemGraphic;

	private IList<BaseClass> Roster;
	private StorageFilter Filter;
	private GearSort Sort;
	private bool usingController = false;

	public void Awake()
	{
		Header.SetText(ScriptLocalization.tio_GuildStorageHeader);
		DescriptionHeader.SetText(ScriptLocalization.tio_GuildStorageDesc);

		EquippedItemName.SetText(string.Empty);
		EquippedRarityTier.SetText(string.Empty);
		EquippedValueText.SetText(string.Empty);
		EquippedItemType.SetText(string.Empty);
		EquippedItemDescription.SetText(string.Empty);
		EquippedItemCost.SetText(string.Empty);
		// Labels the hint with Sort's initial value, before any toggle.
		SortHint.SetHint(TioInputAction.SORT, "Sort: " + Sort.ToString());

		Hints = new List<HintObject>();
		Hints.Add(new HintObject(TioInputAction.MOVE_HORIZ, "Navigate"));
		Hints.Add(new HintObject(TioInputAction.CONFIRM, "Select"));
		Hints.Add(new HintObject(TioInputAction.SORT, "Sort"));
		Hints.Add(new HintObject(TioInputAction.CANCEL, "Close"));

		EquippedItemGraphic.IsCurEquipment = true;
		EquippedItemGraphic.Screen = this;

		usingController = TioInputManager.UsingController;
	}

	/// <summary>
	/// Like the gear screen, a switch to the controller focuses the top of the list, and a switch
	/// to the mouse clears the list highlight.
	/// </summary>
	public void Update()
	{
		if (TioInputManager.UsingController && !usingController)
		{
			ItemsScrollRect.FocusOnPosition(Vector2.zero);
		}
		else if (!TioInputManager.UsingController && usingController)
		{
			ItemsScrollRect.SetCurHighlight(null);
		}
		usingController = TioInputManager.UsingController;
	}

	public void OnFilterWeapons()
	{
		ChangeFilter(StorageFilter.Weapons);
	}

	public void OnFilterArmor()
	{
		ChangeFilter(StorageFilter.Armor);
	}

	public void OnFilterAccessories()
	{
		ChangeFilter(StorageFilter.Accessories);
	}

	public void OnFilterConsumables()
	{
		ChangeFilter(StorageFilter.Consumables);
	}

	public void OnFilterOther()
	{
		ChangeFilter(StorageFilter.Other);
	}

	/// <summary>
	/// Choosing the current filter is a no-op. Otherwise the label shows the enum name and the list
	/// is rebuilt.
	/// </summary>
	public void ChangeFilter(StorageFilter filter)
	{
		if (Filter != filter)
		{
			FilterName.SetText(filter.ToString());
			Filter = filter;
			DestroyLists();
			BuildLists();
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_HORIZ, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CONFIRM, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.PREV_TAB, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.NEXT_TAB, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SORT, HandleInput, this));

		HasSoloFocus = true;
		UpdateHints();
		TioInputManager.Instance.SetReticleVisible(false);

		// Builds after the base enable, so the list reflects the current Filter and Sort each time
		// the screen opens.
		BuildLists();
	}

	private void DestroyLists()
	{
		foreach (Transform child in ItemsScrollRect.content.transform)
		{
			Destroy(child.gameObject);
		}
	}

	public void MouseOver(Item item)
	{
		EquippedItemGraphic.SetItem(item);
		EquippedItemName.SetText(item.ItemNameWithColors);
		EquippedRarityTier.SetText(item.ItemRarityWithColors.ToString());
		// Shows the value without the percent suffix that the gear screen adds.
		EquippedValueText.SetText(item.itemValue.ToString());
		EquippedItemType.SetText(item.itemType.ToString());
		EquippedItemDescription.SetText(item.itemDesc);
		EquippedItemCost.SetText(LocalizationManager.GetTranslation("tio_GearValue", item.cost.ToString() + " " + Utility.CoinAbbrev));
	}

	/// <summary>
	/// Storage only displays items, so a selection coming from an entry is ignored.
	/// </summary>
	public void ItemSelected(Item item, bool equipItem)
	{ }

	private void BuildLists()
	{
		DestroyLists();

		if (TioInputManager.UsingController)
		{
			ItemsScrollRect.SetCurSelection();
		}

		// The tab index follows the filter order Weapons 0, Armor 1, Accessories 2, Consumables 3,
		// Other 4, the same order NEXT_TAB walks.
		switch (Filter)
		{
			case StorageFilter.Weapons:
				Tabs.SetTabSelected(0);
				break;
			case StorageFilter.Armor:
				Tabs.SetTabSelected(1);
				break;
			case StorageFilter.Accessories:
				Tabs.SetTabSelected(2);
				break;
			case StorageFilter.Consumables:
				Tabs.SetTabSelected(3);
				break;
			case StorageFilter.Other:
				Tabs.SetTabSelected(4);
				break;
		}

		int total = 0;
		List<Item> filteredItems = new List<Item>();
		foreach (var item in GuildManager.Instance.GuildInventoryItems)
		{
			// The type filters and the consumable filter are checked independently, so an item
			// that is both a weapon and consumable appears under both. Other takes only items that
			// match none of the four.
			switch (Filter)
			{
				case StorageFilter.Weapons:
					if (item.itemType != ItemType.Weapon)
					{
						continue;
					}
					break;
				case StorageFilter.Armor:
					if (item.itemType != ItemType.Armor)
					{
						continue;
					}
					break;
				case StorageFilter.Accessories:
					if (item.itemType != ItemType.Accessory)
					{
						continue;
					}
					break;
				case StorageFilter.Consumables:
					if (!item.IsConsumable)
					{
						continue;
					}
					break;
				case StorageFilter.Other:
					if (item.itemType == ItemType.Armor || item.itemType == ItemType.Accessory || item.itemType == ItemType.Weapon || item.IsConsumable)
					{
						continue;
					}
					break;
			}
			filteredItems.Add(item);
			total++;
		}

		// Both sorts are descending. OrderByDescending is stable, so ties keep inventory order,
		// and any other Sort value leaves inventory order as is.
		switch (Sort)
		{
			case GearSort.Cost:
				filteredItems = filteredItems.OrderByDescending(c => c.cost).ToList();
				break;
			case GearSort.Rarity:
				filteredItems = filteredItems.OrderByDescending(c => c.rarity).ToList();
				break;
		}

		foreach (var item in filteredItems)
		{
			EquipScreenItemGraphic itemObj = Instantiate(ListItemPrefab, ItemsScrollRect.content).GetComponent<EquipScreenItemGraphic>();
			itemObj.Screen = this;
			itemObj.SetItem(item);
		}

		// Pads the list to 32 entries. With 10 matches, total runs from 10 through 31 and adds 22
		// blanks. At 32 or more matches, nothing is added.
		while ((total++) < 32)
		{
			EquipScreenItemGraphic itemObj = Instantiate(ListItemPrefab, ItemsScrollRect.content).GetComponent<EquipScreenItemGraphic>();
			itemObj.Screen = this;
		}
	}

	protected override void OnDisable()
	{
		DestroyLists();
		base.OnDisable();
	}

	private bool HandleInput(TioInputAction action, float inputValue)
	{
		// The list always gets the first chance here, because this screen has no right-hand focus
		// area.
		bool handled = ItemsScrollRect.HandleInput(action, inputValue);
		if (!handled)
		{
			switch (action)
			{
				case TioInputAction.SORT:
					if (inputValue != 0)
					{
						// Rarity switches to Cost, and any other value switches to Rarity.
						Sort = Sort == GearSort.Rarity ? GearSort.Cost : GearSort.Rarity;
						SortHint.SetHint(TioInputAction.SORT, "Sort: " + Sort.ToString());
						BuildLists();
					}
					break;
				case TioInputAction.NEXT_TAB:
					if (inputValue != 0)
					{
						// Steps forward through Weapons, Armor, Accessories, Consumables and
						// Other. Other has no case, so the cycle stops at the last tab instead of
						// wrapping, and PREV_TAB likewise stops at Weapons.
						switch (Filter)
						{
							case StorageFilter.Accessories:
								ChangeFilter(StorageFilter.Consumables);
								break;
							case StorageFilter.Armor:
								ChangeFilter(StorageFilter.Accessories);
								break;
							case StorageFilter.Consumables:
								ChangeFilter(StorageFilter.Other);
								break;
							case StorageFilter.Weapons:
								ChangeFilter(StorageFilter.Armor);
								break;
						}
					}
					break;
				case TioInputAction.PREV_TAB:
					if (inputValue != 0)
					{
						switch (Filter)
						{
							case StorageFilter.Accessories:
								ChangeFilter(StorageFilter.Armor);
								break;
							case StorageFilter.Armor:
								ChangeFilter(StorageFilter.Weapons);
								break;
							case StorageFilter.Consumables:
								ChangeFilter(StorageFilter.Accessories);
								break;
							case StorageFilter.Other:
								ChangeFilter(StorageFilter.Consumables);
								break;
						}
					}
					break;
				case TioInputAction.CONFIRM:
					if (inputValue != 0)
					{
						ItemsScrollRect.SelectItem();
						handled = true;
					}
					break;
			}
		}
		return handled;
	}

	/// <summary>
	/// Intentionally empty. The detail panel keeps the last hovered item.
	/// </summary>
	public void MouseExit(Item item)
	{}
}
