/*
 * Positions the quest objective panel and creates its title entry. Start places the panel at y
 * -280, and Update then moves it at 500 units per second toward half the screen height below its
 * anchor, or in combat below the last enemy stat entry. InitObjectiveTracker creates the title
 * once when the console flag allows it, and the optional-quest methods forward to that title, so
 * they need it to exist.
 */
using TMPro;
using UnityEngine;

public class ObjectiveTrackerUi : MonoBehaviour
{
    public Transform EnemyTeamStats;
    public RectTransform RT;

    public ObjectiveTitleUI QuestTitleUi;

    protected virtual void Start()
    {
        RT = GetComponent<RectTransform>();

        RT.anchoredPosition = new Vector2(RT.anchoredPosition.x, -280);
    }

    public void InitObjectiveTracker()
    {
        if (ConsoleInitializer.mShowQuestObjective && QuestTitleUi == null)
        {
            Quest quest = QuestEngine.Instance.GetQuestByNodeName(PartyManager.Instance.CurrentlActiveQuestBeingRun);

            
            GameObject go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/ObjectiveTracker/ObjectiveTitle.prefab"),
                Vector3.zero, Quaternion.identity);
            

            QuestTitleUi = go.GetComponent<ObjectiveTitleUI>();
            go.transform.SetParent(transform, false);
            go.transform.localPosition = new Vector3(0, -39);

            QuestTitleUi.SetQuest(quest);
        }
    }

    public void AddOptionalQuest(OptionalDungeonQuest optionalQuest)
    {
        QuestTitleUi.SetOptionalQuest(optionalQuest, false);
    }

    public void EndOptionalQuest(OptionalDungeonQuest optionalQuest)
    {
        QuestTitleUi.SetOptionalQuest(optionalQuest, true);
    }


    public void Update()
    {
        if (StateManager.Instance.CurrentGameState == GameState.Combat && EnemyTeamStats.childCount > 0)
        {
            // Target y is the lower of minus half the screen height and 30 below the last enemy
            // entry, floored; with a height of 1080 and a last entry at -600, -630 wins over -540.
            var v = new Vector2(RT.anchoredPosition.x, Mathf.Floor(Mathf.Min(-Utility.ScreenHeight * 0.5f,
                EnemyTeamStats.GetChild(EnemyTeamStats.childCount - 1).localPosition.y - 30)));

            RT.anchoredPosition = Vector2.MoveTowards(RT.anchoredPosition,
                v, Time.deltaTime * 500);
        }
        else
        {
            RT.anchoredPosition = Vector2.MoveTowards(RT.anchoredPosition,
                new Vector2(RT.anchoredPosition.x, Mathf.Floor(-Utility.ScreenHeight * 0.5f)), Time.deltaTime * 500);
        }
    }
}
