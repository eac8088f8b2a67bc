/*
 * Shows the active quest's shrine as a panel of text and numbered choices, fading in and out
 * through a CanvasGroup. Awake reads the quest's ShrineData, marks it completed and builds the
 * panel. SetText and SetChoices both resize the content rect, and SetText reuses the choice height
 * from the last SetChoices. HandleOptionSelection applies a chosen option, while sacrifice shrines
 * list inventory items and SacrificeItem matches the chosen item's cost to an option. Close hands
 * control back and destroys the UI after the fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Globals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShrineUi : MonoBehaviour
{
    protected virtual float SizeOffsetOfChoices
    {
        get
        {
            return 110f;
        }
    }

    /// <summary>
    /// Also true during fades, since any alpha above zero counts.
    /// </summary>
    public bool IsVisible
    {
        get
        {
            return this.canvasGroup.alpha > 0f;
        }
    }

    /// <summary>
    /// The shrine is marked completed as soon as the panel opens, so leaving without choosing still
    /// uses it up. Order matters here. InitItemSelection sets the text margin before SetText
    /// measures height, and SetText stores BodyText before SetChoices checks it for the divider.
    /// </summary>
    protected virtual void Awake()
    {
        StateManager.Instance.ChangeGameState(GameState.ScriptedEvent);
        this.mPanelRect = base.transform.Find("Content").GetComponent<RectTransform>();
        this.canvasGroup = base.gameObject.GetComponent<CanvasGroup>();
        this.canvasGroup.alpha = 0f;
        this.DivBottom.gameObject.SetActive(false);
        FModSounds.Instance.PlayOneShot(FModEvents.ShowScriptedEvent, null);
        CachedQuest currentlyActiveQuest = QuestEngine.Instance.CurrentlyActiveQuest;
        this.Data = currentlyActiveQuest.ShrineData;
        this.InitItemSelection();
        this.SetHeader(currentlyActiveQuest.ShrineData.ShrineName);
        this.SetText(currentlyActiveQuest.ShrineData.ShrineText);
        this.SetChoices();
        currentlyActiveQuest.ShrineData.ShrineCompleted = true;
    }

    /// <summary>
    /// For a sacrifice not yet made, widens the right text margin to 160 and, for ItemWorth, puts
    /// one icon per inventory item costing more than zero into successive child slots of
    /// SacrificeContent. Otherwise the margin is reset and the grid's grandparent object is
    /// destroyed, which is how SacrificeItem hides it.
    /// </summary>
    private void InitItemSelection()
    {
        if (!this.ShowingSacrificeResults && this.Data.ShrineType == ShrineTypeEnum.MakeSacrifice)
        {
            this.SceneText.margin = new Vector4(0f, 0f, 160f);
            int num = 0;
            // Counts placed items, so it is always the index of the next free slot.
            for (int i = 0; i < PartyManager.Instance.InventoryItems.Count; i++)
            {
                if (this.Data.SacrificeType == ShrineSacrificeTypeEnum.ItemWorth && PartyManager.Instance.InventoryItems[i].GetCost() > 0)
                {
                    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.ShrineItemPrefab);
                    gameObject.GetComponent<ItemOnObject>().item = PartyManager.Instance.InventoryItems[i];
                    gameObject.transform.SetParent(this.SacrificeContent.transform.GetChild(num));
                    gameObject.GetComponent<RectTransform>().localPosition = Vector3.zero;
                    gameObject.transform.GetChild(0).GetComponent<Image>().sprite = gameObject.GetComponent<ItemOnObject>().item.itemIcon;
                    num++;
                }
            }
        }
        else
        {
            this.SceneText.margin = new Vector4(0f, 0f, 0f);
            UnityEngine.Object.Destroy(this.SacrificeContent.parent.parent.gameObject);
        }
    }

    public void SetHeader(string text)
    {
        if (this.HeaderText != null)
        {
            this.HeaderText.SetText(text);
        }
    }

    /// <summary>
    /// After the GlobalStyles pass, every "[" and "]" becomes an opening and closing light blue
    /// color tag, so "[Focus]" renders Focus in light blue.
    /// </summary>
    protected string UpdateTextColors(string text)
    {
        text = GlobalStyles.ColoredTextWithTags(text, GlobalStyles.MainColorInt, false);
        text = text.Replace("[", "<color=#" + GlobalStyles.LightBlueColor.ToString("X") + ">");
        text = text.Replace("]", "</color>");
        return text;
    }

    public void SetText(string text)
    {
        this.SetText(text, true);
    }

    public void SetText(string text, bool showPanel)
    {
        // Turns literal backslash-n pairs from the data into real line breaks.
        text = text.Replace("\\n", "\n");
        string text2 = Utility.ReplaceTagsInStringForDialogue(text);
        text2 = this.UpdateTextColors(text2);
        this.SceneText.SetText(text2);
        // The text area is at least 80 high including 24 of padding. For example, preferredHeight
        // 40 gives 80, and with 60 of choices the panel becomes 80 + 60 - 15 = 125.
        float num = Mathf.Max(this.SceneText.preferredHeight + 24f, 80f);
        this.mPanelRect.sizeDelta = new Vector2(this.mPanelRect.sizeDelta.x, num + this.mTextChoiceHeight - 15f);
        // Alpha is reset so each new text fades in again.
        this.canvasGroup.alpha = 0f;
        this.BodyText = text;
        if (text == string.Empty)
        {
            this.DivBottom.gameObject.SetActive(false);
        }
        if (showPanel)
        {
            base.StartCoroutine(this.ShowPanel());
        }
    }

    /// <summary>
    /// Waits one frame, then raises alpha by 6 per second, about a sixth of a second to full, and
    /// clamps at 1.
    /// </summary>
    private IEnumerator ShowPanel()
    {
        yield return null;
        while (this.canvasGroup.alpha < 1f)
        {
            this.canvasGroup.alpha += 6f * Time.deltaTime;
            yield return null;
        }
        this.canvasGroup.alpha = 1f;
        yield break;
    }

    public void HidePanel()
    {
        base.StartCoroutine(this.FadeOut());
    }

    /// <summary>
    /// Fades at the same rate and then destroys the whole UI object.
    /// </summary>
    private IEnumerator FadeOut()
    {
        while (this.canvasGroup.alpha > 0f)
        {
            this.canvasGroup.alpha -= 6f * Time.deltaTime;
            yield return null;
        }
        this.canvasGroup.alpha = 0f;
        UnityEngine.Object.Destroy(base.gameObject);
        yield break;
    }

    /// <summary>
    /// Rebuilds the buttons from scratch. A sacrifice shrine offers "Make Sacrifice", which stays
    /// open, plus "Exit", and only "Exit" after results. Other shrines get one numbered, closing
    /// button per option, or "Exit" when there are none.
    /// </summary>
    public virtual void SetChoices()
    {
        foreach (GameObject gameObject in this.mOptions)
        {
            gameObject.GetComponent<ScriptedEventTextChoice>().Shutdown();
            UnityEngine.Object.Destroy(gameObject.gameObject);
        }
        this.mOptions.Clear();
        this.mOptions = new List<GameObject>();
        if (this.Data.ShrineType == ShrineTypeEnum.MakeSacrifice)
        {
            if (!this.ShowingSacrificeResults)
            {
                this.AddDialogueChoice("SacrificeText", "Make Sacrifice", 0, this.ChoicesPanel, null, false);
            }
            this.AddDialogueChoice("ContinueText", "Exit", 0, this.ChoicesPanel, null, true);
        }
        else if (this.Data.ShrineOptions != null && this.Data.ShrineOptions.Count > 0)
        {
            for (int i = 0; i < this.Data.ShrineOptions.Count; i++)
            {
                this.AddDialogueChoice("TextChoice" + i, (i + 1).ToString() + ". " + this.Data.ShrineOptions[i].Text, i, this.ChoicesPanel, this.Data.ShrineOptions[i], true);
            }
        }
        else
        {
            this.AddDialogueChoice("ContinueText", "Exit", 0, this.ChoicesPanel, null, true);
        }
        this.mTextChoiceHeight = 0f;
        // Stacks buttons upward from the last one: each sits at the running height minus 30, then
        // 10 of spacing is added. With two 20-high buttons the last lands at y -10 and the first
        // at y 20, leaving 60.
        for (int j = this.mOptions.Count - 1; j >= 0; j--)
        {
            this.mTextChoiceHeight += this.mOptions[j].GetComponent<ScriptedEventTextChoice>().GetTextHeight();
            this.mOptions[j].GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, this.mTextChoiceHeight - 30f, 0f);
            this.mTextChoiceHeight += 10f;
        }
        float num = this.SceneText.preferredHeight + this.SizeOffsetOfChoices;
        float num2 = this.SceneText.preferredHeight;
        // Before a sacrifice the panel is at least 260 high, and the divider sits below at least
        // 150 of text, which leaves room for the item grid.
        if (this.Data.ShrineType == ShrineTypeEnum.MakeSacrifice && !this.ShowingSacrificeResults)
        {
            num = Mathf.Max(num, 260f);
            num2 = Mathf.Max(this.SceneText.preferredHeight, 150f);
        }
        this.mPanelRect.sizeDelta = new Vector2(this.mPanelRect.sizeDelta.x, num + this.mTextChoiceHeight - 15f);
        if (this.mOptions.Count > 0 && this.BodyText != string.Empty)
        {
            this.DivBottom.gameObject.SetActive(true);
            // The divider goes 74 below the measured text, rounded to a whole unit.
            this.DivBottom.anchoredPosition = new Vector2(this.DivBottom.anchoredPosition.x, Mathf.Round(-this.SceneText.GetComponent<RectTransform>().anchoredPosition.y - num2 - 74f));
        }
        else
        {
            this.DivBottom.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Instantiates a ShrineTextChoice prefab under the parent and wires its option, close flag and
    /// back reference; the button shows choiceIndex + 1.
    /// </summary>
    protected void AddDialogueChoice(string gameObjectName, string text, int choiceIndex, Transform parent, ShrineDataObject.ShrineOption optionData, bool forceCloseOnPress)
    {
        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(Loader.Instance.LoadAsset("Prefabs/UI/Dungeon/Shrine/ShrineTextChoice.prefab"), UnityEngine.Vector3.zero, Quaternion.identity);
        gameObject.name = gameObjectName;
        gameObject.transform.SetParent(parent);
        gameObject.GetComponent<ShrineTextChoice>().ShowReactions = false;
        gameObject.GetComponent<ShrineTextChoice>().OptionData = optionData;
        gameObject.GetComponent<ShrineTextChoice>().SetText(text, choiceIndex + 1);
        gameObject.GetComponent<ShrineTextChoice>().ForceCloseOnPress = forceCloseOnPress;
        gameObject.GetComponent<ShrineTextChoice>().UiRef = this;
        this.mOptions.Add(gameObject);
    }

    /// <summary>
    /// Scans options from last to first and applies the first whose RequirementAmount is below the
    /// item's cost, without closing. With requirements 0, 50 and 200, an item costing 120 picks the
    /// second, leaves the guild inventory, and that option's text replaces the body. If nothing
    /// matches, the item is kept and WrongSacrificeMsg is shown.
    /// </summary>
    public void SacrificeItem(Item item)
    {
        this.ShowingSacrificeResults = true;
        this.InitItemSelection();
        for (int i = this.Data.ShrineOptions.Count - 1; i >= 0; i--)
        {
            if (item.GetCost() > this.Data.ShrineOptions[i].RequirementAmount)
            {
                GuildManager.Instance.RemoveItemFromGuildInventory(item);
                this.HandleOptionSelection(this.Data.ShrineOptions[i], false);
                this.SetText(this.Data.ShrineOptions[i].Text);
                this.SetChoices();
                return;
            }
        }
        this.SetText(this.Data.WrongSacrificeMsg);
        this.SetChoices();
    }

    /// <summary>
    /// Hands control back first, and the object is destroyed when the fade ends.
    /// </summary>
    public void Close()
    {
        StateManager.Instance.ChangeGameState(GameState.PlayerControl);
        this.HidePanel();
    }

    /// <summary>
    /// A non-null option applies its effect, and numeric effects only log an error when Variable is
    /// not an int. The "Make Sacrifice" and "Exit" buttons both pass a null option, so in a
    /// sacrifice shrine either one looks for a highlighted item before forceClose is checked.
    /// </summary>
    public void HandleOptionSelection(ShrineDataObject.ShrineOption option, bool forceClose)
    {
        if (option != null)
        {
            IList<BaseClass> currentAliveParty = PartyManager.Instance.GetCurrentAliveParty();
            switch (option.Effect)
            {
                case ShrineEffectEnum.FocusChangeWeakest:
                    {
                        int change = 0;
                        if (int.TryParse(option.Variable, out change))
                        {
                            BaseClass baseClass = null;
                            // A strict comparison sends ties to the earliest member in party
                            // order, and an empty party changes nobody; HP uses the same rule.
                            int lowestFocus = 9999999;
                            for (int i = 0; i < currentAliveParty.Count; i++)
                            {
                                int currentSubStat = currentAliveParty[i].GetCurrentSubStat(CharacterEnums.CharacterSubStats.FOCUS);
                                if (currentSubStat < lowestFocus)
                                {
                                    lowestFocus = currentSubStat;
                                    baseClass = currentAliveParty[i];
                                }
                            }
                            if (baseClass != null)
                            {
                                baseClass.ModifyFocus(change);
                            }
                        }
                        else
                        {
                            Debug.LogError("Tried to resolve a shrine but the variable was not a number | " + option.ToString());
                        }
                        break;
                    }
                case ShrineEffectEnum.HpChangeWeakest:
                    {
                        int amount = 0;
                        if (int.TryParse(option.Variable, out amount))
                        {
                            BaseClass baseClass2 = null;
                            int lowestHp = 9999999;
                            for (int j = 0; j < currentAliveParty.Count; j++)
                            {
                                int currentSubStat2 = currentAliveParty[j].GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP);
                                if (currentSubStat2 < lowestHp)
                                {
                                    lowestHp = currentSubStat2;
                                    baseClass2 = currentAliveParty[j];
                                }
                            }
                            if (baseClass2 != null)
                            {
                                baseClass2.HealSelf(amount);
                            }
                        }
                        else
                        {
                            Debug.LogError("Tried to resolve a shrine but the variable was not a number | " + option.ToString());
                        }
                        break;
                    }
                case ShrineEffectEnum.FocusChangeAll:
                    {
                        int change2 = 0;
                        if (int.TryParse(option.Variable, out change2))
                        {
                            for (int k = 0; k < currentAliveParty.Count; k++)
                            {
                                currentAliveParty[k].ModifyFocus(change2);
                            }
                        }
                        else
                        {
                            Debug.LogError("Tried to resolve a shrine but the variable was not a number | " + option.ToString());
                        }
                        break;
                    }
                case ShrineEffectEnum.ReceiveGold:
                    {
                        int num3 = 0;
                        if (int.TryParse(option.Variable, out num3))
                        {
                            GuildManager.Instance.ModifyGold(num3, GuildManager.GoldOriginType.Looted);
                        }
                        else
                        {
                            Debug.LogError("Tried to resolve a shrine but the variable was not a number | " + option.ToString());
                        }
                        break;
                    }
                // Any other effect is stored in the party's active shrine effects with its raw
                // Variable string instead of being applied here.
                default:
                    PartyManager.ShrineEffect item = new PartyManager.ShrineEffect();
                    item.effect = option.Effect;
                    item.value = option.Variable;
                    PartyManager.Instance.ActiveShrineEffects.Add(item);
                    break;
            }
        }
        else if (this.Data.ShrineType == ShrineTypeEnum.MakeSacrifice)
        {
            // The first SacrificeItem whose highlight is active is used, and with none highlighted
            // nothing is sacrificed.
            GameObject[] array = GameObject.FindGameObjectsWithTag("SacrificeItem");
            Item item2 = null;
            for (int l = 0; l < array.Length; l++)
            {
                if (array[l].GetComponent<ClickHighlightItem>().Highlight.activeInHierarchy)
                {
                    item2 = array[l].GetComponent<ItemOnObject>().item;
                    break;
                }
            }
            if (item2 != null)
            {
                this.SacrificeItem(item2);
            }
        }
        if (forceClose)
        {
            this.Close();
        }
    }

    public ShrineDataObject Data;

    protected RectTransform mPanelRect;

    private string BodyText;

    public TextMeshProUGUI SceneText;

    public TextMeshProUGUI HeaderText;

    public RectTransform ChoicesPanel;

    private CanvasGroup canvasGroup;

    public RectTransform DivBottom;

    /// <summary>
    /// Total height of the current choices plus spacing, set by SetChoices and reused by SetText
    /// when sizing the panel.
    /// </summary>
    private float mTextChoiceHeight;

    public RectTransform SacrificeContent;

    public GameObject ShrineItemPrefab;

    /// <summary>
    /// Set by SacrificeItem; once true, the grid is removed and "Make Sacrifice" is no longer
    /// offered.
    /// </summary>
    public bool ShowingSacrificeResults;

    protected List<GameObject> mOptions = new List<GameObject>();
}
