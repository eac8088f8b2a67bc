/*
 * Finds the scene's boss manager. For a quest that names a boss encounter, it spawns that
 * encounter's prefab on the current tile, starts it and then switches the game to the Cinematic
 * state.
 */
using UnityEngine;

public class BossManager : MonoBehaviour
{
    private static BossManager _instance;

    public static BossManager Instance
    {
        get
        {
            // Searched for on each access until found, then cached; returns null while the scene
            // has none.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(BossManager)) as BossManager;
            }
            return _instance;
        }
    }

    public void StartBossEncounter(CachedQuest quest)
    {
        // An empty encounter name means no spawn and no state change.
        if (quest.Quest.BossEncounter != string.Empty)
        {
            GameObject go = Instantiate(Loader.Instance.LoadAsset("Prefabs/NpcEvents/BossEncounters/" + quest.Quest.BossEncounter), new Vector3(0f, 0f, 0f), Quaternion.identity);
            go.transform.SetParent(TioDungeons.Instance.CurrentTile.transform, false);
            BossEncounter be = go.GetComponent<BossEncounter>();
            be.StartEncounter(quest);
            StateManager.Instance.ChangeGameState(GameState.Cinematic);
        }
    }
}
