using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The party on the current expedition: its members in order (the first is the leader), their
/// combat positions, the character whose inventory is shown, the items carried in the party's
/// packs, the quest whose dungeon is being run and the shrine effects that last until the party
/// leaves the dungeon.
/// </summary>
public class PartyManager : MonoBehaviour
{
	public const int MAX_PARTY_MEMBERS = 4;

	/// <summary>
	/// An effect a shrine gave the party, with its amount as the shrine wrote it.
	/// </summary>
	public class ShrineEffect
	{
		public ShrineEffectEnum effect;
		public string value;
	}

	public static PartyManager Instance
	{
		get
		{
			// Lazy lookup: an existing instance in the scene wins; otherwise the Global prefab is
			// spawned, except while the game is shutting down, when null can be returned.
			if (_instance == null)
			{
				_instance = (UnityEngine.Object.FindObjectOfType(typeof(PartyManager)) as PartyManager);
				if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
				{
					GameObject global = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
					_instance = global.GetComponent<PartyManager>();
				}
			}
			return _instance;
		}
	}

	private static PartyManager _instance;

	private List<BaseClass> mParty = new List<BaseClass>();
	private Dictionary<ShortGuid, int[]> mCombatPositions = new Dictionary<ShortGuid, int[]>();
	private int mActiveCharacterIndex;
	private List<Item> mInventoryItems = new List<Item>();

	public List<ShrineEffect> ActiveShrineEffects = new List<ShrineEffect>();
	/// <summary>
	/// Item ids a quest added to the loot of the next battle; the battle's rewards take them.
	/// </summary>
	public List<string> NextEncounterLoot = new List<string>();

	/// <summary>
	/// Node name of the quest whose dungeon the party is running; empty when none.
	/// </summary>
	public string CurrentlActiveQuestBeingRun { get; private set; }
	public bool CanWeRest { get; private set; }

	public IList<Item> InventoryItems
	{
		get { return mInventoryItems; }
	}

	#region Members
	/// <summary>
	/// Adds a member (once) and gives it the first of its preferred combat positions still free.
	/// </summary>
	public void AddPartyMember(BaseClass character)
	{
		if (mParty.Contains(character))
		{
			return;
		}
		mParty.Add(character);
		for (int i = 0; i < MAX_PARTY_MEMBERS; i++)
		{
			BaseClass.DesiredCombatPos pos = character.GetDesiredCombatPos(i);
			if (!IsCombatPosTaken(pos.Col, pos.Row))
			{
				mCombatPositions[character.UNIQUE_ID] = new int[] { (int)pos.Col, (int)pos.Row };
				break;
			}
		}
	}

	public void RemovePartyMember(BaseClass character)
	{
		mParty.Remove(character);
		mCombatPositions.Remove(character.UNIQUE_ID);
		mActiveCharacterIndex = 0;
	}

	public void RemoveAllPartyMembers()
	{
		mParty.Clear();
		mCombatPositions.Clear();
		mActiveCharacterIndex = 0;
	}

	/// <summary>
	/// The members in the order the player arranged them; the first becomes the leader.
	/// </summary>
	public void SetOrder(List<BaseClass> orderedCharacters)
	{
		mParty = new List<BaseClass>(orderedCharacters);
	}

	public List<BaseClass> GetCurrentParty()
	{
		return mParty;
	}

	public List<BaseClass> GetCurrentAliveParty()
	{
		return mParty.FindAll(c => !c.IsDead && c.IsAlive);
	}

	/// <summary>
	/// The living members, the one the enemy hates most first.
	/// </summary>
	public List<BaseClass> GetCurrentAlivePartySortedByMostHated(BaseEnemy enemy)
	{
		return GetCurrentAliveParty().OrderByDescending(c => GetHate(enemy, c)).ToList();
	}

	private float GetHate(BaseClass enemy, BaseClass character)
	{
		if (enemy.mEnemyHateList == null)
		{
			return 0f;
		}
		EnemyHateObject hate = enemy.mEnemyHateList.Find(h => h.Character == character);
		return hate == null ? 0f : hate.CurrentHate + hate.TempHate;
	}

	public BaseClass GetLeader()
	{
		return mParty.Count > 0 ? mParty[0] : null;
	}

	public BaseClass GetCurrentlyActiveCharacter()
	{
		return mParty[mActiveCharacterIndex];
	}

	/// <summary>
	/// Steps the active character forwards (positive) or backwards, wrapping around the party.
	/// </summary>
	public void NextCurrentActiveCharacter(int direction)
	{
		int count = mParty.Count;
		mActiveCharacterIndex = ((mActiveCharacterIndex + direction) % count + count) % count;
	}

	public BaseClass GetPlayerById(ShortGuid id)
	{
		return mParty.Find(c => c.UNIQUE_ID == id);
	}

	public BaseClass GetClassByStageObject(GameObject stageObject)
	{
		return mParty.Find(c => c.StageObject != null && c.StageObject.gameObject == stageObject);
	}

	/// <summary>
	/// The member's combat position as { column, row } (CombatPositionCol, CombatPositionRow).
	/// </summary>
	public int[] GetCombatPos(ShortGuid id)
	{
		return mCombatPositions[id];
	}

	private bool IsCombatPosTaken(CombatPositionCol col, CombatPositionRow row)
	{
		foreach (int[] pos in mCombatPositions.Values)
		{
			if (pos[0] == (int)col && pos[1] == (int)row)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A member died: it is dead for good and leaves the guild's roster.
	/// </summary>
	public void KillCharacter(BaseClass character)
	{
		character.IsDead = true;
		GuildManager.Instance.KillCharacter(character);
	}

	public void AllGenerateSpirit(int amount)
	{
		foreach (BaseClass character in GetCurrentAliveParty())
		{
			character.ModifySpirit(amount);
		}
	}

	/// <summary>
	/// What happened to one member changes how each other member feels about it.
	/// </summary>
	public void AlterRelationshipForEntireParty(BaseClass character, RelationshipAlteringEvent relationshipEvent)
	{
		foreach (BaseClass member in mParty)
		{
			if (member != character)
			{
				member.AlterRelationship(character.UNIQUE_ID, relationshipEvent);
			}
		}
	}

	/// <summary>
	/// Stops every member's stage object where it stands.
	/// </summary>
	public void StopAllPlayerMovements()
	{
		foreach (BaseClass member in mParty)
		{
			if (member.StageObject != null)
			{
				member.StageObject.StopAllCoroutines();
			}
		}
	}

	public void SetCanWeRest(bool canWeRest)
	{
		CanWeRest = canWeRest;
	}
	#endregion

	#region Inventory
	/// <summary>
	/// A stackable item joins the first stack of the same item with room; otherwise it takes a new
	/// place in the packs.
	/// </summary>
	public void AddItemToInventory(Item item)
	{
		if (item.maxStack > 1)
		{
			Item stack = mInventoryItems.Find(i => i.uniqueID == item.uniqueID && i.itenCount + item.itenCount <= i.maxStack);
			if (stack != null)
			{
				stack.itenCount += item.itenCount;
				return;
			}
		}
		mInventoryItems.Add(item);
	}

	/// <summary>
	/// Takes one of the item out of the packs (from the pack's own stack of it, when given another
	/// copy such as the database's); an emptied stack is removed.
	/// </summary>
	public void RemoveItemFromInventory(Item item)
	{
		item = mInventoryItems.Contains(item) ? item : GetItemFromInventory((ShortGuid)item.uniqueID);
		if (item != null && --item.itenCount <= 0)
		{
			mInventoryItems.Remove(item);
		}
	}

	public Item GetItemFromInventory(ShortGuid id)
	{
		return mInventoryItems.Find(i => (ShortGuid)i.uniqueID == id);
	}

	/// <summary>
	/// The id of a carried key for the lock: an item with an attribute named after the lock type.
	/// Empty when the party has none.
	/// </summary>
	public ShortGuid FindKeyItemId(ItemKeyLockType lockType)
	{
		Item key = mInventoryItems.Find(i => i.itemAttributes.Find(a => a.attributeName == lockType.ToString()) != null);
		return key == null ? ShortGuid.Empty : (ShortGuid)key.uniqueID;
	}

	public void AddToNextEncounterLoot(string itemId)
	{
		NextEncounterLoot.Add(itemId);
	}

	/// <summary>
	/// The items the guild's bounties ask to be brought back, for containers to hold.
	/// </summary>
	public List<Item> GetLootableItemsFromBounties()
	{
		List<Item> items = new List<Item>();
		foreach (CachedBounty bounty in GuildManager.Instance.ActiveBounties)
		{
			if (!bounty.HasExpired && bounty.Bounty.QuestItem != ShortGuid.Empty && bounty.Progress < bounty.ProgressGoal)
			{
				Item item = GuildManager.Instance.ItemDataBase.getItemByGUID(bounty.Bounty.QuestItem);
				if (item != null)
				{
					items.Add(item);
				}
			}
		}
		return items;
	}
	#endregion

	#region Quest and dungeon
	public void SetCurretlyActiveQuestWeOnPlaying(string questNodeName)
	{
		CurrentlActiveQuestBeingRun = questNodeName;
	}

	/// <summary>
	/// The party reached the end of the quest's dungeon: the quest is done and waits to be turned
	/// in.
	/// </summary>
	public void CheckForQuestCompletion()
	{
		CachedQuest quest = QuestEngine.Instance.CurrentlyActiveQuest;
		if (quest != null && quest.CurrentQuestState == QuestState.ACTIVE)
		{
			QuestEngine.Instance.UpdateQuestState(quest, QuestState.COMPLETE_BUT_STILL_ACTIVE);
		}
	}

	/// <summary>
	/// Counts the kill for every bounty on the enemy's kind.
	/// </summary>
	public void EnemyKilled(BaseEnemy enemy)
	{
		foreach (CachedBounty bounty in GuildManager.Instance.ActiveBounties)
		{
			if (!bounty.HasExpired && bounty.Progress < bounty.ProgressGoal && enemy.GroupClassifications.Contains(bounty.Bounty.EnemyBountyGroup))
			{
				bounty.Progress++;
			}
		}
	}

	/// <summary>
	/// Each member starts its dungeon stats afresh, counts the mission and grows closer to the
	/// others; the dungeon's objective tracker shows the quest.
	/// </summary>
	public void OnEnterDungeon()
	{
		GameObject.FindGameObjectWithTag("ObjectiveTracker").GetComponent<ObjectiveTrackerUi>().InitObjectiveTracker();
		foreach (BaseClass member in mParty)
		{
			member.EnterDungeon();
			member.NumMissions++;
			AlterRelationshipForEntireParty(member, RelationshipAlteringEvent.ENTERING_DUNGEON_TOGETHER);
		}
		mActiveCharacterIndex = 0;
	}

	/// <summary>
	/// The members leave the dungeon; shrine effects and the camp spot last only while in it, and what
	/// is left in the pack goes back to the guild's storage.
	/// </summary>
	public void OnExitDungeon()
	{
		foreach (BaseClass member in mParty)
		{
			member.ExitDungeon();
		}
		foreach (Item item in mInventoryItems)
		{
			for (int i = 0; i < item.itenCount; i++)
			{
				Item one = item.getCopy();
				one.itenCount = 1;
				GuildManager.Instance.AddItemToGuildInventory(one, true);
			}
		}
		mInventoryItems.Clear();
		ActiveShrineEffects.Clear();
		CanWeRest = false;
	}

	/// <summary>
	/// Before the expedition summary: each member's last mission day is today.
	/// </summary>
	public void PrepareForEndOfDungeon()
	{
		foreach (BaseClass member in mParty)
		{
			member.LastDayOfMission = WorldInfo.Instance.CurrentDaySinceStartOfTime;
		}
	}
	#endregion
}
