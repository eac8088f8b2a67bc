/*
 * Loads NPC and enemy prefabs into a name-keyed table at Awake, instantiates them on request, and
 * starts scripted NPC events on the dungeon floor. StartNpcEvent switches the game to the
 * cinematic state and shows the scripted event. A coroutine then waits a frame, and for the
 * loader's animation wait to end, before replacing any previous BasicEvent with a fresh one from a
 * prefab and starting its encounter. CurrentEvent is the object that
 * AllowNpcInCombatInCurrentEvent forwards to and that BasicEvent destroys in its own cleanup.
 */
using System.Collections.Generic;
using TIO.Quests;
using UnityEngine;

public class NpcEventManager : MonoBehaviour
{
    private static NpcEventManager _instance;

    /// <summary>
    /// Found lazily with FindObjectOfType on first access and cached; if no NpcEventManager is in
    /// the scene, each access searches again and returns null.
    /// </summary>
    public static NpcEventManager Instance
    {
        get
        {

            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(NpcEventManager)) as NpcEventManager;
            }

            return _instance;
        }
    }

    public BasicEvent CurrentEvent;
    /// <summary>
    /// Keys are the names passed to CreateNpc. A key need not match its prefab's folder: DeathLord
    /// loads the NecromancerBoss prefab and Pugilist loads the Grappler prefab.
    /// </summary>
    public Dictionary<string, GameObject> NpcPrefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Runs once when the component wakes; because it assigns through the indexer, a repeated key
    /// would keep only the last prefab. The enemies load from the Enemies bundle and the last five
    /// from the CharacterClasses bundle.
    /// </summary>
    private void Awake()
    {
        NpcPrefabs["OutlawBackstabber"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/OutlawBackstabber/OutlawBackstabber.prefab",
                BundleEnum.Enemies);
        NpcPrefabs["OutlawChief"] = Loader.Instance.LoadAsset("Prefabs/Enemies/OutlawChief/OutlawChief.prefab",
            BundleEnum.Enemies);
        NpcPrefabs["OutlawMarksman"] = Loader.Instance.LoadAsset("Prefabs/Enemies/OutlawMarksman/OutlawMarksman.prefab",
            BundleEnum.Enemies);
        NpcPrefabs["OutlawEnforcer"] = Loader.Instance.LoadAsset("Prefabs/Enemies/OutlawEnforcer/OutlawEnforcer.prefab",
            BundleEnum.Enemies);
        NpcPrefabs["SkeletonArcher"] = Loader.Instance.LoadAsset("Prefabs/Enemies/SkeletonArcher/SkeletonArcher.prefab",
            BundleEnum.Enemies);
        NpcPrefabs["Skeleton"] = Loader.Instance.LoadAsset("Prefabs/Enemies/Skeleton/Skeleton.prefab",
            BundleEnum.Enemies);
        NpcPrefabs["SoulConjurer"] = Loader.Instance.LoadAsset("Prefabs/Enemies/SoulConjurer/SoulConjurer.prefab",
            BundleEnum.Enemies);
        NpcPrefabs["HouseCommander"] = Loader.Instance.LoadAsset("Prefabs/Enemies/HouseCommander/HouseCommander.prefab",
            BundleEnum.Enemies);
        NpcPrefabs["DireHoarwulf"] = Loader.Instance.LoadAsset("Prefabs/Enemies/Beasts/DireHoarwulf/DireHoarwulf.prefab",
            BundleEnum.Enemies);
        NpcPrefabs["AdultHoarwulf"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/Beasts/AdultHoarwulf/AdultHoarwulf.prefab",
                BundleEnum.Enemies);
        NpcPrefabs["YoungHoarwulf"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/Beasts/YoungHoarwulf/YoungHoarwulf.prefab",
                BundleEnum.Enemies);
        NpcPrefabs["RisenScourge"] = Loader.Instance.LoadAsset("Prefabs/Enemies/Risen/RisenScourge/RisenScourge.prefab",
            BundleEnum.Enemies);
        NpcPrefabs["AncientWealdere"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/Beasts/AncientWealdere/AncientWealdere.prefab",
                BundleEnum.Enemies);
        NpcPrefabs["BuckWealdere"] = Loader.Instance.LoadAsset("Prefabs/Enemies/Beasts/BuckWealdere/BuckWealdere.prefab",
            BundleEnum.Enemies);
        NpcPrefabs["DoeWealdere"] = Loader.Instance.LoadAsset("Prefabs/Enemies/Beasts/DoeWealdere/DoeWealdere.prefab",
            BundleEnum.Enemies);
        NpcPrefabs["Warhound"] = Loader.Instance.LoadAsset("Prefabs/Enemies/Beasts/Warhound/Warhound.prefab",
            BundleEnum.Enemies);
        NpcPrefabs["CharionBehemoth"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/Beasts/CharionBehemoth/CharionBehemoth.prefab",
                BundleEnum.Enemies);
        NpcPrefabs["MatureCharion"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/Beasts/MatureCharion/MatureCharion.prefab",
                BundleEnum.Enemies);
        NpcPrefabs["CharionBroodling"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/Beasts/CharionBroodling/CharionBroodling.prefab",
                BundleEnum.Enemies);
        NpcPrefabs["OutlawBladedancer"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/OutlawBladedancer/OutlawBladedancer.prefab",
                BundleEnum.Enemies);
        NpcPrefabs["NullbeastStalker"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/NullbeastStalker/NullbeastStalker.prefab", BundleEnum.Enemies);
        NpcPrefabs["NullbeastPrime"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/NullbeastPrime/NullbeastPrime.prefab", BundleEnum.Enemies);
        NpcPrefabs["NullbeastDisrupter"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/NullbeastDisrupter/NullbeastDisrupter.prefab",
                BundleEnum.Enemies);
        NpcPrefabs["DeathLord"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/NecromancerBoss/NecromancerBoss.prefab", BundleEnum.Enemies);
        NpcPrefabs["BrightmaneCub"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/BrightmaneCub/BrightmaneCub.prefab", BundleEnum.Enemies);
        NpcPrefabs["BrightmaneHunter"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/BrightmaneHunter/BrightmaneHunter.prefab", BundleEnum.Enemies);
        NpcPrefabs["BrightmaneKing"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/BrightmaneKing/BrightmaneKing.prefab", BundleEnum.Enemies);
        NpcPrefabs["DreadKnight"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/Dreadknight/Dreadknight.prefab", BundleEnum.Enemies);
        NpcPrefabs["Temptress"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/Temptress/Temptress.prefab", BundleEnum.Enemies);
        NpcPrefabs["Tormentor"] =
            Loader.Instance.LoadAsset("Prefabs/Enemies/Tormentor/Tormentor.prefab", BundleEnum.Enemies);
        NpcPrefabs["Stormcaller"] = Loader.Instance.LoadAsset(
            "Prefabs/CharacterClasses/Stormcaller/Stormcaller.prefab", BundleEnum.CharacterClasses);
        NpcPrefabs["Valkyrie"] =
            Loader.Instance.LoadAsset("Prefabs/CharacterClasses/Valkyrie/Valkyrie.prefab",
                BundleEnum.CharacterClasses);
        NpcPrefabs["Guardian"] =
            Loader.Instance.LoadAsset("Prefabs/CharacterClasses/Guardian/Guardian.prefab",
                BundleEnum.CharacterClasses);
        NpcPrefabs["Pyrolancer"] =
            Loader.Instance.LoadAsset("Prefabs/CharacterClasses/Pyrolancer/Pyrolancer.prefab",
                BundleEnum.CharacterClasses);
        NpcPrefabs["Pugilist"] =
            Loader.Instance.LoadAsset("Prefabs/CharacterClasses/Grappler/Grappler.prefab",
                BundleEnum.CharacterClasses);
    }

    /// <summary>
    /// Forwards to the current event, so it needs CurrentEvent set by WaitForSetupToStartEvent; the
    /// index is the NPC's position in the order AddNPC was called.
    /// </summary>
    public void AllowNpcInCombatInCurrentEvent(int npcIndex, bool isCombatEnabled)
    {
        CurrentEvent.SetNpcInCombat(npcIndex, isCombatEnabled);
    }

    /// <summary>
    /// Matching is exact and case-sensitive on the dictionary key. An unknown name logs a warning
    /// and returns null, which AddNPC treats as a failed spawn.
    /// </summary>
    public GameObject CreateNpc(string npc)
    {
        if (NpcPrefabs.ContainsKey(npc))
        {
            return Instantiate(NpcPrefabs[npc]);
        }
        else
        {
            Debug.LogWarning("Tried to Add an NPC [" + npc + "] that doesn't exist in the NpcPrefabs dictionary");
            return null;
        }
    }

    /// <summary>
    /// The cinematic state and the scripted event are set at once, while the BasicEvent is made
    /// later by the coroutine.
    /// </summary>
    public void StartNpcEvent(CachedQuest quest, string eventName)
    {
        StateManager.Instance.ChangeGameState(GameState.Cinematic);
        ScriptedDialogueSceneManager.Instance.ShowScriptedEvent(eventName);

        StartCoroutine(WaitForSetupToStartEvent(quest));

    }

    private System.Collections.IEnumerator WaitForSetupToStartEvent(CachedQuest quest)
    {
        //This seems like such a hack but it allows the scripted event to show first

        yield return null;

        // After that first frame, it waits frame by frame while the loader reports an animation in
        // progress.
        while (QuestAndDialogueLoader.Instance.WaitOnAnimToFinish)
        {
            yield return null;
        }

        // Any previous event's object is destroyed before the next is made, so only the new one is
        // held in CurrentEvent.
        if (CurrentEvent != null)
        {
            Destroy(CurrentEvent.gameObject);
        }
        
        // The event goes under the scene object named "Floor", the same parent AddNPC gives
        // spawned NPCs.
        var eventObject = Instantiate(Loader.Instance.LoadAsset("Prefabs/NpcEvents/DungeonEvents/BasicEvent.prefab"), GameObject.Find("Floor").transform);

        // CurrentEvent is assigned before StartEncounter because the encounter's cleanup destroys
        // the object held in NpcEventManager.Instance.CurrentEvent.
        CurrentEvent = eventObject.GetComponent<BasicEvent>();
        eventObject.GetComponent<BasicEvent>().StartEncounter(quest);
        // The camera position is read after StartEncounter returns.
        CurrentEvent.CameraPosition = Camera.main.transform.position;

    }
}
