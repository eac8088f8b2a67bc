using UnityEngine;

/// <summary>
/// The screen before a dungeon: Embark opens the party selection for the quest named by
/// QuestNodeName, from which the party sets out. QuestNodeName and AllowExit are set by whoever starts the flow; without
/// AllowExit the screen cannot be closed. A name that is no quest is a scripted event played on
/// the region's outdoor tileset.
/// </summary>
public class PrepareForDungeonScreen : MonoBehaviour
{
    public static string QuestNodeName = string.Empty;

    public static bool AllowExit = true;

    [SerializeField]
    private GameObject ExitButton;

    [SerializeField]
    private NewMissionPartySelectScreen PartySelectScreen;

    void OnEnable()
    {
        if (ExitButton != null)
        {
            ExitButton.SetActive(AllowExit);
        }
    }

    /// <summary>
    /// Opens the party selection; its Continue sets out with the party chosen.
    /// </summary>
    public void OnEmbarkPressed()
    {
        PartySelectScreen.gameObject.SetActive(true);
    }

    /// <summary>
    /// Sets out at once, without showing the screen.
    /// </summary>
    public void SkipScreen()
    {
        EnterDungeon();
    }

    public void OnClosePressed()
    {
        if (AllowExit)
        {
            Destroy(gameObject);
        }
    }

    private void EnterDungeon()
    {
        if (QuestEngine.Instance.GetQuestByNodeName(QuestNodeName) != null)
        {
            GameSceneManager.Instance.LoadDungeon(QuestNodeName);
        }
        else
        {
            GameSceneManager.Instance.LoadRegionalSpecificOutdoorTileset(QuestNodeName);
        }
        Destroy(gameObject);
    }
}
