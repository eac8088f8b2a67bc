/*
 * Registers a debug console command for each handler below, and holds static flags that toggle
 * combat, camera, music, injuries and similar features. Awake hides the console input unless
 * mAllowDebuggerConsole is set, then binds each command name to a method on the shared
 * ConsoleCommandsRepository. Every handler takes the typed arguments as strings and returns text
 * for the console; most return only a newline. Handlers read args[0] (some also args[1]) without a
 * length check, so a command sent with too few arguments throws. Handlers that pick a party or
 * roster member by a typed number do not range-check it.
 */
using System;
using System.Linq;
using TIO.Quests;
using UnityEngine;

public class ConsoleInitializer : MonoBehaviour 
{
	/// <summary>
	/// Read in Awake: when false, the child named Input is deactivated, so the console cannot be
	/// typed into.
	/// </summary>
	public static bool mAllowDebuggerConsole = false;
	public static bool mIsCombatEnabled = true;
	public static bool mShowHitChanceDetails = true;
	public static bool mMusicEnabled = true;
	public static bool mDemoBuild = true;
	 
	public static bool CameraPanFocusJustOnEnemy = false;
	public static bool DebugAllowedDeployment = false;

	public static bool AmbushedInCombatEnabled = false;
	public static bool mShowQuestObjective = true;
	public static bool WorldmapCameraEnabled = false;
	
	public static bool InjuriesEnabled = true;
	public static bool CameraPanFocusEnabled = true;
	public static bool AllowPlayerKnockdowns = true;
	
	/// <summary>
	/// The modifyHouseOwnerships command instantiates this under the Canvas, so it must be assigned
	/// in the inspector before that command runs.
	/// </summary>
	[SerializeField]  public GameObject HouseOwnershipPopupPrefab;
	
	
	
	// Use this for initialization
	void Awake ()
	{
		// transform.Find needs a direct child named Input; if there is none, gameObject on the
		// null result throws and none of the commands below get registered.
		transform.Find("Input").gameObject.SetActive(mAllowDebuggerConsole);
		
		// Each name below maps to a handler and is stored exactly as written, so the names mix
		// lower camel case and Pascal case.
		var cmdRepo = ConsoleCommandsRepository.Instance;
		cmdRepo.RegisterCommand("help", Help);
		cmdRepo.RegisterCommand("testDialogue", TestDialogue);
		cmdRepo.RegisterCommand("combatEnabled", CombatEnabled);
		cmdRepo.RegisterCommand("debugCombat", DebugCombat);
		cmdRepo.RegisterCommand("addPlayer", AddRandomPartyMember);
		cmdRepo.RegisterCommand("newDun", GenerateNewDungeonFloor);
		cmdRepo.RegisterCommand("cameraPanEnabled", CameraPanEnabled);
		cmdRepo.RegisterCommand("setPartyHp", SetPartyMemberHealth);
		cmdRepo.RegisterCommand("setPartyFocus", SetPartyMemberFocus);
		cmdRepo.RegisterCommand("addPartyDebuff", SetPartyDebuf);
		cmdRepo.RegisterCommand("showUI", ShowUI);
		cmdRepo.RegisterCommand("setTurnOrder", SetCombatTurnOrder);
		cmdRepo.RegisterCommand("musicEnabled", SetMusicEnabled);
		cmdRepo.RegisterCommand("applyInjury", ApplyInjury);
		cmdRepo.RegisterCommand("advanceRank", AdvanceRank);
		cmdRepo.RegisterCommand("BattlemasterTeachTrait", MaaTeachTrait);
		cmdRepo.RegisterCommand("SendEmissaryToCity", SendEmissaryToCity);
		cmdRepo.RegisterCommand("SendEmissaryToHouse", SendEmissaryToHouse);
		cmdRepo.RegisterCommand("PrintBackstory", PrintBackstory);
		cmdRepo.RegisterCommand("ManualEnemyAi", ManualEnemyAi);
		cmdRepo.RegisterCommand("objectivesShown", ObjectivesShown);
		cmdRepo.RegisterCommand("addEnemy", AddEnemy);
		cmdRepo.RegisterCommand("additionalViolentDeathChance", AdditionalViolentDeathChance);
		cmdRepo.RegisterCommand("enableInjuries", EnableInjuries);
		cmdRepo.RegisterCommand("cameraPanFocusEnabled", cameraPanFocusEnabled);
		cmdRepo.RegisterCommand("cameraPanFocusJustOnEnemy", cameraPanFocusJustOnEnemy);
		cmdRepo.RegisterCommand("allowPlayerKnockdowns", allowPlayerKnockdowns);
		cmdRepo.RegisterCommand("DungeonComplete", DungeonComplete);
		cmdRepo.RegisterCommand("PostWorldEvent", PostWorldEvent);
		
		cmdRepo.RegisterCommand("modifyHouseOwnerships", ModifyHouseOwnerships);
		
		cmdRepo.RegisterCommand("changeTileset", ModifyTileset);
	}

	/// <summary>
	/// Any non-zero integer turns music on and 0 turns it off; a non-integer argument leaves the
	/// flag unchanged. Only the off case changes the music volume, to 0; turning music on just sets
	/// the flag.
	/// </summary>
	private string SetMusicEnabled(params string[] args)
	{
		var arg0 = args[0];
		
		var val = -1;
		if (Int32.TryParse(arg0, out val))
		{
			ConsoleInitializer.mMusicEnabled = val != 0;

			if (!ConsoleInitializer.mMusicEnabled)
			{
				FModSounds.Instance.SetMusicVolume(ConsoleInitializer.mMusicEnabled ? 100 : 0);
			}
		}
		
		return "\n";
	}
	
	private string AddEnemy(params string[] args)
	{
		var arg0 = args[0];
		// The typed name must match an EnemyIds member.
		var enemyType = Utility.GetEnumFromString<EnemyIds>(arg0);
		// The enemy is placed on whichever grid cell is closest to the fixed point (500, -500, 0).
		CombatEngineTIO.Instance.AddEnemyToCurrentEncounter(enemyType, CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(new Vector3(500, -500, 0)));
		return "\n";
	}

     private string ManualEnemyAi(params string[] args)
	 {
		 var arg0 = args[0];
		 // Only the exact strings 1 or true enable manual picking; anything else turns it off.
		 NaiveAiPlayer.DEBUG_PICK_ACTION_ON = arg0 == "1" || arg0 == "true";
		 return "\n";
	 }
    
	
	 /// <summary>
	 /// Starts at 0 until the additionalViolentDeathChance command sets it.
	 /// </summary>
	 public static float AdditionalViolentDeathChanceVar = 0.0f;
	 private string AdditionalViolentDeathChance(params string[] args)
	 {
		 var arg0 = args[0];
		 // float.Parse throws on text that is not a number in the current culture, so a bad
		 // argument aborts the command instead of being ignored.
		 var num = float.Parse(arg0);
		 AdditionalViolentDeathChanceVar = num;
		 return "\n";
	 }

	/// <summary>
	/// Adds recruits by class name through the same handler the addPlayer command uses; the final
	/// 14 parses as a count, so it adds fourteen random recruits.
	/// </summary>
	void SetupFakePartyMembers()
	{
		AddRandomPartyMember("pyrolancer");
		AddRandomPartyMember("guardian");
		AddRandomPartyMember("stormcaller");
		AddRandomPartyMember("pugilist");
		AddRandomPartyMember("valkyrie");
		AddRandomPartyMember("14");
	}

	public string Help(params string[] args)
	{
            // This text is static and not built from the registered commands, so it must be edited
            // by hand when commands change.
            return "testDialogue [id] -- test a dialogue based on the id (DialoguerEnumGenerator for examples)\n" +
                   "combatEnabled [0-1] -- enable or disable triggering random dungeon combat\n" +
                   "debugCombat -- print out some variables from the combat engine\n" +
                   "addPlayer [0-n] or [nameOfClass] -- add a random party member to your guild\n" +
                   "newDun -- generate a new dungeon floor and go to it immediately\n" +
                   "editCombat -- move things around on the hex grid the way you want\n" +
                   "cameraPanEnabled [0-1] camera auto panning in combat\n" +
                   "setPartyHp [0-3] [0-MaxHP] set a party member's HP (by index)\n" +
                   "setPartyFocus [0-3] [0-MaxFocus] set a party member's Focus (by index)\n" +
                   "addPartyDebuff [0-3] add random debuff to party member\n" +
                   "musicEnabled [0-1] turn on/off the music\n" +
                   "applyInjury give the leader of the party 1 random injury\n" +
                   "showUI [0-1] show or hide the UI\n" +
                   "advanceRank [0-n] advance the rank of a guild member\n" +
                   "BattlemasterTeachTrait [0-n] [traitCategoryName] set a character to learn a trait from a Battlemaster\n" +
                   "SendEmissaryToCity [cityName] send an emissary to a city to improve relations\n" +
                   "SendEmissaryToHouse [houseName] send an emissary to a House to improve relations\n" +
                   "ManualEnemyAi [0:1] do you want to choose the enemies abilities in combat?\n";
	}

	/// <summary>
	/// With an integer argument, 0 moves each Canvas child except the first 10000 units left, and
	/// any other value moves them 10000 units right, pushing panels off screen instead of
	/// deactivating them. Each call applies the full shift, so after two 0 calls it takes two
	/// non-zero calls to bring the UI back.
	/// </summary>
	public string ShowUI(params string[] args)
	{
		var arg0 = args[0];

		var val = -1;
		if (Int32.TryParse(arg0, out val))
		{
			var canvas = GameObject.Find("Canvas");

			// Starts at 1, so the first child of the Canvas always stays in place.
			for (int i = 1; i < canvas.transform.childCount; i++)
			{
				if (val == 0)
				{
					canvas.transform.GetChild(i).transform.position -= new Vector3(10000, 0);
				}
				else
				{
					canvas.transform.GetChild(i).transform.position += new Vector3(10000, 0);
				}
			}
		}

		return "\n";
	}

	private static string NEWLINE = "\n";
	
	/// <summary>
	/// Cached because FindGameObjectWithTag only finds active objects; once the tracker is hidden,
	/// this reference is the only way to show it again.
	/// </summary>
	GameObject ObjectiveTracker;
	public string ObjectivesShown(params string[] args)
	{
		var arg0 = args[0];

		var val = -1;
		if (Int32.TryParse(arg0, out val))
		{
			if(ObjectiveTracker == null)
			{
				ObjectiveTracker = GameObject.FindGameObjectWithTag("ObjectiveTracker");
			}
			
			// Only 1 shows the tracker; any other integer hides it and clears mShowQuestObjective.
			ObjectiveTracker.SetActive(val == 1);
			
			ConsoleInitializer.mShowQuestObjective = val == 1;
			
			// After it is reactivated, the tracker is found by tag again and its component is
			// re-initialised.
			if (val == 1)
				GameObject.FindGameObjectWithTag("ObjectiveTracker").GetComponent<ObjectiveTrackerUi>().InitObjectiveTracker();
		}

		return "\n";
	}

	public string SetCombatTurnOrder(params string[] args)
	{
		var arg0 = args[0];
		// The argument is one comma-separated list with no trimming: a,b,c gives three tokens,
		// while a, b keeps the leading space on the second.
		var tokens = arg0.Split(',');
		CombatEngineTIO.Instance.DebugForceTurnOrder(tokens);
		return "new combat turn order set";
	}

	public string GenerateNewDungeonFloor(params string[] args)
	{
		TioDungeons.Instance.DEBUG_GENERATE_NEW_FLOOR_AND_GO_TO_IT();
		return "generating new dungeon floor....\nentering new dungeon floor";
	}

	public string DebugCombat(params string[] args)
	{
		// The combat state and turn order come from the CombatEngineTIO on the object tagged
		// Systems, while the grid state comes from CombatEngineTIO.Instance.
		var engine = GameObject.FindGameObjectWithTag("Systems").GetComponent<CombatEngineTIO>();

		var s = "Current Combat State : " + engine.CurrentCombatState + NEWLINE + NEWLINE;
		s += "GridState = " + CombatEngineTIO.Instance.CellGrid.GetNameOfCellGridState() + NEWLINE + NEWLINE;
		
		s += "TurnOrder" + NEWLINE;
		var i = 0;
		// Entries are numbered from 0 in turn order, one name per line.
		foreach (var c in engine.GetTurnOrder())
		{
			s += i + " " + c.character.CharacterInfo.FirstLastName + NEWLINE;
			i++;
		}

		return s;
	}
	
	public string SetPartyDebuf(params string[] args)
	{
		var arg0 = args[0];

		BaseClass character = null;
		
		var index = -1;
		if (Int32.TryParse(arg0, out index))
		{
			// The index must fall within the current party, or the lookup throws.
			character = PartyManager.Instance.GetCurrentParty()[index];
			character.AddDebuff(new DebuffPoison(character, character, 2));
			
			CombatEngineTIO.Instance.UpdatePlayerStatsUI(character);
			
			return "successfully added debuff";
		}

		return "error\n";
	}

	/// <summary>
	/// Needs two integers, a party index and then a value; if either fails to parse it returns
	/// error with nothing changed. Only the BaseValue of the FOCUS sub-stat is set, with no clamp
	/// to a maximum.
	/// </summary>
	public string SetPartyMemberFocus(params string[] args)
	{
		var arg0 = args[0];

		var arg1 = args[1];

		var val = 0;
		
		BaseClass character = null;
		
		var index = -1;
		if (Int32.TryParse(arg0, out index))
		{
			character = PartyManager.Instance.GetCurrentParty()[index];

			if (Int32.TryParse(arg1, out val))
			{
				character.GetSubStat(CharacterEnums.CharacterSubStats.FOCUS).BaseValue = val;
				
				CombatEngineTIO.Instance.UpdatePlayerStatsUI(character);
				
				return character.CharacterInfo.FirstLastName + " FOCUS set to " + val + "\n";
			}
			
			return "error\n";
		}
		
		return "error\n";
	}

	/// <summary>
	/// Same flow as SetPartyMemberFocus but for the HP sub-stat; for example, setPartyHp 0 5 sets
	/// the first party member's HP base value to 5.
	/// </summary>
	public string SetPartyMemberHealth(params string[] args)
	{
		var arg0 = args[0];

		var arg1 = args[1];

		var val = 0;
		
		BaseClass character = null;
		
		var index = -1;
		if (Int32.TryParse(arg0, out index))
		{
			character = PartyManager.Instance.GetCurrentParty()[index];

			if (Int32.TryParse(arg1, out val))
			{
				character.GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = val;
				
				CombatEngineTIO.Instance.UpdatePlayerStatsUI(character);
				
				return character.CharacterInfo.FirstLastName + " HP set to " + val + "\n";
			}
			
			return "error\n";
		}
		
		return "error\n";
	}

	/// <summary>
	/// Indexes the guild roster, not the current party, so valid indexes differ from those of the
	/// setParty commands.
	/// </summary>
	public string AdvanceRank(params string[] args)
	{
		var arg0 = args[0];
		
		BaseClass character = null;
		
		var index = -1;
		if (Int32.TryParse(arg0, out index))
		{
			character = GuildManager.Instance.GetRoster()[index];

			character.AdvanceGuildRank();
			
			return character.CharacterInfo.FirstLastName + "'s guild rank has advanced to " + character.Rank.RankLabel;

		}
		
		return "error\n";
	}

	public string SendEmissaryToCity(params string[] args)
	{
		var arg0 = args[0];

		// Looked up by the typed city name; a null result is reported as an unknown city before
		// the emissary is checked.
		var cityDets = RealmSimManager.Instance.GetCityDetails(arg0);

		if (cityDets != null)
		{
			// The guild council needs an emissary; the city is then added to that emissary's work.
			var emiss = GuildManager.Instance.GuildCouncil.Emissary;

			if (emiss == null)
				return "error : requires emissary\n";
			
			emiss.AddCityWorkWith(cityDets);
			
			return "sent emissary to " + arg0;
		}

		return "error : couldn't find details for that city\n";
	}

	public string PrintBackstory(params string[] args)
	{
		// Always reads the first roster member and joins the text of each backstory element, each
		// followed by a space; an empty roster throws.
		var character = GuildManager.Instance.GetRoster()[0];
		var bstory = string.Empty;
		foreach (var bstoryElement in character.CharacterInfo.BackstoryElements)
		{
			bstory += bstoryElement.Text + " ";
		}

		return bstory;
	}

	public string SendEmissaryToHouse(params string[] args)
	{
		var arg0 = args[0];

		var houses = SimHouseDataManager.Instance.GetActiveHouses();
		SimRulingHouse houseDets = null;
		// Linear search for the first active house whose HouseName matches the argument exactly,
		// including case.
		for (int i = 0; i < houses.Count; i++)
		{
			if (houses[i].HouseName == arg0)
			{
				houseDets = houses[i];
				break;
			}
		}

		if (houseDets != null)
		{
			var emiss = GuildManager.Instance.GuildCouncil.Emissary;

			if (emiss == null)
				return "error : requires emissary\n";
			
			emiss.AddHouseWorkWith(houseDets);
			
			return "sent emissary to " + arg0;
		}

		return "error : couldn't find details for that House\n";
	}

	/// <summary>
	/// Expects a roster index and a trait category name; args[1] is read before the index is
	/// parsed, so both arguments are required even when the index is invalid.
	/// </summary>
	public string MaaTeachTrait(params string[] args)
	{
		var arg0 = args[0];
		
		BaseClass character = null;
		
		var index = -1;
		var traitCategoryName = args[1];
		if (Int32.TryParse(arg0, out index))
		{
			character = GuildManager.Instance.GetRoster()[index];

			// The catch covers the whole block, so any exception thrown while adding the trait is
			// also reported as a parse failure.
			try
			{
				var traitCategory = Utility.GetEnumFromString<CharacterTraitCategory>(traitCategoryName);

				var maa = GuildManager.Instance.GuildCouncil.Battlemaster;

				if (maa != null)
				{
					maa.AddCharacterLearningTrait(character, traitCategory);
					return character.CharacterInfo.FirstLastName + " is set to learn a " + traitCategoryName + " trait\n";
				}
				else
				{
					return "a Battlemaster is required to do this\n";
				}
			}
			catch (Exception)
			{
				return "couldn't parse trait category\n";
			}
		}
		
		// A non-integer index returns just a newline, with no error text.
		return "\n";
	}

	public string CameraPanEnabled(params string[] args)
	{
		var arg0 = args[0];
		var val = -1;
		if (Int32.TryParse(arg0, out val))
		{
			// Only 1 enables camera following; any other integer disables it, and a non-integer
			// leaves it as it was.
			CameraAnimManager.FOLLOW_ENABLE = val == 1;
		}
		
		return "\n";
	}

	/// <summary>
	/// A numeric argument adds that many recruits of random classes; otherwise the argument is
	/// matched case-insensitively against four class names. A count of 0 or less adds nobody but
	/// still reports the count.
	/// </summary>
	public string AddRandomPartyMember(params string[] args)
	{
		var arg0 = args[0];
		
		var val = -1;
		if (Int32.TryParse(arg0, out val))
		{
			for (int i = 0; i < val; i++)
			{
				// Range with int bounds excludes the upper bound, so r runs from 0 to 4 and picks
				// one of the five cases.
				var r = UnityEngine.Random.Range(0, 5);
				switch (r)
				{
					case 0:
						GuildManager.Instance.AddNewRecruit(new Guardian(), 100);
						break;
					case 1:
						GuildManager.Instance.AddNewRecruit(new Pyrolancer(), 100);
						break;
					case 2:
						GuildManager.Instance.AddNewRecruit(new Stormcaller(), 100);
						break;
					case 3:
						GuildManager.Instance.AddNewRecruit(new Valkyrie(), 100);
						break;
					case 4:
						GuildManager.Instance.AddNewRecruit(new Grappler(), 100);
						break;
				}
			}

			//assign randoms names
			for (int i = 0; i < GuildManager.Instance.GetRoster().Count; i++)
			{
				// Every roster member with an empty first name, new or not, gets the placeholder
				// Name and LastName plus 0 to 999, for example LastName42.
				var bC = GuildManager.Instance.GetRoster()[i];
				if (bC.CharacterInfo.FirstName == string.Empty)
				{
					bC.CharacterInfo.FirstName = "Name";
					bC.CharacterInfo.LastName = "LastName" + UnityEngine.Random.Range(0, 1000);
				}
			}
            
			return "added " + val + " party member(s)";
		}
		
		
		// Only these four names are recognised; any other non-numeric string falls through to the
		// unable to parse args reply.
		if (arg0.ToLowerInvariant() == "guardian")
		{
			var c = new Guardian();
			GuildManager.Instance.AddNewRecruit(c, 100);
			return "added a Guardian to the guild";
		}
		else if (arg0.ToLowerInvariant() == "pyrolancer")
		{
			var c = new Pyrolancer();
			GuildManager.Instance.AddNewRecruit(c, 100);
			return "added a Pyrolancer to the guild";
		}
		else if (arg0.ToLowerInvariant() == "stormcaller")
		{
			var c = new Stormcaller();
			GuildManager.Instance.AddNewRecruit(c, 100);
			return "added a Stormcaller to the guild";
		}
		else if (arg0.ToLowerInvariant() == "valkyrie")
		{
			var c = new Valkyrie();
			GuildManager.Instance.AddNewRecruit(c, 100);
			return "added a Valkyrie to the guild";
		}

		return "unable to parse args";
	}

	public string TestDialogue(params string[] args)
	{
		var arg0 = args[0];

		// The id is passed as typed; the reply does not confirm that a dialogue was found.
		ConversationManager.Instance.StartDialogueByID(arg0);
		
		return "starting dialogue sequence if one exists by that name";
	}

	public string CombatEnabled(params string[] args)
	{
		var arg0 = args[0];

		// Only 0/false and 1/true change the flag; other text leaves it unchanged but still
		// reports the current state.
		if (arg0 == "0" || arg0 == "false")
		{
			mIsCombatEnabled = false;
		} else if (arg0 == "1" || arg0 == "true")
		{
			mIsCombatEnabled = true;
		}

		return "Combat is now " + (mIsCombatEnabled ? "enabled" : "disabled");
	}

	public string ApplyInjury(params string[] args)
	{
		var leader = PartyManager.Instance.GetLeader();
		// Applies one random injury to the party leader, then shows as status text the label of
		// the last entry in the leader's injury list, which relies on the new injury being
		// appended last.
		RecentInjuryStatus recentInjuryStatus = leader.ApplyRandomInjuryToBodyPart(false);
		var allInjuriesForCharacter = leader.GetInjuries(false);
		leader.AddStatusText(allInjuriesForCharacter[allInjuriesForCharacter.Count - 1].InjuryLabel);
		return "Injury applied\n";
	}

	public string EnableInjuries(params string[] args)
	{
		// Only exactly 1 enables; any other value, including true, disables. The three handlers
		// below follow the same rule.
		ConsoleInitializer.InjuriesEnabled = args[0] == "1";
		return "\n";
	}
	
	public string cameraPanFocusEnabled(params string[] args)
	{
		ConsoleInitializer.CameraPanFocusEnabled = args[0] == "1";
		return "\n";
	}
	
	public string cameraPanFocusJustOnEnemy(params string[] args)
	{
		ConsoleInitializer.CameraPanFocusJustOnEnemy = args[0] == "1";
		return "\n";
	}

	public string allowPlayerKnockdowns(params string[] args)
	{
		ConsoleInitializer.AllowPlayerKnockdowns = args[0] == "1";
		return "\n";
	}
	
	public string DungeonComplete(params string[] args)
	{
		// Arguments are ignored; the fixed string true is always passed to the trigger.
		QuestAndDialogueLoader.Instance.TriggerDungeonComplete("true");
		return "\n";
	}
	
	public string ModifyTileset(params string[] args)
	{
		// The argument must name a TileSetType member; the dungeon is then forced to that tileset.
		var tileset = Utility.GetEnumFromString<TileSetType>(args[0]);
		TioDungeons.Instance.DebugForceTilsetChange(tileset);
		return "\n";	
	}
	
	public string PostWorldEvent(params string[] args)
	{
		// Used when no argument is given; only args[0] is read. This handler also accepts a null
		// or empty args array.
		var eventText = "Some test event test goes here. This is enough text to at least make a few lines so I can see what it looks like.";

		if (args != null && args.Length > 0 && args[0] != null)
		{
			eventText = args[0];
		}

		// The event is stamped with the current day count from WorldInfo.
		var we = new NotificationEvent(NotificationType.WorldEvent, WorldInfo.Instance.CurrentDaySinceStartOfTime, eventText);

		NotificationManager.Instance.AddNotification(we);
		
		return "\n";
	}
	
	public string ModifyHouseOwnerships(params string[] args)
	{
		// Needs a GameObject named Canvas, whose transform becomes the popup's parent.
		GameObject.Instantiate(HouseOwnershipPopupPrefab, GameObject.Find("Canvas").transform);
		return "\n";
	}
}
