/*
 * Shows the end-of-contract rewards screen. While enabled it blurs the camera, hides the reticle,
 * takes solo input focus and sits centered under a newly created UI blocker. SetQuest fills the
 * title, renown and reputation lines and builds the reward rows, granting gold as it goes. Confirm
 * plays the Exit animation, and OnExit then starts dialogue and destroys the blocker together with
 * this screen. OnDisable undoes the blur and shows the reticle again.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class ContractCompletedUI : InputHandlerBase
{
    #region Serialized Fields

    [SerializeField] private TextMeshProUGUI QuestNameText;
    [SerializeField] private TextMeshProUGUI RewardsLabel;
    [SerializeField] private TextMeshProUGUI RenownText;
    [SerializeField] private TextMeshProUGUI ReputationText;
    [SerializeField] private TioScrollRect ScrollRect;
    [SerializeField] private GameObject ListItemPrefab;
    #endregion

    #region Private Fields
    private CachedQuest CachedQuest;
    /// <summary>
    /// Count of reward rows added, used to pad the list to at least three rows.
    /// </summary>
    private int NumItems;
    #endregion

    #region Public Accessors

    protected bool DoBlurring = true;

    /// <summary>
    /// Only a non-zero CONFIRM value closes the screen and reports the input as consumed; any other
    /// action, or a zero value, returns false.
    /// </summary>
    public bool HandleInput(TioInputAction action, float inputValue)
    {
        if (action != TioInputAction.CONFIRM)
            return false;

        if(inputValue != 0)
        {
            // close submit screen
            CloseScreen();

            return true; // Input consumed
        }

        return false;
    }
    #endregion

    protected override void OnDisable()
    {
        if(DoBlurring)
        {
            CameraAnimManager.Instance.Effects.UnDoBlur();
        }
        base.OnDisable();
        TioInputManager.Instance.SetReticleVisible(true);
    }


    public void CloseScreen()
    {
        GetComponent<Animator>().SetTrigger("Exit");
    }

    public void OnExit()
    {
        DynamicDialogueManager.Instance.PlayDialogue();
        // The parent is the blocker created in OnEnable, so destroying it also removes this
        // screen.
        Destroy(transform.parent.gameObject);
    }

    public override void OnEnable()
    {
        base.OnEnable();

        RewardsLabel.SetText(ScriptLocalization.tio_Rewards);

        // Clear these initially, add in later
        RenownText.SetText(string.Empty);
        ReputationText.SetText(string.Empty);

        if (DoBlurring)
        {
            CameraAnimManager.Instance.Effects.DoBlur();
        }

        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CONFIRM, HandleInput, this));

        Hints.Add(new HintObject(TioInputAction.CONFIRM, "Continue"));

        TioInputManager.Instance.SetReticleVisible(false);
        HasSoloFocus = true;

        // worldPositionStays is false, so the screen keeps its local layout under the blocker; its
        // anchored position is then zeroed to center it.
        transform.SetParent(GlobalPrefabs.Instance.CreateUiBlocker(),false);
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    private void DestroyLists()
    {
        foreach (Transform child in ScrollRect.content)
        {
            Destroy(child.gameObject);
        }
    }

    public void SetQuest(CachedQuest quest)
    {
        this.CachedQuest = quest;
        string qName = this.CachedQuest.Name + " ";
        // The loop is inclusive, so Difficulty 2 gives three skull sprites and a negative
        // Difficulty gives none.
        for(int i = 0; i <= this.CachedQuest.Difficulty; i++)
        {
            qName += "<sprite name=\"difficultySkull\">";
        }
        QuestNameText.SetText(qName);

        // Non-negative gains get the increase sprite and negative ones the decrease sprite; the
        // number keeps its own sign, so -5 reads as the decrease sprite followed by -5.
        RenownText.SetText(
            "<sprite name=\"renown\">" +
            (this.CachedQuest.RenownGainedOnQuest >= 0 ? " <sprite name=\"increase\">" : "<sprite name=\"decrease\">") +
            this.CachedQuest.RenownGainedOnQuest +
            " <sprite name=\"companyPerks\">" +
            this.CachedQuest.CompanyPerkPointsGainedOnQuest
            );
            
        ReputationText.SetText(
            "<sprite name=\"reputation\">" +
            (this.CachedQuest.ReputationGainedOnQuest >= 0 ? " <sprite name=\"increase\">" : "<sprite name=\"decrease\">") +
            this.CachedQuest.ReputationGainedOnQuest +
            " " + this.CachedQuest.PrimaryFactionAssociated
            );

        // Clear Lists
        DestroyLists();

        if (TioInputManager.UsingController)
        {
            ScrollRect.SetCurSelection();
        }

        // Add all rewards gained
        foreach (var item in this.CachedQuest.Rewards.Items)
        {
            int gold = 0;
            // A gold reward arrives as text such as "250gold". The last four characters are cut
            // and the rest is parsed to 250, which is added to the guild's gold as looted and
            // shown as a gold item row. Text that fails to parse adds no row.
            if (item.EndsWith("gold"))
            {
                var cutItem = item.Substring(0, item.Length - 4);
                if (int.TryParse(cutItem, out gold))
                {
                    GuildManager.Instance.ModifyGold(gold,GuildManager.GoldOriginType.Looted);

                    var icon = GuildManager.Instance.ItemDataBase.getItemByGUID("tioGold");
                    // The database hands out a copy, so each gold row keeps its own value.
                    icon.itemValue = gold;

                    var uiListItem = Instantiate(ListItemPrefab, ScrollRect.content).GetComponent<InvItemGraphic>();
                    uiListItem.SetItem(icon);
                }
            }
            else
            {
                var invIcon = GuildManager.Instance.ItemDataBase.getItemByGUID(item);
                var uiListItem = Instantiate(ListItemPrefab, ScrollRect.content).GetComponent<InvItemGraphic>();
                uiListItem.SetItem(invIcon);
            }

            // Incremented once for each reward string, whether or not a row was made.
            NumItems++;
        }

        // Pads the list with empty rows: one reward adds two blank rows, and three or more add
        // none.
        if (NumItems < 3)
        {
            for(int i = NumItems; i < 3; i++)
            {
                Instantiate(ListItemPrefab, ScrollRect.content).GetComponent<InvItemGraphic>();
            }
        }

    }
}
