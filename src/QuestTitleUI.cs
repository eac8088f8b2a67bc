/*
 * One quest row in the journal: SetQuest stores the quest and writes its title, a click asks the
 * owning category to select this row, and selecting it pushes the quest into QuestLogUi before the
 * bullet images are switched.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class QuestTitleUI : MonoBehaviour, IPointerClickHandler
{
    public TextMeshProUGUI QuestTitleText;
    public GameObject BulletPoint;
    public GameObject BulletPointHilite;
    public Button TurnInButton;

    QuestCategoryDropDown mCategory;
    public CachedQuest CurrentQuest;

    bool mSelected;

    public void SetCategory(QuestCategoryDropDown cat)
    {
        mCategory = cat;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        mCategory.SetSelected(this);
    }

    public void SetIsSelected(bool sel)
    {
        mSelected = sel;

        if (sel)
        {
            GameObject go = GameObject.FindGameObjectWithTag("QuestLogUi");
            if (go != null)
                go.GetComponent<QuestLogUi>().UpdateCurrentQuest(CurrentQuest);
        }

        BulletPointHilite.GetComponent<Image>().enabled = sel;
        BulletPoint.GetComponent<Image>().enabled = !sel;
    }

    void Start()
    {
        BulletPointHilite.GetComponent<Image>().enabled = mSelected;
        BulletPoint.GetComponent<Image>().enabled = !mSelected;
    }

    public void SetQuest(CachedQuest quest)
    {
        CurrentQuest = quest;

        string text = quest.Name;
        if (quest.HasExpired)
            text += " (EXPIRED)";
        else //Show the days until the quest expires
        {
            // A value of -1 adds no suffix; 3 gives "Name | Expiring in 3 days".
            if (quest.DaysUntilExpiring != -1)
                text += " | Expiring in " + quest.DaysUntilExpiring + " days";
        }

        QuestTitleText.SetText(text);

        TurnInButton.gameObject.SetActive(false);                    
    }

    public void OnTurnInPressed()
    {
        GuildManager.Instance.TurnInQuest(CurrentQuest, null);
    }
}
