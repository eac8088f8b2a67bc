/*
 * Collapsible quest-log category: it keeps the quests handed to it, creates one title row per
 * quest whenever it expands, orders and stacks those rows, and destroys them when it collapses.
 * After every toggle it clears the journal's selection and asks QuestLogUi to restack the
 * categories, which reads IsExpanded and GetNumQuests. Start toggles it once, so each category
 * opens expanded.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class QuestCategoryDropDown : MonoBehaviour, IPointerClickHandler
{
    public GameObject CategoryText;
    public GameObject ArrowExpanded;
    public GameObject ArrowCollapsed;

    public string QuestCategoryText = string.Empty;

    List<CachedQuest> CategoryQuests = new List<CachedQuest>();
    List<QuestTitleUI> mQuestTitles = new List<QuestTitleUI>();


    bool mExpanded;
    public bool IsExpanded { get { return mExpanded; } }

    // The last sort asked for; rows are built on every expand, so it is applied to them again.
    QuestSorting? mSorting;

    public int GetNumQuests()
    {
        // Counts the rows currently built, which is 0 while collapsed, not the stored quests.
        return mQuestTitles.Count;
    }

    public void AddQuest(CachedQuest q)
    {
        CategoryQuests.Add(q);
    }

    public void ClearQuests()
    {
        // Only replaces the stored quests; rows already built stay until the next collapse.
        CategoryQuests = new List<CachedQuest>();
    }

    public void SortBy(QuestSorting sortingMethod)
    {
        mSorting = sortingMethod;
        // Sorting reorders only built rows, so on a collapsed category it just records the choice
        // for the next expand.
        switch (sortingMethod)
        {
            case QuestSorting.Newest:
                mQuestTitles = mQuestTitles.OrderByDescending(q => q.CurrentQuest.DayQuestReceived).ToList();
                break;

            case QuestSorting.Oldest:
                mQuestTitles = mQuestTitles.OrderBy(q => q.CurrentQuest.DayQuestReceived).ToList();
                break;

            case QuestSorting.Expiring:
                mQuestTitles = mQuestTitles.OrderBy(q => q.CurrentQuest.DaysUntilExpiring).ToList();
                break;

            case QuestSorting.Proximity:
                // Proximity measures from each row's own transform position to the guild's
                // world-map location.
                mQuestTitles = mQuestTitles.OrderBy(q => Vector3.Distance(q.transform.position, GuildManager.Instance.GuildWorldMapLocation)).ToList();
                break;
        }

        PositionQuests();
    }

    void PositionQuests()
    {
        for (int i = 0; i < mQuestTitles.Count; i++)
        {
            // Rows sit 20 apart below the header, so the third row (i = 2) lands at y = -60.
            mQuestTitles[i].transform.localPosition = new Vector3(15, -20 - (i * 20));
        }
    }

    public void SetSelected(QuestTitleUI titleSelected)
    {
        for (int i = 0; i < mQuestTitles.Count; i++)
        {
            mQuestTitles[i].GetComponent<QuestTitleUI>().SetIsSelected(false);
        }

        if (titleSelected != null)
            titleSelected.SetIsSelected(true);
    }

    public void RemoveQuestsFromList()
    {
        // Hides each row and destroys its QuestTitleUI component, then empties the list so the
        // layout counts no rows.
        for (int i = 0; i < mQuestTitles.Count; i++)
        {
            mQuestTitles[i].gameObject.SetActive(false);
            Destroy(mQuestTitles[i]);
        }

        mQuestTitles.Clear();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        mExpanded = !mExpanded;

        ArrowExpanded.GetComponent<Image>().enabled = mExpanded;
        ArrowCollapsed.GetComponent<Image>().enabled = !mExpanded;

        if (!mExpanded)
        {
            RemoveQuestsFromList();

            // Clears the journal text and buttons before the categories are restacked.
            GameObject.FindGameObjectWithTag("QuestLogUi").GetComponent<QuestLogUi>().UpdateCurrentQuest(null);
            GameObject.FindGameObjectWithTag("QuestLogUi").GetComponent<QuestLogUi>().RePositionQuests();
        }
        else
        {
            //Add quests
            for (int i = 0; i < CategoryQuests.Count; i++)
            {
                GameObject q = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/QuestTitle.prefab"), Vector3.zero, Quaternion.identity);
                QuestTitleUI questTitleUI = q.GetComponent<QuestTitleUI>();

                questTitleUI.SetQuest(CategoryQuests[i]);
                questTitleUI.SetCategory(this);                
                q.transform.SetParent(this.transform, false);
                mQuestTitles.Add(questTitleUI);
            }

            // Re-applies the last sort to the new rows, or stacks them in insertion order if none
            // was asked for.
            if (mSorting.HasValue)
            {
                SortBy(mSorting.Value);
            }
            else
            {
                PositionQuests();
            }
            GameObject.FindGameObjectWithTag("QuestLogUi").GetComponent<QuestLogUi>().UpdateCurrentQuest(null);
            GameObject.FindGameObjectWithTag("QuestLogUi").GetComponent<QuestLogUi>().RePositionQuests();
        }
    }

    void Start()
    {
        ArrowExpanded.GetComponent<Image>().enabled = mExpanded;
        ArrowCollapsed.GetComponent<Image>().enabled = !mExpanded;

        //Set category text
        CategoryText.GetComponent<TMPro.TextMeshProUGUI>().SetText(QuestCategoryText);


        // The click handler ignores its event data, so calling it with null toggles mExpanded from
        // false to true on start.
        OnPointerClick(null);
    }

    void Update()
    {

    }
}
