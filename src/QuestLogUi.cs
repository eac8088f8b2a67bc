/*
 * Quest journal panel, hidden and shown through its CanvasGroup. OnOpen builds three category
 * drop-downs for pending, open and finished quests from GuildManager, parents them under the
 * scroll content, shows the panel, enters the journal game state and requests the newest-first
 * sort; OnClose tears them down and returns to player control. Rows call UpdateCurrentQuest when
 * selected, which writes the quest's details and picks the accept or destination button, and
 * RePositionQuests restacks categories whenever one expands or collapses.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuestLogUi : MonoBehaviour
{
    List<QuestCategoryDropDown> mCategories = new List<QuestCategoryDropDown>();
    CachedQuest mCurSelectedQuest;

    TextMeshProUGUI mCurrentQuestText;
    Button mDestinationButton;
    Button mAcceptButton;
    TextMeshProUGUI mSortByText;

    bool mVisible;
    QuestSorting CurSort;


    void Awake()
    {
        mCurrentQuestText = transform.Find("JournalEntry/Text").gameObject.GetComponent<TextMeshProUGUI>();
        mSortByText = transform.Find("Sorting").gameObject.GetComponent<TextMeshProUGUI>();
        mDestinationButton = transform.Find("JournalEntry/Destination").gameObject.GetComponent<Button>();
        mDestinationButton.gameObject.SetActive(false);

        mAcceptButton = transform.Find("JournalEntry/Accept").gameObject.GetComponent<Button>();
        mAcceptButton.gameObject.SetActive(false);


        // Runs before any category exists, so the restack inside it sets the content height to 0
        // and the journal text is emptied.
        UpdateCurrentQuest(null);

        // Starts hidden and ignoring input until it is opened.
        GetComponent<CanvasGroup>().alpha = 0;
        GetComponent<CanvasGroup>().interactable = false;
        GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void ChangeSort()
    {
        // Cycles Newest, Oldest, Proximity, Expiring, then back to Newest.
        switch (CurSort)
        {
            case QuestSorting.Newest:
                CurSort = QuestSorting.Oldest;
                break;
            case QuestSorting.Oldest:
                CurSort = QuestSorting.Proximity;
                break;
            case QuestSorting.Proximity:
                CurSort = QuestSorting.Expiring;
                break;
            case QuestSorting.Expiring:
                CurSort = QuestSorting.Newest;
                break;
        }

        SetSortingMethod(CurSort);
    }

    void SetSortingMethod(QuestSorting sort)
    {
        mSortByText.SetText(I2.Loc.LocalizationManager.GetTranslation("tio_SortBy", CurSort.ToString(), true));

        // Only the first category, which OnOpen fills with pending quests, is sorted.
        mCategories[0].SortBy(sort);
    }

    public void ToggleVisibility()
    {
        mVisible = !mVisible;

        // OnAcceptClicked calls OnClose and OnOpen directly without changing mVisible.
        if (mVisible)
            OnOpen();
        else
            OnClose();
    }

    public void OnAcceptClicked()
    {
        GuildManager.Instance.AddActiveQuest(mCurSelectedQuest.Quest.ID);

        // Closing and reopening rebuilds all three categories from the guild's current lists, so
        // they reflect the acceptance.
        OnClose();
        OnOpen();

        mCurSelectedQuest = null;
        UpdateCurrentQuest(mCurSelectedQuest);
    }

    public void OnDestinationButtonClicked()
    {
        // Quests that are complete but still active leave the map where it is.
        if (mCurSelectedQuest.CurrentQuestState == QuestState.COMPLETE_BUT_STILL_ACTIVE)
            return;

        if (mCurSelectedQuest.HasLocation)
        {
            GameObject allDungeons = GameObject.FindGameObjectWithTag("ActiveDungeons");
            // Searches the children of the object tagged ActiveDungeons for the first dungeon at
            // the quest's location and moves the world-map camera to it.
            for (int i = 0; i < allDungeons.transform.childCount; i++)
            {
                DungeonTravelDestinationObj dungeon = allDungeons.transform.GetChild(i).GetComponent<DungeonTravelDestinationObj>();

                if (dungeon != null)
                {
                    if (dungeon.Location == mCurSelectedQuest.DungeonLocation)
                    {
                        GameObject.Find("Map").GetComponent<WorldMap>().SetCameraPos(dungeon.transform.position);
                        break;
                    }
                }
            }
        }
    }

    public void UpdateCurrentQuest(CachedQuest curQuest)
    {
        mCurSelectedQuest = curQuest;

        // The restack also clears every row highlight; QuestTitleUI sets its highlight after this
        // call returns, so the selected row stays marked.
        RePositionQuests();

        if (mCurSelectedQuest != null)
        {
            //Pending quests can be accepted
            bool isPending = GuildManager.Instance.HasPendingQuest(curQuest.Quest.ID);
            // Pending quests show only the accept button; any other selected quest shows only the
            // destination button.
            mAcceptButton.gameObject.SetActive(isPending);
            mDestinationButton.gameObject.SetActive(!isPending);


            //Set the description for the currently selected quest
            string desc = mCurSelectedQuest.Description;
            // With notes, the text is the description, a blank line, then one note per line; for
            // two notes A and B that is desc + "\n\nA\nB".
            if (mCurSelectedQuest.QuestNotes.Count > 0)
                desc += "\n";

            for (int i = 0; i < mCurSelectedQuest.QuestNotes.Count; i++)
            {
                desc += "\n" + mCurSelectedQuest.QuestNotes[i];
            }

            // Rewards follow after a blank line, e.g. "[XP: 50, Gold: 20]", with a blank line
            // before any requirements.
            desc += "\n\n[XP: " + mCurSelectedQuest.Rewards.xpReward + ", Gold: " + mCurSelectedQuest.Rewards.goldReward + "]\n\n";

            //Add party requirements
            if (mCurSelectedQuest.Quest.PartyRequirements.Count > 0)
            {
                desc += "Requirements :\n";
                for (int i = 0; i < mCurSelectedQuest.Quest.PartyRequirements.Count; i++)
                {
                    desc += mCurSelectedQuest.Quest.PartyRequirements[i].ToString() + "\n";
                }
            }


            //Date aquired
            desc += "Date aquired : " + Utility.GetDateString(mCurSelectedQuest.DayQuestReceived);

            mCurrentQuestText.SetText(desc);
        }
        else
        {
            mDestinationButton.gameObject.SetActive(false);
            mAcceptButton.gameObject.SetActive(false);
            mCurrentQuestText.SetText(string.Empty);
        }
    }


    public void OnOpen()
    {
        transform.GetComponent<RectTransform>().localPosition = new Vector3(0, 20f);

        //Create all quest categories
        mCategories = new List<QuestCategoryDropDown>();

        //Pending Quests
        GameObject q1 = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/QuestCategoryDropDown.prefab"), Vector3.zero, Quaternion.identity);
        QuestCategoryDropDown pendingQuests = q1.GetComponent<QuestCategoryDropDown>();

        pendingQuests.QuestCategoryText = "Pending Quests";
        q1.transform.SetParent(transform.Find("Quests/ScrollView/Content"), false);

        IList<CachedQuest> pendingQuests2 = GuildManager.Instance.GetAllPendingQuests();
        for (int j = 0; j < pendingQuests2.Count; j++)
        {
            pendingQuests.AddQuest(pendingQuests2[j]);
        }
        mCategories.Add(pendingQuests);

        // Have Quest
        GameObject q = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/QuestCategoryDropDown.prefab"), Vector3.zero, Quaternion.identity);
        QuestCategoryDropDown activeQuests = q.GetComponent<QuestCategoryDropDown>();

        activeQuests.QuestCategoryText = "Open Quests";
        q.transform.SetParent(transform.Find("Quests/ScrollView/Content"), false);

        IList<CachedQuest> activeQuests2 = GuildManager.Instance.GetAllActiveQuests();
        for (int j = 0; j < activeQuests2.Count; j++)
        {
            activeQuests.AddQuest(activeQuests2[j]);
        }
        mCategories.Add(activeQuests);

        //Completed quests
        GameObject c = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/QuestLog/QuestCategoryDropDown.prefab"), Vector3.zero, Quaternion.identity);
        QuestCategoryDropDown finishedQuests = c.GetComponent<QuestCategoryDropDown>();

        finishedQuests.QuestCategoryText = "Finished Quests";
        c.transform.SetParent(transform.Find("Quests/ScrollView/Content"), false);

        IList<CachedQuest> finishedQuests2 = GuildManager.Instance.GetAllFinishedQuests();
        for (int j = 0; j < finishedQuests2.Count; j++)
        {
            finishedQuests.AddQuest(finishedQuests2[j]);
        }
        mCategories.Add(finishedQuests);
        
        // Lays out the three headers 20 apart, since no category is expanded yet.
        RePositionQuests();

        GetComponent<CanvasGroup>().alpha = 1;
        GetComponent<CanvasGroup>().interactable = true;
        GetComponent<CanvasGroup>().blocksRaycasts = true;

        StateManager.Instance.ChangeGameState(GameState.ViewQuestJournal);

        // The categories have no rows yet, so the sort is only recorded on the pending category
        // and applied when its Start expands it.
        SetSortingMethod(QuestSorting.Newest);
    }

    public void OnClose()
    {
        for (int i = 0; i < mCategories.Count; i++)
        {
            // Rows are removed before each category object is destroyed.
            mCategories[i].RemoveQuestsFromList();
            Destroy(mCategories[i].gameObject);
        }

        mCategories.Clear();

        GetComponent<CanvasGroup>().alpha = 0;
        GetComponent<CanvasGroup>().interactable = false;
        GetComponent<CanvasGroup>().blocksRaycasts = false;

        StateManager.Instance.ChangeGameState(GameState.PlayerControl);
    }

    public void RePositionQuests()
    {
        // Each header takes 20 and each expanded category adds 20 per row. With pending collapsed,
        // open expanded with three rows and finished collapsed, the headers sit at 0, -20 and
        // -100, and the content height becomes 120.
        int yPos = 0;
        Transform content = transform.Find("Quests/ScrollView/Content");
        for (int i = 0; i < mCategories.Count; i++)
        {
            mCategories[i].transform.localPosition = new Vector3(0, yPos, 0);

            yPos -= 20;

            if (mCategories[i].IsExpanded)
            {
                // Clears any row highlight in expanded categories on every restack.
                mCategories[i].SetSelected(null);
                yPos -= 20 * mCategories[i].GetNumQuests();
            }
        }

        //Resize content
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, -yPos);
    }
}
