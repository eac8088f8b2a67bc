/*
 * Coordinates the player's inventory windows (main, character and loot) and the flow of using a
 * consumable. Start caches each window's Inventory and hides it, and OnEnable/OnDisable hook
 * Inventory's static equip, unequip, consume and can-equip events plus the inventory-closed event.
 * Consuming outside combat enters the UsingItem state, outlines every alive party member and waits
 * for one to be clicked. In combat the item applies at once to the character whose turn it is.
 * ExitUseItem removes the targeting hooks and returns to the Inventory state; it runs on cancel
 * input, when the inventory system closes and after a target is chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInventory : MonoBehaviour
{
	/// <summary>
	/// Searches the scene on first access and caches the result in _instance; while nothing is
	/// found it searches again on each access and returns null.
	/// </summary>
	public static PlayerInventory Instance
	{
		get
		{
			if (PlayerInventory._instance == null)
			{
				PlayerInventory._instance = (UnityEngine.Object.FindObjectOfType(typeof(PlayerInventory)) as PlayerInventory);
			}
			return PlayerInventory._instance;
		}
	}

	/// <summary>
	/// These subscriptions must mirror the removals in OnDisable, or a disabled component would
	/// keep receiving the static Inventory events.
	/// </summary>
	public void OnEnable()
	{
		Inventory.ItemEquip += this.OnBackpack;
		Inventory.UnEquipItem += this.UnEquipBackpack;
		Inventory.ItemEquip += this.OnGearItem;
		Inventory.ItemConsumed += this.OnConsumeItem;
		Inventory.UnEquipItem += this.OnUnEquipItem;
		Inventory.CanWeEquipItem += this.CanWeEquipWeapon;
		EventManager.Instance.OnInventoryClosed += new EventManager.InventoryClosed(this.OnInventoryClosed);
	}

	public void OnDisable()
	{
		Inventory.ItemEquip -= this.OnBackpack;
		Inventory.UnEquipItem -= this.UnEquipBackpack;
		Inventory.ItemEquip -= this.OnGearItem;
		Inventory.ItemConsumed -= this.OnConsumeItem;
		Inventory.UnEquipItem -= this.OnUnEquipItem;
		Inventory.CanWeEquipItem -= this.CanWeEquipWeapon;
		EventManager.Instance.OnInventoryClosed -= new EventManager.InventoryClosed(this.OnInventoryClosed);
	}

	/// <summary>
	/// Closing any inventory ends item targeting; ExitUseItem does nothing unless the state is
	/// UsingItem.
	/// </summary>
	private void OnInventoryClosed(Inventory inventory)
	{
		if (inventory != null && inventory.tag == "LootOverlay")
		{
		}
		this.ExitUseItem();
	}

	/// <summary>
	/// Non-weapons always pass; only weapons are checked against the currently active character.
	/// </summary>
	private bool CanWeEquipWeapon(Item item)
	{
		return item.itemType != ItemType.Weapon || PartyManager.Instance.GetCurrentlyActiveCharacter().CanWeEquipWeapon(item);
	}

	private void OnBackpack(Item item)
	{
	}

	private void UnEquipBackpack(Item item)
	{
	}

	/// <summary>
	/// Each referenced window is optional; only assigned ones are cached and deactivated, so they
	/// start hidden. The tooltip is found by its tag.
	/// </summary>
	private void Start()
	{
		if (this.postCombatRewardsGameObject != null)
		{
			this.postCombatRewardScreen = this.postCombatRewardsGameObject.GetComponent<Inventory>();
			this.postCombatRewardsGameObject.SetActive(false);
		}
		if (GameObject.FindGameObjectWithTag("Tooltip") != null)
		{
			this.toolTip = GameObject.FindGameObjectWithTag("Tooltip").GetComponent<Tooltip>();
		}
		if (this.inventory != null)
		{
			this.mainInventory = this.inventory.GetComponent<Inventory>();
			this.mainInventory.gameObject.SetActive(false);
		}
		if (this.characterSystem != null)
		{
			this.characterSystemInventory = this.characterSystem.GetComponent<Inventory>();
			this.characterSystemInventory.gameObject.SetActive(false);
		}
		if (this.lootSystem != null)
		{
			this.lootSystemInventory = this.lootSystem.GetComponent<Inventory>();
			this.lootSystemInventory.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Clears the current outline and redraws it in cyan, replacing the yellow targeting outline
	/// while the unit is hovered.
	/// </summary>
	private void HighlightUnit(object sender, EventArgs e)
	{
		if (sender is BaseUnitStageObject)
		{
			BaseUnitStageObject baseUnitStageObject = sender as BaseUnitStageObject;
			baseUnitStageObject.ShowOutline(false);
			baseUnitStageObject.ShowOutline(true, Color.cyan, true);
		}
	}

	/// <summary>
	/// Restores the yellow targeting outline when the pointer leaves a unit.
	/// </summary>
	private void UnitDehighlighted(object sender, EventArgs e)
	{
		if (sender is BaseUnitStageObject)
		{
			BaseUnitStageObject baseUnitStageObject = sender as BaseUnitStageObject;
			baseUnitStageObject.ShowOutline(false);
			baseUnitStageObject.ShowOutline(true, Color.yellow, false);
		}
	}

	/// <summary>
	/// A clicked party member receives the pending item and targeting ends. The state returns to
	/// Inventory even when the sender is not a stage object.
	/// </summary>
	private void UnitClicked(object sender, EventArgs e)
	{
		if (sender is BaseUnitStageObject)
		{
			BaseUnitStageObject user = sender as BaseUnitStageObject;
			this.ConsumedItemUsed(user);
			this.ExitUseItem();
		}
		StateManager.Instance.ChangeGameState(GameState.Inventory);
	}

	/// <summary>
	/// Applies each attribute of the pending item by name. RestoreHP heals by the attribute value,
	/// RestoreSpirit changes spirit by it, and UseBandage removes bleed, applies a bandage and
	/// heals 50. An item with two RestoreHP entries therefore heals twice. In combat the turn then
	/// advances. Finally the item's own effects run and the pending item is cleared, so
	/// CurrentItemInUseTemp must already be set by OnConsumeItem.
	/// </summary>
	private void ConsumedItemUsed(BaseUnitStageObject user)
	{
		Item item = this.CurrentItemInUseTemp.item;
		for (int i = 0; i < item.itemAttributes.Count; i++)
		{
			if (item.itemAttributes[i].attributeName == "RestoreHP")
			{
				FModSounds.Instance.PlayOneShot(FModEvents.UseHealingPotion);
				user.CharacterClass.HealSelf(item.itemAttributes[i].attributeValue);
			}
			else if (item.itemAttributes[i].attributeName == "RestoreSpirit")
			{
				FModSounds.Instance.PlayOneShot(FModEvents.UseSpiritPotion);
				user.CharacterClass.ModifySpirit(item.itemAttributes[i].attributeValue);
			}
			else if (item.itemAttributes[i].attributeName == "UseBandage")
			{
				FModSounds.Instance.PlayOneShot(FModEvents.UseBandage);
				user.CharacterClass.RemoveDebuffByType(ResistType.BLEED);
				user.CharacterClass.ApplyBandage();
				user.CharacterClass.HealSelf(50, false);
				CombatEngineTIO.Instance.UpdatePlayerStatsUI(user.CharacterClass);
			}
		}
		if (CombatEngineTIO.Instance.IsCombatActive)
		{
			CombatEngineTIO.Instance.GoToNextTurn();
		}
		this.CurrentItemInUseTemp.ItemEffectsActivated();
		this.CurrentItemInUseTemp = null;
	}

	/// <summary>
	/// Outside combat, other items are made unusable and each alive party member becomes clickable
	/// so the player can pick a target. In combat there is no picking: the item applies to the
	/// current turn's character, and the inventory and use-item UI close.
	/// </summary>
	public void OnConsumeItem(ConsumeItem consumable)
	{
		this.CurrentItemInUseTemp = consumable;
		if (!CombatEngineTIO.Instance.IsCombatActive)
		{
			this.mainInventory.SetItemsUsable(false);
			IList<BaseClass> currentAliveParty = PartyManager.Instance.GetCurrentAliveParty();
			for (int i = 0; i < currentAliveParty.Count; i++)
			{
				currentAliveParty[i].StageObject.ShowOutline(true, Color.yellow, false);
				currentAliveParty[i].StageObject.UnitClicked += this.UnitClicked;
				currentAliveParty[i].StageObject.UnitHighlighted += this.HighlightUnit;
				currentAliveParty[i].StageObject.UnitDehighlighted += this.UnitDehighlighted;
				currentAliveParty[i].StageObject.SetMouseOverCollisionEnabled(true);
			}
			StateManager.Instance.ChangeGameState(GameState.UsingItem);
		}
		else
		{
			// The state is set to Combat first, so the ExitUseItem call inside
			// CloseInventorySystem leaves the state unchanged.
			StateManager.Instance.ChangeGameState(GameState.Combat);
			this.ConsumedItemUsed(CombatEngineTIO.Instance.GetCurrentCharactersTurn().StageObject);
			this.CloseInventorySystem();
			this.useItemUi.GetComponent<UseItemUi>().closeUi(true);
		}
	}

	/// <summary>
	/// Closes the use-item UI with false, while the in-combat path passes true; it is skipped when
	/// the UI or its component is missing.
	/// </summary>
	public void ForceCloseUseItemUi()
	{
		if (this.useItemUi != null && this.useItemUi.GetComponent<UseItemUi>() != null)
		{
			this.useItemUi.GetComponent<UseItemUi>().closeUi(false);
		}
	}

	/// <summary>
	/// For gear, the active character first unequips whatever item it holds for the same item type,
	/// then equips the new one, which is taken out of the guild inventory. Consumables skip this
	/// step.
	/// </summary>
	public void OnGearItem(Item item)
	{
		if (item.itemType != ItemType.Consumable)
		{
			Item equippedItem = PartyManager.Instance.GetCurrentlyActiveCharacter().GetEquipedItem(item.itemType);
			PartyManager.Instance.GetCurrentlyActiveCharacter().UnequpItem(equippedItem);
			PartyManager.Instance.GetCurrentlyActiveCharacter().EquipItem(item);
			GuildManager.Instance.RemoveItemFromGuildInventory(item);
		}
		for (int i = 0; i < item.itemAttributes.Count; i++)
		{
		}
	}

	public void OnUnEquipItem(Item item)
	{
		if (item.itemType != ItemType.Consumable)
		{
			PartyManager.Instance.GetCurrentlyActiveCharacter().UnequpItem(item);
		}
		for (int i = 0; i < item.itemAttributes.Count; i++)
		{
		}
	}

	/// <summary>
	/// Opens only if the loot window is not already active, places it 150 units below its anchor
	/// and stops all player movement.
	/// </summary>
	public void OpenLootWindow(List<LootDetails> loot)
	{
		if (!this.lootSystem.activeSelf)
		{
			this.lootSystemInventory.openInventory(loot);
			this.lootSystemInventory.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -150f);
			PartyManager.Instance.StopAllPlayerMovements();
		}
	}

	/// <summary>
	/// Hides the tooltip, empties the slots and closes the character window, then returns control
	/// to the player.
	/// </summary>
	public void CloseCharacterSystem()
	{
		if (this.toolTip != null)
		{
			this.toolTip.deactivateTooltip();
		}
		this.characterSystemInventory.RemoveAllFromSlots();
		this.characterSystemInventory.closeInventory();
		StateManager.Instance.ChangeGameState(GameState.PlayerControl);
	}

	/// <summary>
	/// Works as a toggle, but only from PlayerControl or Inventory: it opens the character window
	/// if hidden and closes it otherwise.
	/// </summary>
	public void OpenCharacterSystem()
	{
		if (StateManager.Instance.CurrentGameState == GameState.PlayerControl || StateManager.Instance.CurrentGameState == GameState.Inventory)
		{
			if (!this.characterSystem.activeSelf)
			{
				this.characterSystemInventory.openInventory();
				StateManager.Instance.ChangeGameState(GameState.Inventory);
				return;
			}
			this.CloseCharacterSystem();
		}
	}

	/// <summary>
	/// Toggles the use-item UI in four states, with its active state deciding the direction.
	/// Closing also shuts the main inventory, which ends any targeting.
	/// </summary>
	public void OpenInventory()
	{
		if (StateManager.Instance.CurrentGameState == GameState.DungeonTileView || StateManager.Instance.CurrentGameState == GameState.PlayerControl || StateManager.Instance.CurrentGameState == GameState.Combat || StateManager.Instance.CurrentGameState == GameState.Inventory)
		{
			if (this.useItemUi.activeInHierarchy)
			{
				this.CloseInventorySystem();
				UseItemUi closingUi = this.useItemUi.GetComponent<UseItemUi>();
				closingUi.closeUi(false);
				return;
			}
			UseItemUi openingUi = this.useItemUi.GetComponent<UseItemUi>();
			openingUi.openUi();
		}
	}

	/// <summary>
	/// ExitUseItem runs first, so the targeting hooks on party members are removed before the
	/// window closes.
	/// </summary>
	public void CloseInventorySystem()
	{
		this.ExitUseItem();
		if (this.toolTip != null)
		{
			this.toolTip.deactivateTooltip();
		}
		this.mainInventory.RemoveAllFromSlots();
		this.mainInventory.closeInventory();
	}

	private void Update()
	{
		if ((StateManager.Instance.CurrentGameState != GameState.Combat && StateManager.Instance.CurrentGameState != GameState.DungeonTileView) || StateManager.Instance.CurrentGameState != GameState.Inventory)
		{
			// Cancel input while a target is being chosen aborts the item use.
			if (StateManager.Instance.CurrentGameState == GameState.UsingItem && TioInputManager.Instance.HandleInput(TioInputAction.CANCEL) != 0f)
			{
				this.ExitUseItem();
				return;
			}
		}
	}

	/// <summary>
	/// Acts only in the UsingItem state, so a second call does nothing once the state has become
	/// Inventory. It removes the outlines, handlers and mouse-over collision that OnConsumeItem
	/// added to the alive party.
	/// </summary>
	private void ExitUseItem()
	{
		if (StateManager.Instance.CurrentGameState == GameState.UsingItem)
		{
			IList<BaseClass> currentAliveParty = PartyManager.Instance.GetCurrentAliveParty();
			for (int i = 0; i < currentAliveParty.Count; i++)
			{
				currentAliveParty[i].StageObject.ShowOutline(false);
				currentAliveParty[i].StageObject.UnitClicked -= this.UnitClicked;
				currentAliveParty[i].StageObject.UnitHighlighted -= this.HighlightUnit;
				currentAliveParty[i].StageObject.UnitDehighlighted -= this.UnitDehighlighted;
				currentAliveParty[i].StageObject.SetMouseOverCollisionEnabled(false);
			}
			this.mainInventory.SetItemsUsable(true);
			this.CurrentItemInUseTemp = null;
			StateManager.Instance.ChangeGameState(GameState.Inventory);
		}
	}

	public static PlayerInventory _instance;

	public GameObject inventory;

	public GameObject characterSystem;

	public GameObject postCombatRewardsGameObject;

	public GameObject lootSystem;

	public GameObject useItemUi;

	private Inventory postCombatRewardScreen;

	private Inventory mainInventory;

	private Inventory characterSystemInventory;

	private Inventory lootSystemInventory;

	private Tooltip toolTip;

	/// <summary>
	/// The consumable chosen in OnConsumeItem that is waiting for a target; ConsumedItemUsed and
	/// ExitUseItem reset it to null.
	/// </summary>
	private ConsumeItem CurrentItemInUseTemp;

	private int normalSize = 3;
}
