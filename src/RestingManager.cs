/*
 * Runs camping. A singleton MonoBehaviour drives each rest, using small data types for resting
 * characters and scripted camping events. StartRest moves the game to RestingInDungeon and opens
 * the camping screen. StartRestSim then ticks UpdateSim once a second, healing every entry in
 * mRestingCharacters scaled by kindling quality until the hours run out. EndRest then returns
 * control after the end-of-camp dialogue. mCurrentRestingState goes WAITING, CHOOSE_LENGTH,
 * SIMMING and back, while PlayEvent shows either a quest-scripted or a tag-matched camping event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/*
* This class manages the resting state and the sims that occur while resting. 
*/
public class RestObject {
	public BaseClass Character;
	
	public bool IsLookout;
	/// <summary>
	/// These per-hour amounts are multiplied by GetRestingSpotQuality in UpdateSim and truncated to
	/// int.
	/// </summary>
	public float BaseHealAmount;
	public float BaseSpiritHealAmount;
	public float BaseFocusHealAmount;
}

public class CampingEvent {
    public String ScriptedEventUniqueId;
    /// <summary>
    /// The keys under which AddCampingEvent files this event in CampingEvents.
    /// </summary>
    public List<String> Tags;
}

public class RestingManager : MonoBehaviour {
    public List<CampingIncense> AllIncense = new List<CampingIncense>();
    /// <summary>
    /// One event object appears in the list of each of its tags.
    /// </summary>
    public Dictionary<String, List<CampingEvent>> CampingEvents = new Dictionary<String, List<CampingEvent>>();
	private static RestingManager _instance;

	/// <summary>
	/// UpdateSim iterates this on every tick, so it must hold the resting characters before
	/// StartRestSim runs.
	/// </summary>
	public List<RestObject> mRestingCharacters;

	/// <summary>
	/// Only IncreaseIntensityBy5 entries raise GetRestingSpotQuality.
	/// </summary>
	private List<Kindling> mKindling = new List<Kindling>();

    /// <summary>
    /// Hours left in the whole rest; UpdateSim ends the rest when this reaches 0.
    /// </summary>
    public int RemaingHoursForThisRest { get; set; }

    /// <summary>
    /// Ticks left in the current stretch; at 0, UpdateSim goes back to CHOOSE_LENGTH without ending
    /// the rest. Example: 8 hours and a stretch of 3 leaves 5 hours after three ticks.
    /// </summary>
    public int RestSimLength { get; set; }

    private RestingState mCurrentRestingState;

    public RestingState CurrentRestingState {
        get {
            return mCurrentRestingState;
        }
    }

    /// <summary>
    /// True only once an instance is cached; unlike Instance, it never finds or creates one.
    /// </summary>
    public static bool isActive {
        get {
            return _instance != null;
        }
    }

    public GameObject CampingScreenPrefab;
    public GameObject PreCampingPopupPrefab;

    public static RestingManager Instance {
		get {
			if (_instance == null) {
                // Prefers a manager already in the scene, otherwise instantiates the Global prefab
                // and takes its RestingManager. During ShuttingDown it creates nothing and returns
                // null.
                _instance = FindObjectOfType(typeof(RestingManager)) as RestingManager;
                if (_instance == null && StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                {
                    GameObject obj = (GameObject)Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                    _instance = obj.GetComponent<RestingManager>();
                }
			}
			return _instance;
		}
	}

	/// <summary>
	/// Replaces AllIncense with three fixed entries each time Awake runs.
	/// </summary>
	public void Awake() {
        AllIncense = new List<CampingIncense>();
        CampingIncense sagebrush = new CampingIncense();
        sagebrush.Name = "Fairy Blood";
        sagebrush.TimeCost = 3;
        sagebrush.PrimaryEffect = IncenseEffectEnum.MediumHealthRecovery;
        sagebrush.SecondaryEffect = IncenseEffectEnum.LowFocusRecovery;
        AllIncense.Add(sagebrush);

        CampingIncense sandgrass = new CampingIncense();
        sandgrass.Name = "Foom Shuba";
        sandgrass.TimeCost = 2;
        sandgrass.PrimaryEffect = IncenseEffectEnum.LowFocusRecovery;
        sandgrass.SecondaryEffect = IncenseEffectEnum.MediumFocusRecovery;
        AllIncense.Add(sandgrass);

        CampingIncense antiler = new CampingIncense();
        antiler.Name = "Antler Shavings";
        antiler.TimeCost = 3;
        antiler.PrimaryEffect = IncenseEffectEnum.MediumFocusRecovery;
        antiler.SecondaryEffect = IncenseEffectEnum.LowHealthRecovery;
        AllIncense.Add(antiler);
    }

    /// <summary>
    /// Trims only the whole string before splitting on commas, so "a, b" gives "a" and " b" with a
    /// leading space, and PlayEvent must match that exactly. Registering the same id twice adds a
    /// second event.
    /// </summary>
    public void AddCampingEvent(String id, String tags) {
        CampingEvent ev = new CampingEvent();
        ev.ScriptedEventUniqueId = id;
        ev.Tags = new List<string>(tags.Trim().Split(','));
        foreach(String tag in ev.Tags) {
            if(!CampingEvents.ContainsKey(tag)){
                CampingEvents[tag] = new List<CampingEvent>();
            }
            CampingEvents[tag].Add(ev);
        }
    }

    /// <summary>
    /// Destroys the camping screen spawned by InitRest, if there is one.
    /// </summary>
    public void CloseCampIfUp()
    {
        if (CampingScreenCachedLocally != null && CampingScreenCachedLocally.gameObject != null)
        {
            Destroy(CampingScreenCachedLocally.gameObject);
        }
    }

    public void PlayEvent(params String[] tags) {
        List<CampingEvent> possibleEvents = new List<CampingEvent>();
        // Quest-scripted camping events come first. Each call shows the one at CurrentCampingIndex
        // and then advances it. With two scripted events, the third call falls through to the
        // tagged random pick.
        if(QuestEngine.Instance.CurrentlyActiveQuest.Quest.CampingEvents.Count > 0 && TioDungeons.Instance.CurrentCampingIndex < QuestEngine.Instance.CurrentlyActiveQuest.Quest.CampingEvents.Count) {
            ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(QuestEngine.Instance.CurrentlyActiveQuest.Quest.CampingEvents[TioDungeons.Instance.CurrentCampingIndex++]);
        } else {
            for(int i = 0; i < tags.Length; ++i) {
                // A tag with no registered events adds nothing. An event listed
                // under several requested tags appears once per tag, which raises its odds.
                List<CampingEvent> tagged;
                if (CampingEvents.TryGetValue(tags[i], out tagged)) {
                    possibleEvents.AddRange(tagged);
                }
            }

            if (possibleEvents.Count > 0) {
                // Integer Random.Range excludes its maximum, so the index stays within 0 to
                // Count-1. If no tag matched, nothing is shown.
                CampingEvent e = possibleEvents[UnityEngine.Random.Range(0, possibleEvents.Count)];
                ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(e.ScriptedEventUniqueId);
            }
        }
    }
	
	/// <summary>
	/// Coroutine that sets WAITING and the game state, yields one frame, then spawns the camping
	/// screen under the object named Canvas and moves to CHOOSE_LENGTH.
	/// </summary>
	private IEnumerator InitRest() {
		
		mCurrentRestingState = RestingState.WAITING;
		StateManager.Instance.ChangeGameState ( GameState.RestingInDungeon );
		yield return null;

        GameObject go = (GameObject)Instantiate(CampingScreenPrefab, Vector3.zero, Quaternion.identity, GameObject.Find("Canvas").transform);
        go.transform.localPosition = Vector3.zero;
        CampingScreenCachedLocally = go.GetComponent<CampingScreen>();
        mCurrentRestingState = RestingState.CHOOSE_LENGTH;
	}

    /// <summary>
    /// Only spawns the popup under Canvas at the local origin; state is unchanged.
    /// </summary>
    public void ShowPreCampingPopup() {
        GameObject go = (GameObject)Instantiate(PreCampingPopupPrefab, Vector3.zero, Quaternion.identity, GameObject.Find("Canvas").transform);
        go.transform.localPosition = Vector3.zero;
    }

	public void StartRest() {
		StartCoroutine ( InitRest () );
	}

	public void StartRestSim() {
		mCurrentRestingState = RestingState.SIMMING;
        
		// Invoke looks up UpdateSim by its name, so renaming that method stops the timer without a
		// compile error.
		this.Invoke("UpdateSim", 1f);

	}

	private void UpdateSim() {	
		// One tick is one hour. Heal amounts are multiplied by quality and truncated, so a base of
		// 3 with one kindling gives 3.15, which becomes 3.
		float mostAttuned = GetRestingSpotQuality();
		//Heal each resting character over time, scaled by the resting spot quality
		foreach(RestObject o in mRestingCharacters)
		{
			o.Character.HealSelf((int)(o.BaseHealAmount * mostAttuned));
			o.Character.ModifySpirit((int)(o.BaseSpiritHealAmount * mostAttuned));
			o.Character.ModifyFocus (( int )( o.BaseFocusHealAmount * mostAttuned ));
		}

		//Decrease the number of hours spent on this camp
		RemaingHoursForThisRest--;
        RestSimLength--;

		//If we're done resting
		if(RemaingHoursForThisRest <= 0)
		{
			// Checked before RestSimLength, so when both counters reach 0 on the same tick the
			// rest ends instead of returning to CHOOSE_LENGTH.
			EndRest();
		}
        else if(RestSimLength <= 0) {
            // No further tick is scheduled, so StartRestSim must be called again, with a new
            // RestSimLength, to continue.
            mCurrentRestingState = RestingState.CHOOSE_LENGTH;
        }
		else //otherwise, keep going
		{
			this.Invoke("UpdateSim", 1f);
		}
	}

	public void EndRest() {
		StartCoroutine (ExitRestState ());
	}

	/// <summary>
	/// Clears the resting animation of each living party member and queues their END_CAMPING
	/// dialogue. It then plays that dialogue and waits frame by frame until the conversation ends
	/// before handing control back.
	/// </summary>
	private IEnumerator ExitRestState() {
		mCurrentRestingState = RestingState.WAITING;
		foreach (BaseClass bc in PartyManager.Instance.GetCurrentAliveParty()) {
			if (bc != null) {
                EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.END_CAMPING, bc);
				bc.SetAnimBool("IsResting", false);
			} else {
				UnityEngine.Debug.Log ("Failed to find character or it's animator when setting it to the resting position to false");
			}
		}

		DynamicDialogueManager.Instance.PlayDialogue();
		while(ConversationManager.Instance.DialogueActive) {
			yield return null;
		}

		StateManager.Instance.ChangeGameState (GameState.PlayerControl);
	}

	/*Access functions*/

	public void AddKindling(Kindling kindling) {
		mKindling.Add (kindling);
	}

    /// <summary>
    /// Set by InitRest and destroyed by CloseCampIfUp.
    /// </summary>
    private CampingScreen CampingScreenCachedLocally;

	/*Utility Functions*/

	//Returns a healing multiplier based on the kindling added to the camp.
	public float GetRestingSpotQuality() {
		// Starts at 1.0 and adds 0.05 for each IncreaseIntensityBy5, so three of them give 1.15.
		// It is a running sum rather than a maximum.
		float highestVal = 1.0f;

		foreach (Kindling k in mKindling) {
			switch (k) {
			case Kindling.IncreaseIntensityBy5:
				highestVal += 0.05f;
				break;
                default:
                    break;
			}
		}
		return highestVal;
	}

}
