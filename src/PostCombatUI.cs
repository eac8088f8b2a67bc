/*
 * Shows the post-combat victory screen. SetEncounter fills a scroll list with the encounter's item
 * rewards and pays out gold rewards at once. OnEnable blurs the camera, registers confirm,
 * loot-all and cancel inputs, parents the screen under a new UI blocker and animates one time pip
 * per combat round. Items are taken one at a time through OnItemSelected, or all together through
 * LOOT_ALL. Closing only fires the Animator's Exit trigger; OnExit then starts the post-battle
 * event or returns to the tile view, advances dungeon time by the round count and destroys the
 * blocker together with this screen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using I2.Loc;

public class PostCombatUI : InputHandlerBase
{
    [SerializeField]
    private TextMeshProUGUI ElapsedTimeText;
    [SerializeField]
    private TextMeshProUGUI DescriptionText;
    [SerializeField]
    private TextMeshProUGUI VictoryText;

    [SerializeField]
    private TioScrollRect ScrollRect;
    [SerializeField]
    private GameObject ListItemPrefab;

    [SerializeField]
    private Transform PipsContainer;

    /// <summary>
    /// Set by SetEncounter; OnExit reads its PostBattleEvent, so SetEncounter must run before the
    /// screen closes.
    /// </summary>
    private CombatEncounter Encounter;
    /// <summary>
    /// Counts item slots still holding a reward; gold rewards and empty padding slots are not
    /// counted. OnItemSelected closes the screen when the count reaches zero.
    /// </summary>
    private int NumItems;
    /// <summary>
    /// When true, OnEnable blurs the camera and OnDisable removes the blur; both use the same check
    /// so the effect is paired.
    /// </summary>
    protected bool DoBlurring = true;

    /// <summary>
    /// Returns true when the action is consumed; a zero inputValue is ignored for every action.
    /// </summary>
    public bool HandleInput(TioInputAction action, float inputValue)
    {
        switch (action)
        {
            case TioInputAction.CONFIRM:
                // Confirm closes the screen only for controller users.
                if (TioInputManager.UsingController && inputValue != 0f)
                {
                    CloseScreen();
                    return true;
                }
                break;
            case TioInputAction.LOOT_ALL:
                if (inputValue != 0f)
                {
                    // Walks every slot, including empty padding ones, and adds only those that
                    // hold an item; the loot sound plays once per added item.
                    foreach (Transform child in ScrollRect.content.transform)
                    {
                        if (child.GetComponent<InvItemGraphic>().item != null)
                        {
                            FModSounds.Instance.PlayOneShot(FModEvents.LootItems);
                            PartyManager.Instance.AddItemToInventory(child.GetComponent<InvItemGraphic>().item);
                        }
                    }
                    CloseScreen();
                    return true;
                }
                break;
            case TioInputAction.CANCEL:
                if (inputValue != 0f)
                {
                    CloseScreen();
                    return true;
                }
                break;
        }

        return false;
    }

    protected override void OnDisable()
    {
        if (DoBlurring) CameraAnimManager.Instance.Effects.UnDoBlur();

        base.OnDisable();
        TioInputManager.Instance.SetReticleVisible(true);
    }

    public void CloseScreen()
    {
        GetComponent<Animator>().SetTrigger("Exit");
    }

    public void OnExit()
    {
        // A null or empty event name counts as no event.
        if (Encounter.PostBattleEvent != null && Encounter.PostBattleEvent != string.Empty)
        {
            NpcEventManager.Instance.StartNpcEvent(QuestEngine.Instance.CurrentlyActiveQuest, Encounter.PostBattleEvent);
        }
        else
        {
            DynamicDialogueManager.Instance.PlayDialogue();
            TioDungeons.Instance.ShowTileView();
        }

        // Passes the combat engine's round count as the amount of Combat time to advance.
        TioDungeons.Instance.MapManager.DungeonTime.AdvanceTime(TimeActionEnum.Combat, CombatEngineTIO.Instance.NumRounds);

        // The parent is the UI blocker created in OnEnable, so destroying it removes the blocker
        // and this screen together.
        Destroy(transform.parent.gameObject);
    }

    private System.Collections.IEnumerator AnimateTimePips()
    {
        yield return new WaitForSeconds(.5f);

        int numRounds = CombatEngineTIO.Instance.NumRounds;
        // Existing children count toward the total. For 3 rounds the pips land at x = 0, 8 and 16,
        // appearing 0.15 s apart after the first half-second wait.
        while (PipsContainer.childCount < numRounds)
        {
            float position = 8 * PipsContainer.childCount;
            GameObject newPip = Instantiate(TioDungeons.Instance.MapManager.DungeonTime.TimePipPrefab, PipsContainer);
            newPip.transform.localPosition = new Vector3(position, 0, 0);
            yield return new WaitForSeconds(.15f);
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();

        ElapsedTimeText.SetText(ScriptLocalization.tio_TimeElapsed);
        DescriptionText.SetText(ScriptLocalization.tio_PostCombatUiMsg);
        VictoryText.SetText(ScriptLocalization.tio_Victory);

        if (DoBlurring)
        {
            CameraAnimManager.Instance.Effects.DoBlur();
        }

        // Registrations are kept in the base class's Inputs list and hints in its Hints list.
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CONFIRM, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.LOOT_ALL, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CANCEL, HandleInput, this));

        Hints.Add(new HintObject(TioInputAction.CONFIRM, "Loot"));
        Hints.Add(new HintObject(TioInputAction.LOOT_ALL, "Loot All"));
        Hints.Add(new HintObject(TioInputAction.CANCEL, "Close"));

        TioInputManager.Instance.SetReticleVisible(false);

        HasSoloFocus = true;
        // Reparents under a newly created UI blocker without keeping the world position, then
        // centers the screen; OnExit destroys this parent.
        transform.SetParent(GlobalPrefabs.Instance.CreateUiBlocker(), false);
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        StartCoroutine(AnimateTimePips());
    }

    private void DestroyLists()
    {
        foreach (Transform child in ScrollRect.content.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void SetEncounter(CombatEncounter encounter)
    {
        Encounter = encounter;

        // Destroy existing lists
        DestroyLists();

        if (TioInputManager.UsingController) ScrollRect.SetCurSelection();

        foreach (string guid in Encounter.Rewards)
        {
            int goldAmount = 0;

            // A reward ending in "gold" carries an amount before the suffix: "150gold" yields 150,
            // which is credited to the guild as looted gold and gets no slot. A non-numeric prefix
            // such as "xgold" falls through to the item lookup.
            if (guid.EndsWith("gold"))
            {
                string goldString = guid.Substring(0, guid.Length - 4);
                // If we can parse the string into a numeric value, we have the case where
                // the rest of the guid is a gold amount
                if (int.TryParse(goldString, out goldAmount))
                {
                    GuildManager.Instance.ModifyGold(goldAmount, global::GuildManager.GoldOriginType.Looted);
                    continue;
                }
            }
            // If we get here, we are dealing with a reward guid that is an actual item
            // so try to get the item from the item database.

            Item item = GuildManager.Instance.ItemDataBase.getItemByGUID(guid);
            // Each item slot reports clicks through OnItemSelected.
            InvItemGraphic gridLt = Instantiate(ListItemPrefab, ScrollRect.content).GetComponent<InvItemGraphic>();
            gridLt.SelectedCallback = OnItemSelected;

            gridLt.SetItem(item);
            NumItems++;
        }

        int itemCount = NumItems;
        // Pads the list to at least four slots with empty ones. With 1 item the test passes at 1,
        // 2 and 3, adding 3 blanks; with 4 or more items no blanks are added.
        while (itemCount++ < 4)
        {
            InvItemGraphic gridLt = Instantiate(ListItemPrefab, ScrollRect.content).GetComponent<InvItemGraphic>();
        }
    }

    /// <summary>
    /// Moves the picked item to the party inventory and swaps its slot for an empty one so the list
    /// keeps its length.
    /// </summary>
    private void OnItemSelected(GridListItem element)
    {
        InvItemGraphic invItem = element as InvItemGraphic;

        PartyManager.Instance.AddItemToInventory(invItem.item);
        Destroy(element.gameObject);
        Instantiate(ListItemPrefab, ScrollRect.content).GetComponent<InvItemGraphic>();

        FModSounds.Instance.PlayOneShot(FModEvents.LootItems);

        // Closes once the last counted item is taken.
        if (--NumItems == 0)
            CloseScreen();
    }
}
