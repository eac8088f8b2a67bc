/*
 * Holds one running instance of a quest template: its resolved name and text, expiry countdown,
 * linked city, house and kingdom, rewards, objectives, synergy bonuses, dungeon time modifiers and
 * string vars. The constructor fills random synergy bonuses and fixed time modifiers.
 * Quest.CreateCachedQuest then sets the template-derived fields, and AdvanceDay counts the expiry
 * down. SaveData and LoadData are a matched pair that write and read the same fields in the same
 * order. Linked cities, houses and kingdoms are stored as strings, which the realm and house
 * managers resolve again on load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CachedQuest
{
	/// <summary>
	/// Joins with one space, so an empty last name leaves a trailing space.
	/// </summary>
	public string QuestGiverFirstLastName
	{
		get
		{
			return this.QuestGiverFirstName + " " + this.QuestGiverLastName;
		}
	}

	public string DungeonLocation { get; set; }

	/// <summary>
	/// Takes the descriptor from the quest engine's currently active quest, not from this
	/// instance's template; only when that is empty does it log a warning and use the display name
	/// of this template's tileset.
	/// </summary>
	public string DungeonLocationName
	{
		get
		{
			string dungeonLocationNameDescriptor = QuestEngine.Instance.CurrentlyActiveQuest.Quest.DungeonLocationNameDescriptor;
			if (!(dungeonLocationNameDescriptor == string.Empty))
			{
				return QuestEngine.Instance.CurrentlyActiveQuest.Quest.DungeonLocationNameDescriptor;
			}
			Debug.LogWarning("Couldn't find a dungeon name descriptor so falling back to the tileset name");
			return TileEngineHelper.Instance.GetTilesetDetails(this.Quest.Tileset).Name;
		}
	}

	public int Difficulty { get; set; }

	/// <summary>
	/// A fresh instance starts with ObjectiveComplete set to "0", one randomly chosen synergy bonus
	/// from each of the four tiers, difficulty 1 and three dungeon time modifiers.
	/// </summary>
	public CachedQuest()
	{
		this.Vars[CachedQuest.VAR_OBJECTIVE_COMPLETE] = "0";
		this.DungeonLocation = string.Empty;
		// Random.Range with int arguments excludes its upper bound, so each pick is a valid index
		// into its tier array.
		this.SynergyBonuses.Add(new SynergyBonusObject(SynergyBonusObject.Tier1[UnityEngine.Random.Range(0, SynergyBonusObject.Tier1.Length)]));
		this.SynergyBonuses.Add(new SynergyBonusObject(SynergyBonusObject.Tier2[UnityEngine.Random.Range(0, SynergyBonusObject.Tier2.Length)]));
		this.SynergyBonuses.Add(new SynergyBonusObject(SynergyBonusObject.Tier3[UnityEngine.Random.Range(0, SynergyBonusObject.Tier3.Length)]));
		this.SynergyBonuses.Add(new SynergyBonusObject(SynergyBonusObject.Tier4[UnityEngine.Random.Range(0, SynergyBonusObject.Tier4.Length)]));
		// Every new instance gets these three modifiers, added in this order.
		List<string> fixedTimeMods = new List<string>();
		fixedTimeMods.Add(TimePartyModEnum.HEAVY_EYES.ToString());
		fixedTimeMods.Add(TimePartyModEnum.CLAIRVOYANCE.ToString());
		fixedTimeMods.Add(TimePartyModEnum.HARROWING_EXPERIENCE.ToString());
		this.Difficulty = 1;
		if (fixedTimeMods.Count > 0)
		{
			for (int i = 0; i < fixedTimeMods.Count; i++)
			{
				this.DungeonTimeMods.Add(Utility.GetEnumFromString<TimePartyModEnum>(fixedTimeMods[i]));
			}
			return;
		}
		for (int j = 0; j < 3; j++)
		{
			IList<TimePartyModEnum> tierMods = new List<TimePartyModEnum>(DynamicDataManager.Instance.DungeonTimePartyModsByTier[j]);
			foreach (TimePartyModEnum item in this.DungeonTimeMods)
			{
				tierMods.Remove(item);
			}
			float totalWeight = 0f;
			int count = tierMods.Count;
			for (int k = 0; k < count; k++)
			{
				totalWeight += DynamicDataManager.Instance.DungeonTimePartyMods[tierMods[k]].Weight;
			}
			float roll = UnityEngine.Random.Range(0f, totalWeight);
			for (int l = 0; l < count; l++)
			{
				TimePartyModifier timePartyModifier = DynamicDataManager.Instance.DungeonTimePartyMods[tierMods[l]];
				if (roll < timePartyModifier.Weight)
				{
					this.DungeonTimeMods.Add(timePartyModifier.ModEnum);
					break;
				}
				roll -= timePartyModifier.Weight;
			}
		}
	}

	/// <summary>
	/// The value is saved and loaded with the rest of Vars.
	/// </summary>
	public void MarkObjectiveComplete()
	{
		this.Vars[CachedQuest.VAR_OBJECTIVE_COMPLETE] = "1";
	}

	/// <summary>
	/// Raises the add-quest event on every call, passing this whole cached quest, so adding several
	/// objectives fires it once per objective.
	/// </summary>
	public void AddObjective(QuestObjective o)
	{
		this.Objectives.Add(o);
		EventManager.Instance.TriggerAddQuest(this);
	}

	/// <summary>
	/// With onlyFirstActive, returns just the first ACTIVE objective's text; otherwise the
	/// descriptions are joined by newlines, with none after the last.
	/// </summary>
	public string GetObjectiveText(bool onlyFirstActive)
	{
		string text = string.Empty;
		for (int i = 0; i < this.Objectives.Count; i++)
		{
			QuestObjective questObjective = this.Objectives[i];
			text += questObjective.ShortDescription;
			if (i < this.Objectives.Count - 1)
			{
				text += "\n";
			}
			// Tested after the description is appended; if no objective is ACTIVE, the full
			// newline-joined text is returned even when onlyFirstActive is true.
			if (onlyFirstActive && questObjective.Status == QuestObjectiveStatus.ACTIVE)
			{
				return questObjective.ShortDescription;
			}
		}
		return text;
	}

	/// <summary>
	/// A DaysUntilExpiring of -1 means the quest never expires. Returns true only on the call that
	/// brings the count to 0; that call also marks the quest expired and plays the template's
	/// expiration event if one is named. Trace: 2 to 1 returns false, 1 to 0 returns true, and a
	/// further call takes 0 to -1 and returns false, after which the count stays at -1.
	/// </summary>
	public bool AdvanceDay()
	{
		if (this.DaysUntilExpiring != -1 && --this.DaysUntilExpiring == 0)
		{
			this.HasExpired = true;
			if (this.Quest.ExpirationEvent != string.Empty)
			{
				ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(this.Quest.ExpirationEvent);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// A template with a null or empty first name gets a random human first and last name matching
	/// questGiverIsMale; otherwise both names are copied from the template, even if the last name
	/// is empty.
	/// </summary>
	public void GenerateQuestGiverDetails()
	{
		if (this.Quest.questGiverFirstName == null || this.Quest.questGiverFirstName == string.Empty)
		{
			if (this.Quest.questGiverIsMale)
			{
				this.QuestGiverFirstName = IronOathNameGenerator.Instance.GetHumanMaleFirstName();
				this.QuestGiverLastName = IronOathNameGenerator.Instance.GetHumanMaleLastName();
				return;
			}
			this.QuestGiverFirstName = IronOathNameGenerator.Instance.GetHumanFemaleFirstName();
			this.QuestGiverLastName = IronOathNameGenerator.Instance.GetHumanFemaleLastName();
			return;
		}
		else
		{
			this.QuestGiverFirstName = this.Quest.questGiverFirstName;
			this.QuestGiverLastName = this.Quest.questGiverLastName;
		}
	}

	/// <summary>
	/// The field order here must match LoadData exactly, since the reader reads values by position;
	/// adding or moving a value needs the same change in both methods.
	/// </summary>
	public void SaveData(ES2Writer writer)
	{
		// Only the template's node name is stored; LoadData looks the template up again through
		// the quest engine.
		writer.Write(this.Quest.NodeName);
		writer.Write(this.CurrentQuestState);
		writer.Write(this.Name);
		writer.Write(this.HasExpired);
		writer.Write(this.Description);
		writer.Write(this.DaysUntilExpiring);
		writer.Write(this.DayQuestReceived);
		writer.Write(this.TurnInLocation);
		writer.Write(this.Objectives.Count);
		foreach (QuestObjective questObjective in this.Objectives)
		{
			questObjective.SaveData(writer);
		}
		// Linked objects are saved as identifying strings, with an empty string standing for none:
		// the city by name, the house by its unique id and the kingdom by name.
		writer.Write((this.CityAssociatedWithQuest == null) ? string.Empty : this.CityAssociatedWithQuest.CityName);
		writer.Write((this.HouseAssociatedWithQuest == null) ? string.Empty : this.HouseAssociatedWithQuest.UNIQUE_ID.ToString());
		writer.Write((this.KingdomAssociatedWithQuest == null) ? string.Empty : this.KingdomAssociatedWithQuest.Name);
		this.Rewards.SaveData(writer);
		writer.Write((this.CityNegativelyAssociatedWithQuest == null) ? string.Empty : this.CityNegativelyAssociatedWithQuest.CityName);
		writer.Write((this.HouseNegativelyAssociatedWithQuest == null) ? string.Empty : this.HouseNegativelyAssociatedWithQuest.UNIQUE_ID.ToString());
		writer.Write(this.HasLocation);
		writer.Write(this.DungeonLocation);
		// This bool flag precedes the shrine block so the reader knows whether that block follows.
		writer.Write(this.ShrineData != null);
		if (this.ShrineData != null)
		{
			this.ShrineData.SaveData(writer);
		}
		// Each bonus is written as an id and value pair after the count; LoadData rebuilds the
		// objects from those two values.
		writer.Write(this.SynergyBonuses.Count);
		for (int i = 0; i < this.SynergyBonuses.Count; i++)
		{
			writer.Write(this.SynergyBonuses[i].BonusId);
			writer.Write(this.SynergyBonuses[i].value);
		}
		writer.Write(this.Vars);
		writer.Write<string>(this.QuestNotes);
		writer.Write(this.QuestGiverFirstName);
		writer.Write(this.QuestGiverLastName);
		// Time mods are stored as their integer enum values, so renumbering TimePartyModEnum
		// changes what saved data loads as.
		writer.Write(this.DungeonTimeMods.Count);
		foreach (TimePartyModEnum value in this.DungeonTimeMods)
		{
			writer.Write((int)value);
		}
		writer.Write(this.Difficulty);
		writer.Write(this.GoldReceivedOnQuest);
		writer.Write(this.RenownGainedOnQuest);
		writer.Write(this.ReputationGainedOnQuest);
		writer.Write(this.CompanyPerkPointsGainedOnQuest);
		writer.Write(this.PrimaryFactionAssociated);
	}

	/// <summary>
	/// Reads values back in the order SaveData wrote them; each read consumes the next value, so a
	/// single mismatch shifts every later read.
	/// </summary>
	public void LoadData(ES2Reader reader)
	{
		string nodeName = reader.Read<string>();
		this.Quest = QuestEngine.Instance.GetQuestByNodeName(nodeName);
		this.CurrentQuestState = reader.Read<QuestState>();
		this.Name = reader.Read<string>();
		this.HasExpired = reader.Read<bool>();
		this.Description = reader.Read<string>();
		this.DaysUntilExpiring = reader.Read<int>();
		this.DayQuestReceived = reader.Read<int>();
		this.TurnInLocation = reader.Read<string>();
		int objectiveCount = reader.Read<int>();
		for (int i = 0; i < objectiveCount; i++)
		{
			QuestObjective questObjective = new QuestObjective();
			questObjective.LoadData(reader);
			// Loaded objectives are appended to the existing list, which starts empty on a new
			// instance.
			this.Objectives.Add(questObjective);
		}
		string cityName = reader.Read<string>();
		string houseId = reader.Read<string>();
		string kingdomName = reader.Read<string>();
		// An empty saved string restores null; any other value is looked up by name, or parsed
		// back into a ShortGuid to key the house table.
		this.CityAssociatedWithQuest = ((cityName == string.Empty) ? null : RealmSimManager.Instance.CitiesDictionary[cityName]);
		this.HouseAssociatedWithQuest = ((houseId == string.Empty) ? null : SimHouseDataManager.Instance.Houses[new ShortGuid(houseId)]);
		this.KingdomAssociatedWithQuest = ((kingdomName == string.Empty) ? null : RealmSimManager.Instance.GetKingdom(kingdomName));
		this.Rewards.LoadData(reader);
		string negativeCityName = reader.Read<string>();
		string negativeHouseId = reader.Read<string>();
		this.CityNegativelyAssociatedWithQuest = ((negativeCityName == string.Empty) ? null : RealmSimManager.Instance.CitiesDictionary[negativeCityName]);
		this.HouseNegativelyAssociatedWithQuest = ((negativeHouseId == string.Empty) ? null : SimHouseDataManager.Instance.Houses[new ShortGuid(negativeHouseId)]);
		this.HasLocation = reader.Read<bool>();
		this.DungeonLocation = reader.Read<string>();
		if (reader.Read<bool>())
		{
			this.ShrineData.LoadData(reader);
		}
		int synergyBonusCount = reader.Read<int>();
		// Cleared first because the constructor already added four random bonuses; without this,
		// the loaded bonuses would follow them.
		this.SynergyBonuses.Clear();
		for (int j = 0; j < synergyBonusCount; j++)
		{
			SynergyBonuses bonus = reader.Read<SynergyBonuses>();
			SynergyBonusObject synergyBonusObject = new SynergyBonusObject(bonus);
			synergyBonusObject.value = reader.Read<float>();
			this.SynergyBonuses.Add(synergyBonusObject);
		}
		this.Vars = reader.ReadDictionary<string, string>();
		this.QuestNotes = reader.ReadList<string>();
		this.QuestGiverFirstName = reader.Read<string>();
		this.QuestGiverLastName = reader.Read<string>();
		int timeModCount = reader.Read<int>();
		// Replaced rather than appended to, since the constructor already filled the list with
		// three fixed modifiers.
		this.DungeonTimeMods = new List<TimePartyModEnum>();
		for (int k = 0; k < timeModCount; k++)
		{
			this.DungeonTimeMods.Add((TimePartyModEnum)reader.Read<int>());
		}
		this.Difficulty = reader.Read<int>();
		this.GoldReceivedOnQuest = reader.Read<int>();
		this.RenownGainedOnQuest = reader.Read<int>();
		this.ReputationGainedOnQuest = reader.Read<int>();
		this.CompanyPerkPointsGainedOnQuest = reader.Read<int>();
		this.PrimaryFactionAssociated = reader.Read<string>();
	}

	public Quest Quest;

	public QuestState CurrentQuestState;

	public string Name;

	public bool HasExpired;

	public string Description;

	public string TurnInLocation;

	/// <summary>
	/// -1 means no expiry; AdvanceDay skips the countdown for it.
	/// </summary>
	public int DaysUntilExpiring = -1;

	/// <summary>
	/// Stays -1 until it is set to the world's current day when the quest is created.
	/// </summary>
	public int DayQuestReceived = -1;

	public CityDetails CityAssociatedWithQuest;

	public SimRulingHouse HouseAssociatedWithQuest;

	public Kingdom KingdomAssociatedWithQuest;

	public QuestRewards Rewards = new QuestRewards();

	public CityDetails CityNegativelyAssociatedWithQuest;

	public SimRulingHouse HouseNegativelyAssociatedWithQuest;

	public bool HasLocation = true;

	public ShrineDataObject ShrineData;

	public List<SynergyBonusObject> SynergyBonuses = new List<SynergyBonusObject>();

	public Dictionary<string, string> Vars = new Dictionary<string, string>();

	public List<string> QuestNotes = new List<string>();

	public string QuestGiverFirstName = string.Empty;

	public string QuestGiverLastName = string.Empty;

	public string PrimaryFactionAssociated = "NeedsData";

	public List<QuestObjective> Objectives = new List<QuestObjective>();

	public int GoldReceivedOnQuest;

	public int RenownGainedOnQuest;

	public int ReputationGainedOnQuest;

	public int CompanyPerkPointsGainedOnQuest;

	public List<TimePartyModEnum> DungeonTimeMods = new List<TimePartyModEnum>();

	/// <summary>
	/// Key in Vars that holds "0" or "1" for objective completion.
	/// </summary>
	public static string VAR_OBJECTIVE_COMPLETE = "ObjectiveComplete";
}
