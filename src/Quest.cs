/*
 * Describes a quest template whose settings are parsed from strings by its Set methods. Most
 * inputs are case-insensitive keywords or comma- and colon-separated lists, and some unrecognised
 * keywords fall back to a default. CreateCachedQuest turns the template into a CachedQuest: it
 * copies the text and expiry, builds a rewards object, generates the giver's name, adds one
 * objective from the short description, resolves the turn-in city, links city, house and kingdom,
 * and fills the [questTown] and [questKingdom] placeholders. A quest item, when set, is created
 * later by a coroutine that loads its icon from the data folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Quest
{
	public List<FindDungeonLocation> FindDungeonQualifiers { get; private set; }

	public bool StartDungeonAutomatically { get; set; }

	public DungeonStartScenario DungeonStartScenario { get; private set; }

	public QuestGoal QuestGoal { get; private set; }

	public ShortGuid QuestItem { get; set; }

	/// <summary>
	/// A new template gets a fresh id and a dungeon search list holding only CLOSEST_AVAILABLE,
	/// which SetWhereToFindDungeon replaces.
	/// </summary>
	public Quest()
	{
		this.ID = ShortGuid.NewGuid();
		this.FindDungeonQualifiers = new List<FindDungeonLocation>();
		this.FindDungeonQualifiers.Add(FindDungeonLocation.CLOSEST_AVAILABLE);
	}

	public void SetRewards(QuestRewards rewards)
	{
		this.Rewards = rewards;
	}

	public CachedQuest CreateCachedQuest()
	{
		CachedQuest cachedQuest = new CachedQuest();
		cachedQuest.Name = this.Name;
		cachedQuest.Quest = this;
		cachedQuest.Description = this.Description;
		cachedQuest.DaysUntilExpiring = this.DaysBeforeExpiring;
		// The instance gets its own QuestRewards built from the template's, rather than a
		// reference to the template's object.
		cachedQuest.Rewards = new QuestRewards(this.Rewards);
		// Must follow the Quest assignment above, since name generation reads the template's giver
		// fields through it.
		cachedQuest.GenerateQuestGiverDetails();
		QuestObjective objective = new QuestObjective();
		objective.ShortDescription = this.ShortDescription;
		cachedQuest.Objectives.Add(objective);
		// The destination node is only read when an object tagged WorldMap exists; otherwise it
		// stays null and an "origin" turn-in cannot resolve a city.
		GameObject worldMap = GameObject.FindGameObjectWithTag("WorldMap");
		TravelDestinationObj travelDestinationObj = null;
		if (worldMap != null)
		{
			travelDestinationObj = (WorldInfo.Instance.DestinationNode as TravelDestinationObj);
		}
		CityDetails cityDetails = null;
		// "nearesttown" picks the city closest to the guild's world-map position. "origin" needs
		// the current destination to be a city stage and takes its data. Any other value is used
		// unchanged as the turn-in name and leaves cityDetails null.
		string turnInLocation = this.TurnInLocation.ToLowerInvariant();
		if (turnInLocation != null)
		{
			if (turnInLocation == "nearesttown")
			{
				if (RealmSimManager.Instance != null)
				{
					cityDetails = RealmSimManager.Instance.GetClosestCity(GuildManager.Instance.GuildWorldMapLocation);
					if (cityDetails != null)
					{
						cachedQuest.TurnInLocation = cityDetails.CityName;
					}
					else
					{
						Debug.LogWarning("Couldn't find the nearesttown for a turn in location on a quest");
					}
				}
			}
			else if (turnInLocation == "origin")
			{
				if (travelDestinationObj is CityStageObject)
				{
					cityDetails = (travelDestinationObj as CityStageObject).Data;
					cachedQuest.TurnInLocation = (travelDestinationObj as CityStageObject).Data.CityName;
				}
				else
				{
					Debug.LogError("Got a quest that said to return to the origin city where we got the quest but we arent in a city to set the origin!");
				}
			}
			else
			{
				cachedQuest.TurnInLocation = this.TurnInLocation;
			}
		}
		else
		{
			cachedQuest.TurnInLocation = this.TurnInLocation;
		}
		// City, house and kingdom links are only set when a city was resolved. A Citizen giver
		// links the city, a House giver links the city's ruler, and other giver locations link
		// neither; the kingdom is linked in every case.
		if (cityDetails != null)
		{
			switch (this.QuestGiverLocation)
			{
			case QuestGiverLoc.Citizen:
				cachedQuest.CityAssociatedWithQuest = cityDetails;
				break;
			case QuestGiverLoc.House:
				cachedQuest.HouseAssociatedWithQuest = cityDetails.Ruler;
				break;
			}
			cachedQuest.KingdomAssociatedWithQuest = cityDetails.kingdom;
		}
		// For example, a name "Trouble in [questTown]" with the nearest city resolved as "Ashford"
		// becomes "Trouble in Ashford". [questKingdom] is only replaced when a kingdom is linked,
		// so a custom turn-in name leaves it in the text.
		cachedQuest.Description = cachedQuest.Description.Replace("[questTown]", cachedQuest.TurnInLocation);
		if (cachedQuest.KingdomAssociatedWithQuest != null)
		{
			cachedQuest.Description = cachedQuest.Description.Replace("[questKingdom]", cachedQuest.KingdomAssociatedWithQuest.Name);
		}
		cachedQuest.Name = cachedQuest.Name.Replace("[questTown]", cachedQuest.TurnInLocation);
		if (cachedQuest.KingdomAssociatedWithQuest != null)
		{
			cachedQuest.Name = cachedQuest.Name.Replace("[questKingdom]", cachedQuest.KingdomAssociatedWithQuest.Name);
		}
		cachedQuest.DayQuestReceived = WorldInfo.Instance.CurrentDaySinceStartOfTime;
		return cachedQuest;
	}

	/// <summary>
	/// Case-insensitive: "citizen", "house", "battlemaster" and "rumor" map to their giver
	/// locations, and anything else gives None.
	/// </summary>
	public void SetQuestGiverLocation(string loc)
	{
		string text = loc.ToLowerInvariant();
		if (text != null)
		{
			if (!(text == "citizen"))
			{
				if (!(text == "house"))
				{
					if (!(text == "battlemaster"))
					{
						if (!(text == "rumor"))
						{
							this.QuestGiverLocation = QuestGiverLoc.None;
						}
						else
						{
							this.QuestGiverLocation = QuestGiverLoc.Rumor;
						}
					}
					else
					{
						this.QuestGiverLocation = QuestGiverLoc.Battlemaster;
					}
				}
				else
				{
					this.QuestGiverLocation = QuestGiverLoc.House;
				}
			}
			else
			{
				this.QuestGiverLocation = QuestGiverLoc.Citizen;
			}
		}
		else
		{
			this.QuestGiverLocation = QuestGiverLoc.None;
		}
	}

	/// <summary>
	/// Only "startwithfight", in any case, gives START_WITH_FIGHT; every other string gives NORMAL.
	/// </summary>
	public void SetDungeonStartScenario(string scenario)
	{
		string text = scenario.ToLowerInvariant();
		if (text != null && text == "startwithfight")
		{
			this.DungeonStartScenario = DungeonStartScenario.START_WITH_FIGHT;
		}
		else
		{
			this.DungeonStartScenario = DungeonStartScenario.NORMAL;
		}
	}

	public void SetTurnInSpot(string spot)
	{
		this.TurnInLocation = spot;
	}

	public void SetExpiration(int expiration)
	{
		this.DaysBeforeExpiring = expiration;
	}

	/// <summary>
	/// Splits on commas. Each entry containing "location" in any case becomes a LOCATION
	/// requirement whose data is its second '|'-separated field, with the original case kept; for
	/// example "Location|Greyhaven" stores "Greyhaven". Other entries are ignored.
	/// </summary>
	public void SetRequirements(string req)
	{
		if (req != string.Empty)
		{
			string[] array = req.Split(new char[]
			{
				','
			});
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i].ToLowerInvariant();
				if (text.Contains("location"))
				{
					this.Requirements.Add(new QuestRequirement
					{
						Requirement = QuestRequirementEnum.LOCATION,
						Data = array[i].Split(new char[]
						{
							'|'
						})[1]
					});
				}
			}
		}
	}

	/// <summary>
	/// Tokens match exactly and case-sensitively, unknown tokens are skipped, and a repeated token
	/// is added again; "AgeUnder21,Male" yields AGE_UNDER_21 then SEX_MALE.
	/// </summary>
	public void SetPartyRequirements(string req)
	{
		if (req != string.Empty)
		{
			string[] array = req.Split(new char[]
			{
				','
			});
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i] == "AgeUnder21")
				{
					this.PartyRequirements.Add(QuestPartyRequirement.AGE_UNDER_21);
				}
				if (array[i] == "AgeUnder30")
				{
					this.PartyRequirements.Add(QuestPartyRequirement.AGE_UNDER_30);
				}
				if (array[i] == "AgeOver30")
				{
					this.PartyRequirements.Add(QuestPartyRequirement.AGE_OVER_30);
				}
				if (array[i] == "AgeOver50")
				{
					this.PartyRequirements.Add(QuestPartyRequirement.AGE_OVER_50);
				}
				if (array[i] == "AgeOver70")
				{
					this.PartyRequirements.Add(QuestPartyRequirement.AGE_OVER_70);
				}
				if (array[i] == "Male")
				{
					this.PartyRequirements.Add(QuestPartyRequirement.SEX_MALE);
				}
				else if (array[i] == "Female")
				{
					this.PartyRequirements.Add(QuestPartyRequirement.SEX_FEMALE);
				}
			}
		}
	}

	public void SetDungeonStartScenario(DungeonStartScenario scenario)
	{
		this.DungeonStartScenario = scenario;
	}

	public virtual void SetQuestItem(string variable)
	{
		SystemsManager.Instance.StartChildCoroutine(this._loadQuestItem(variable));
	}

	private IEnumerator _loadQuestItem(string variable)
	{
		if (variable != string.Empty)
		{
			int NAME = 0;
			int DESC = 1;
			int IMG = 2;
			int TYPE = 3;
			string[] parameters = variable.Split(new char[]
			{
				':'
			});
			if (parameters.Length != 4)
			{
				Debug.Log("Tried to create an item for quest " + this.NodeName + " but gave invalid params");
			}
			else
			{
				Texture2D img = null;
				using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture("file://" + SystemsManager.Instance.DATA_FOLDER + "Items/Unique/" + parameters[IMG] + ".png"))
				{
					// Yields until the file request completes, so the item is created after
					// SetQuestItem has returned, and QuestItem stays unset until then.
					yield return uwr.SendWebRequest();
					if (uwr.isNetworkError || uwr.isHttpError)
					{
						Debug.Log(uwr.error);
					}
					else
					{
						img = DownloadHandlerTexture.GetContent(uwr);
					}
				}
				if (img != null)
				{
					// Point filtering keeps hard pixel edges when the sprite is scaled; the sprite
					// spans the whole texture with a bottom-left pivot.
					img.filterMode = FilterMode.Point;
					Sprite icon = Sprite.Create(img, new Rect(0f, 0f, img.width, img.height), Vector2.zero);
					// The item gets a new unique id, count 1, no type and Common rarity; its id
					// becomes QuestItem, and the item is added to the guild item database.
					Item item = new Item(parameters[NAME], parameters[DESC], icon, 1, ItemType.None, string.Empty, new List<ItemAttribute>(), ShortGuid.NewGuid(), RarityTier.Common);
					this.QuestItem = item.uniqueID;
					GuildManager.Instance.ItemDataBase.itemList.Add(item);
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Case-insensitive "singlefight" and "open" select their goals; every other string, including
	/// an empty one, gives KILL_BOSS.
	/// </summary>
	public void SetQuestGoal(string goal)
	{
		string text = goal.ToLowerInvariant();
		if (text != null)
		{
			if (text == "singlefight")
			{
				this.QuestGoal = QuestGoal.SINGLE_FIGHT;
				return;
			}
			if (text == "open")
			{
				this.QuestGoal = QuestGoal.OPEN;
				return;
			}
		}
		this.QuestGoal = QuestGoal.KILL_BOSS;
	}

	public void SetQuestGoal(QuestGoal goal)
	{
		this.QuestGoal = goal;
	}

	/// <summary>
	/// Rebuilds the search list from comma-separated names. CLOSEST_AVAILABLE is appended, while
	/// every other known name is inserted at the front, so later names end up first:
	/// "LITHUS,TOTAL_RANDOM" gives TOTAL_RANDOM, LITHUS. Empty input means CLOSEST_AVAILABLE alone,
	/// and exactly "IN_CITY" becomes IN_CITY followed by CLOSEST_AVAILABLE. A list without
	/// CLOSEST_AVAILABLE gets no such entry.
	/// </summary>
	public void SetWhereToFindDungeon(string yarnVariable)
	{
		if (yarnVariable == string.Empty)
		{
			yarnVariable = "CLOSEST_AVAILABLE";
		}
		this.FindDungeonQualifiers = new List<FindDungeonLocation>();
		if (yarnVariable == "IN_CITY")
		{
			yarnVariable += ",CLOSEST_AVAILABLE";
		}
		string[] array = yarnVariable.Split(new char[]
		{
			','
		});
		for (int i = 0; i < array.Length; i++)
		{
			string text = array[i];
			switch (text)
			{
			case "CLOSEST_AVAILABLE":
				this.FindDungeonQualifiers.Add(FindDungeonLocation.CLOSEST_AVAILABLE);
				break;
			case "LITHUS":
				this.FindDungeonQualifiers.Insert(0, FindDungeonLocation.LITHUS);
				break;
			case "NEIGHBORING_REGION":
				this.FindDungeonQualifiers.Insert(0, FindDungeonLocation.NEIGHBORING_REGION);
				break;
			case "RANDOM_IN_REGION":
				this.FindDungeonQualifiers.Insert(0, FindDungeonLocation.RANDOM_IN_REGION);
				break;
			case "TOTAL_RANDOM":
				this.FindDungeonQualifiers.Insert(0, FindDungeonLocation.TOTAL_RANDOM);
				break;
			case "IN_CITY":
				this.FindDungeonQualifiers.Insert(0, FindDungeonLocation.IN_CITY);
				break;
			default:
				// An unknown name is skipped after the whole input string is logged.
				Debug.LogWarning("Made a quest with a dungeon location set to " + yarnVariable + " which doesn't exist in code");
				break;
			}
		}
	}

	public ShortGuid ID;

	public string Name;

	public string NodeName;

	public string Description;

	public string ShortDescription;

	public int RandomSeed = -1;

	public int dialogueId;

	public List<QuestTags> Tags = new List<QuestTags>();

	public QuestTurnInType TurnInType = QuestTurnInType.REQUIRES_MANUAL_TURN_IN;

	public string TurnInEventNode = string.Empty;

	public QuestInfoDetails questInfoDetails;

	public string DungeonLocationNameDescriptor = string.Empty;

	public string BossEncounter = string.Empty;

	public string BossEvent = string.Empty;

	public string EnemyCategoryGroup = string.Empty;

	public string MetaData = string.Empty;

	/// <summary>
	/// Default lifetime in days, copied into each cached quest's DaysUntilExpiring.
	/// </summary>
	public int DaysBeforeExpiring = 50;

	public QuestGiverLoc QuestGiverLocation;

	public string QuestIntro = string.Empty;

	public string IntroEvent = string.Empty;

	public string ExpirationEvent = string.Empty;

	/// <summary>
	/// Only set through SetRewards; each cached quest gets a new QuestRewards built from it.
	/// </summary>
	private QuestRewards Rewards = new QuestRewards();

	public MissionLocationEnum DungeonLocationArtType;

	public string DungeonMarkerCustomArt = string.Empty;

	public List<string> DungeonEvents = new List<string>();

	public List<string> CampingEvents = new List<string>();

	public TileSetType Tileset;

	public string Shrine = string.Empty;

	public string storeName;

	public List<QuestPartyRequirement> PartyRequirements = new List<QuestPartyRequirement>();

	public List<QuestRequirement> Requirements = new List<QuestRequirement>();

	public RepeatableQuestDetails RepeatableDetails = new RepeatableQuestDetails();

	public string targetName;

	public string targetNameAlt;

	public string targetNameAlt2;

	public string enemyGroupName;

	public string enemyGroupDesc;

	public string questGiverFirstName = string.Empty;

	public bool questGiverIsMale = true;

	public string questGiverLastName = string.Empty;

	public int LastDateSeen = -1;

	public int LastDateFinished = -1;

	public int NumTimesUsed;

	public int MaxTimesUsed = 1;

	public int MinDaysBeforeRepeat = 300;

	/// <summary>
	/// Default turn-in keyword, which CreateCachedQuest resolves to the city closest to the guild.
	/// </summary>
	public string TurnInLocation = "nearesttown";

	public string endingSummary;

	public TravelDestinationObj QuestHub;
}
