/*
 * Shows the gear of one roster character. A scroll list of every equippable guild inventory item
 * sits on the left, and four equipped-slot graphics (head, armor, weapon, other) sit on the right,
 * with a detail panel that MouseOver fills. SetCharacter stores the roster and character and
 * builds the list, and every list entry and slot graphic gets this screen as its Screen.
 * HandleInput gives input to the list first while focus is on the left, then handles tab
 * switching, customizing, confirm and a hand-coded two-by-two slot grid. Tab switches create the
 * details or ability screen in this one's place and destroy this screen.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildManagementRosterGear : BaseGuildManagementScreen, IEquipmentItemSelectable{
	
	[SerializeField]
	private GameObject RosterDetailsScreenPrefab;
	[SerializeField]
	private GameObject RosterAbilityScreenPrefab;

	[SerializeField]
	private GameObject ListItemPrefab;
	[SerializeField]
	private TioScrollRect ItemsScrollRect;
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
	private GameObject EquippedItemIconTypeWeapon;
	[SerializeField]
	private GameObject EquippedItemIconTypeArmor;
	[SerializeField]
	private GameObject EquippedItemIconTypeOther;
	[SerializeField]
	private UiHintObject ChangeCharacterPrevHint;
	[SerializeField]
	private UiHintObject ChangeCharacterNextHint;
	[SerializeField]
	private GuildMemberRosterCard RosterCard;
	[SerializeField]
	private EquipScreenItemGraphic CurHeadItem;
	[SerializeField]
	private EquipScreenItemGraphic CurArmorItem;
	[SerializeField]
	private EquipScreenItemGraphic CurWeaponItem;
	[SerializeField]
	private EquipScreenItemGraphic CurOtherItem;
	[SerializeField]
	private EquipScreenItemGraphic EquippedItemGraphic;
	/// <summary>
	/// True while movement input goes to the item list. False while it moves between the four
	/// equipped-slot graphics on the right.
	/// </summary>
	private bool FocusingOnLeft = true;

	private IList<BaseClass> Roster;
	private BaseClass CurrentCharacter;
	/// <summary>
	/// Controller state as of the last frame, which Update compares against the live value to
	/// detect a switch between controller and mouse.
	/// </summary>
	private bool usingController = false;
		

	/// <summary>
	/// Empties the detail panel and hides all type icons, so nothing shows until the first hover.
	/// Tab 1 marks this as the middle tab, between details (PREV_TAB) and abilities (NEXT_TAB).
	/// </summary>
	public void Awake()
	{
		Header.SetText(ScriptLocalization.tio_GuildMngmntHeader);
		DescriptionHeader.SetText(ScriptLocalization.tio_GuildMngmntGearDesc);

		EquippedItemName.SetText(string.Empty);
		EquippedRarityTier.SetText(string.Empty);
		EquippedValueText.SetText(string.Empty);
		EquippedItemType.SetText(string.Empty);
		EquippedItemDescription.SetText(string.Empty);
		EquippedItemCost.SetText(string.Empty);

		EquippedItemIconTypeWeapon.SetActive(false);
		EquippedItemIconTypeArmor.SetActive(false);
		EquippedItemIconTypeOther.SetActive(false);

		ChangeCharacterPrevHint.SetHint(TioInputAction.PREV_CHAR, string.Empty);
		ChangeCharacterNextHint.SetHint(TioInputAction.NEXT_CHAR, string.Empty);

		Hints = new List<HintObject>();
		Hints.Add(new HintObject(TioInputAction.MOVE_HORIZ, "Navigate"));
		Hints.Add(new HintObject(TioInputAction.CONFIRM, "Select"));
		Hints.Add(new HintObject(TioInputAction.SORT, "Customize Character"));
		Hints.Add(new HintObject(TioInputAction.CANCEL, "Close"));

		EquippedItemGraphic.IsCurEquipment = true;
		CurArmorItem.Screen = this;
		CurHeadItem.Screen = this;
		CurOtherItem.Screen = this;
		CurWeaponItem.Screen = this;
		EquippedItemGraphic.Screen = this;

		// Seeding from the live state keeps the first Update from treating the initial input mode
		// as a switch.
		usingController = TioInputManager.UsingController;
		Tabs.SetTabSelected(1);
	}

	/// <summary>
	/// OnEnable does not build the list on this screen, so the list stays empty until this is
	/// called. The tab-switch methods call it on each new screen right after instantiating it.
	/// </summary>
	public void SetCharacter(IList<BaseClass> roster, BaseClass character)
	{
		// CurrentCharacter is stored, but the rest of this screen reads the character back through
		// RosterCard.Character.
		RosterCard.SetCharacter(character, this);
		CurrentCharacter = character;
		Roster = roster;
		BuildLists();
	}

	protected override void OnCloseButton()
	{
		GuildManagementUiScreen.OnRoster();
	}

	/// <summary>
	/// The new screen is parented and anchored like this one and given the same roster and
	/// character. Destroying this object then runs OnDisable, which clears the list.
	/// </summary>
	public void GoToAbilityScreen()
	{
		GuildManagementAbilityScreen abilityScreen = Instantiate(RosterAbilityScreenPrefab, transform.parent).GetComponent<GuildManagementAbilityScreen>();
		abilityScreen.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		abilityScreen.SetCharacter(Roster, RosterCard.Character);
		Destroy(gameObject);
	}

	public void GoToDetailsScreen()
	{
		GuildManagementRosterDetails detailsScreen = Instantiate(RosterDetailsScreenPrefab, transform.parent).GetComponent<GuildManagementRosterDetails>();
		detailsScreen.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		detailsScreen.SetCharacter(Roster, RosterCard.Character);
		Destroy(gameObject);
	}

	/// <summary>
	/// Moving to a controller resets focus to the top of the left list and clears every slot
	/// highlight. Moving back to the mouse drops the list highlight instead, leaving hover to drive
	/// it.
	/// </summary>
	public void Update()
	{
		if (TioInputManager.UsingController && !usingController)
		{
			FocusingOnLeft = true;
			ItemsScrollRect.FocusOnPosition(Vector2.zero);
			CurArmorItem.SetHighlight(false);
			CurHeadItem.SetHighlight(false);
			CurWeaponItem.SetHighlight(false);
			CurOtherItem.SetHighlight(false);
		}
		else if (!TioInputManager.UsingController && usingController)
		{
			ItemsScrollRect.SetCurHighlight(null);
			CurArmorItem.SetHighlight(false);
			CurHeadItem.SetHighlight(false);
			CurWeaponItem.SetHighlight(false);
			CurOtherItem.SetHighlight(false);
		}
		usingController = TioInputManager.UsingController;
	}

	public override void OnEnable()
	{
		base.OnEnable();
		// Every action goes to the same HandleInput. The handles are kept in Inputs, which belongs
		// to the base screen.
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_HORIZ, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CONFIRM, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.PREV_TAB, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.NEXT_TAB, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CUSTOMIZE, HandleInput, this));

		HasSoloFocus = true;
		UpdateHints();
		TioInputManager.Instance.SetReticleVisible(false);
	}

	/// <summary>
	/// Unity defers Destroy to the end of the frame, so old entries still exist while BuildLists
	/// adds new ones in the same frame.
	/// </summary>
	private void DestroyLists()
	{
		foreach (Transform child in ItemsScrollRect.content.transform)
		{
			Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Fills the detail panel for the hovered item. The value gets a percent suffix (itemValue 15
	/// shows "15%"), and the cost is passed as a parameter to the "tio_GearValue" translation
	/// together with the coin abbreviation.
	/// </summary>
	public void MouseOver(Item item)
	{
		EquippedItemGraphic.SetItem(item);
		EquippedItemName.SetText(item.ItemNameWithColors);
		EquippedRarityTier.SetText(item.ItemRarityWithColors.ToString());
		EquippedValueText.SetText(item.itemValue.ToString() + "%");
		EquippedItemType.SetText(item.itemType.ToString());
		EquippedItemDescription.SetText(item.itemDesc);
		EquippedItemCost.SetText(LocalizationManager.GetTranslation("tio_GearValue", item.cost.ToString() + " " + Utility.CoinAbbrev));
		// All three icons are hidden first so that at most one stays visible. Head items match no
		// case and show no icon.
		EquippedItemIconTypeWeapon.SetActive(false);
		EquippedItemIconTypeArmor.SetActive(false);
		EquippedItemIconTypeOther.SetActive(false);

		switch (item.itemType)
		{
			case ItemType.Armor:
				EquippedItemIconTypeArmor.SetActive(true);
				break;
			case ItemType.Weapon:
				EquippedItemIconTypeWeapon.SetActive(true);
				break;
			case ItemType.Accessory:
				EquippedItemIconTypeOther.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// Equips or unequips the item on the card's character, then mirrors the result in the matching
	/// slot graphic, where unequipping sets the slot to null. Item types outside these four cases
	/// change the character but no slot graphic.
	/// </summary>
	public void ItemSelected(Item item, bool equipItem)
	{
		if (equipItem)
		{
			RosterCard.Character.EquipItem(item);
		}
		else
		{
			RosterCard.Character.UnequpItem(item);
		}

		switch (item.itemType)
		{
			case ItemType.Armor:
				if (equipItem)
				{
					CurArmorItem.SetItem(item);
				}
				else
				{
					CurArmorItem.SetItem(null);
				}
				break;
			case ItemType.Weapon:
				if (equipItem)
				{
					CurWeaponItem.SetItem(item);
				}
				else
				{
					CurWeaponItem.SetItem(null);
				}
				break;
			case ItemType.Accessory:
				if (equipItem)
				{
					CurOtherItem.SetItem(item);
				}
				else
				{
					CurOtherItem.SetItem(null);
				}
				break;
			case ItemType.Head:
				if (equipItem)
				{
					CurHeadItem.SetItem(item);
				}
				else
				{
					CurHeadItem.SetItem(null);
				}
				break;
		}
	}

	/// <summary>
	/// Lists every IsEquippable guild item regardless of type, then pads with empty entries up to
	/// 12 so the grid looks full.
	/// </summary>
	private void BuildLists()
	{
		DestroyLists();

		if (TioInputManager.UsingController)
		{
			ItemsScrollRect.SetCurSelection();
		}

		int total = 0;
		foreach(var item in GuildManager.Instance.GuildInventoryItems)
		{
			if (item.IsEquippable)
			{
				EquipScreenItemGraphic itemObj = Instantiate(ListItemPrefab, ItemsScrollRect.content).GetComponent<EquipScreenItemGraphic>();
				itemObj.Screen = this;
				itemObj.SetItem(item);
				total++;
			}
		}

		// The post-increment runs on every check. With 5 items, total goes from 5 through 11 while
		// passing, which adds 7 blanks. With 12 or more items, no blanks are added.
		while ((total++) < 12)
		{
			EquipScreenItemGraphic itemObj = Instantiate(ListItemPrefab, ItemsScrollRect.content).GetComponent<EquipScreenItemGraphic>();
			itemObj.Screen = this;
		}
	}

	/// <summary>
	/// Clears the list before the base teardown, so re-enabling needs another SetCharacter call to
	/// refill it.
	/// </summary>
	protected override void OnDisable()
	{
		DestroyLists();
		base.OnDisable();
	}

	/// <summary>
	/// Returns whether the action was consumed. The list only sees input while focus is on the
	/// left, and only actions it leaves unhandled reach the switch below.
	/// </summary>
	private bool HandleInput(TioInputAction action, float inputValue)
	{
		bool handled = false;
		if (FocusingOnLeft)
		{
			handled = ItemsScrollRect.HandleInput(action, inputValue);
		}

		if (!handled)
		{
			switch (action)
			{
				case TioInputAction.CUSTOMIZE:
					if (inputValue != 0)
					{
						GuildManager.Instance.ShowCharacterCustomizer(RosterCard.Character);
						handled = true;
					}
					break;
				case TioInputAction.NEXT_TAB:
					if (inputValue != 0)
					{
						GoToAbilityScreen();
					}
					break;
				case TioInputAction.PREV_TAB:
					if (inputValue != 0)
					{
						GoToDetailsScreen();
					}
					break;
				case TioInputAction.CONFIRM:
					if (inputValue != 0)
					{
						ItemsScrollRect.SelectItem();
						handled = true;
					}
					break;
				// The slots form a grid with head above armor in the left column and weapon above
				// other in the right column. A positive value moves down.
				case TioInputAction.MOVE_VERT:
					if (!FocusingOnLeft)
					{
						if (CurHeadItem.IsHighlighted && inputValue > 0)
						{
							CurHeadItem.SetHighlight(false);
							CurArmorItem.SetHighlight(true);
							handled = true;
						}
						else if (CurWeaponItem.IsHighlighted && inputValue > 0)
						{
							CurWeaponItem.SetHighlight(false);
							CurOtherItem.SetHighlight(true);
							handled = true;
						}
						else if (CurArmorItem.IsHighlighted && inputValue < 0)
						{
							CurArmorItem.SetHighlight(false);
							CurHeadItem.SetHighlight(true);
							handled = true;
						}
						else if (CurOtherItem.IsHighlighted && inputValue < 0)
						{
							CurOtherItem.SetHighlight(false);
							CurWeaponItem.SetHighlight(true);
							handled = true;
						}
					}
					break;
				case TioInputAction.MOVE_HORIZ:
					// From the list, only a positive (rightward) move leaves it. It clears the
					// list highlight and fakes a pointer enter on the head slot with a null event
					// to highlight it.
					if (FocusingOnLeft)
					{
						if (inputValue > 0)
						{
							FocusingOnLeft = false;
							ItemsScrollRect.SetCurHighlight(null);
							CurHeadItem.OnPointerEnter(null);
							handled = true;
						}
					}
					else if (CurHeadItem.IsHighlighted && inputValue != 0)
					{
						CurHeadItem.SetHighlight(false);
						if (inputValue > 0)
                        {
							CurWeaponItem.SetHighlight(true);
						}
						else if (inputValue < 0)
						{
							FocusingOnLeft = true;
							ItemsScrollRect.FocusBasedOnPosition(new Vector2(1000, 0));
						}
						handled = true;
					}
					else if (CurArmorItem.IsHighlighted && inputValue != 0)
					{
						CurArmorItem.SetHighlight(false);
						if (inputValue > 0)
						{
							CurOtherItem.SetHighlight(true);
						}
						else if (inputValue < 0)
						{
							FocusingOnLeft = true;
							ItemsScrollRect.FocusBasedOnPosition(new Vector2(1000, 0));
						}
						handled = true;
					}
					else if (CurWeaponItem.IsHighlighted && inputValue != 0)
					{
						if (inputValue < 0)
						{
							CurWeaponItem.SetHighlight(false);
							CurHeadItem.SetHighlight(true);
							handled = true;
						}
					}
					else if (CurOtherItem.IsHighlighted && inputValue != 0)
					{
						if (inputValue < 0)
						{
							CurOtherItem.SetHighlight(false);
							CurArmorItem.SetHighlight(true);
							handled = true;
						}
					}
					break;
			}
		}
		return handled;
	}

	/// <summary>
	/// Intentionally empty. The detail panel keeps showing the last hovered item.
	/// </summary>
	public void MouseExit(Item item)
	{ }
}
