/*
 * Panel for using consumable items from the party inventory. openUi places each consumable into an
 * existing slot object in the scroll rect, with this panel as the slot's Screen. In combat, a
 * selected item either goes to a queued UseItemSkill or is consumed on the current character,
 * ending the turn. Outside combat, a popup picks a living party member instead. Closing waits a
 * frame, can end the turn, then empties every slot. A right mouse release closes without ending
 * the turn, and hovering shows a HoverText tooltip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UseItemUi : MonoBehaviour, IEquipmentItemSelectable
{

	[SerializeField]
	TioScrollRect ItemsScrollRect;

	public GameObject prefabItem;
	RectTransform rectTransform;
	GameObject HoverText;
	public List<Item> ItemsInInventory = new List<Item>();
	private int numRows = 1;


	public void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		// The panel starts hidden until openUi.
		gameObject.SetActive(false);
	}
	public void openUi()
	{
		gameObject.SetActive(true);
		numRows = 1;
		for (int i = 0; i < PartyManager.Instance.InventoryItems.Count; i++)
		{
			if (PartyManager.Instance.InventoryItems[i].IsConsumable)
			{
				addItem(PartyManager.Instance.InventoryItems[i]);
			}
		}
	}

	public void closeUi(bool endTurn)
	{
		MouseExit(null);
		// A coroutine can't start on an inactive object, so closing an already hidden panel does
		// nothing and ends no turn.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(WaitToClose(endTurn));
		}
	}

	IEnumerator WaitToClose(bool endTurn)
	{
		// Ending the turn, clearing and hiding all happen one frame after the close request.
		yield return null;

		if (endTurn)
		{
			CombatEngineTIO.Instance.OnAttackAnimComplete();
		}
		RemoveAllFromSlots();
		gameObject.SetActive(false);
	}

	public void removeItemFromInventory(Item item)
	{
	}

	public void addItem(Item item)
	{

		// The nth consumable added fills the nth child, so the content needs at least as many slot
		// children as there are consumables.
		var itemScreenObj = ItemsScrollRect.content.GetChild(ItemsInInventory.Count).GetComponent<EquipScreenItemGraphic>();
		itemScreenObj.Screen = this;
		itemScreenObj.SetItem(item);
		ItemsInInventory.Add(item);
		updateItemList();
	}

	public void updateItemList()
	{
	}

	public void RemoveAllFromSlots()
	{
		// A fresh list restarts slot filling at child 0 on the next open.
		ItemsInInventory = new List<Item>();
		foreach (Transform child in ItemsScrollRect.content.transform)
		{
			var item = child.GetComponent<EquipScreenItemGraphic>();
			item.Screen = null;
			item.SetItem(null);
		}
	}

	public void ItemSelected(Item item, bool equipItem)
	{

		if (StateManager.Instance.CurrentGameState == GameState.Combat)
		{
			EventManager.Instance.TriggerInventoryClosed(null);
			// A queued UseItemSkill receives the item, and the turn is not ended here.
			if (CombatEngineTIO.Instance.QueuedAbility is UseItemSkill)
			{
				(CombatEngineTIO.Instance.QueuedAbility as UseItemSkill).OnItemSelect(item);
				closeUi(false);
			}
			else
			{
				GuildManager.Instance.OnConsumeItem(item, CombatEngineTIO.Instance.GetCurrentCharactersTurn());
				closeUi(true);
			}
		}
		else
		{
			// Outside combat the panel closes right away with endTurn true while the popup stays
			// open. Picking a member later consumes the item on that member.
			GenPop popup = PopupManager.Instance.SpawnGenPop("Use Item", "Select who to use the " + item.DisplayName + " on.\n(PLACEHOLDER UI)");
			foreach (BaseClass bc in PartyManager.Instance.GetCurrentAliveParty())
			{
				popup.AddButton(bc.CharacterInfo.FirstLastName, delegate ()
				{
					foreach (BaseClass bc2 in PartyManager.Instance.GetCurrentAliveParty())
					{
						CombatEngineTIO.Instance.GetPlayerStatsUI(bc2).OnOff();
					}
					GuildManager.Instance.OnConsumeItem(item, bc);

					popup.Shutdown();
				}, delegate ()
				{
					foreach (BaseClass bc2 in PartyManager.Instance.GetCurrentAliveParty())
					{
						CombatEngineTIO.Instance.GetPlayerStatsUI(bc2).OnOff();
					}
					CombatEngineTIO.Instance.GetPlayerStatsUI(bc).OnOver();
				});
			}
			popup.AddButton("Cancel", delegate ()
			{
				foreach (BaseClass bc2 in PartyManager.Instance.GetCurrentAliveParty())
				{
					CombatEngineTIO.Instance.GetPlayerStatsUI(bc2).OnOff();
				}
				popup.Shutdown();
			}, delegate ()
			{
				foreach (BaseClass bc2 in PartyManager.Instance.GetCurrentAliveParty())
				{
					CombatEngineTIO.Instance.GetPlayerStatsUI(bc2).OnOff();
				}
			});
			popup.Show();

			EventManager.Instance.TriggerInventoryClosed(null);
			closeUi(true);
		}

	}

	public void Update()
	{
		// Mouse button 1 is the right button; its release closes the panel.
		if (Input.GetMouseButtonUp(1))
		{
			closeUi(false);
		}
	}

	public void MouseOver(Item item)
	{
		BaseClass character = CombatEngineTIO.Instance.GetCurrentCharactersTurn();
		if (character != null)
		{
			character.StageObject.ShowOutline(true);
		}

		// Any previous tooltip is destroyed first, so at most one exists.
		if (HoverText != null)
		{
			Destroy(HoverText);
		}
		HoverText = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/TextInteraction/HoverText.prefab"), new Vector3(0, 0), Quaternion.identity);
		HoverText.GetComponent<HoverText>().SetText(item.DisplayName + "\n\n" + item.itemDesc, gameObject);
		// Parented under the object named Canvas, keeping its local position.
		HoverText.transform.SetParent(GameObject.Find("Canvas").transform, false);
	}

	public void MouseExit(Item item)
	{
		// The argument is not used, which lets closeUi pass null.
		BaseClass character = CombatEngineTIO.Instance.GetCurrentCharactersTurn();
		if (character != null)
		{
			character.StageObject.ShowOutline(false);
		}
		if (HoverText != null)
		{
			Destroy(HoverText.gameObject);
		}
	}
}
