/*
 * A dialogue choice line for a scripted scene. SetText strips a bracketed tag block out of the
 * option text and turns it into time and focus costs, trap difficulties, a stat requirement, a
 * gold check and reaction trait tags, then lays out the numbered line. While highlighted in the
 * dungeon, the choice spawns speech bubbles over each living party member's stats panel, and
 * Update clears bubbles once they report CanProceed. A click routed through LinkText, or a drag
 * released on the highlighted choice, reaches SelectOption. SelectOption spends the parsed time,
 * arms the trap dodge or disarm, and reports the option number taken from the GameObject's name,
 * so SetText has to run before any selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TIO.Quests;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Pointer enter and exit drive hover. The drag and drop handlers let a drag that is released over
/// this highlighted choice count as a click.
/// </summary>
public class ScriptedEventTextChoice : ScriptedEventTextBase, IPointerEnterHandler, IPointerExitHandler, IDropHandler, IDragHandler, IEventSystemHandler
{
    [SerializeField]
    protected TextMeshProUGUI mIndexText;

    [SerializeField]
    protected TextMeshProUGUI mText;

    [SerializeField]
    private Image Outline;

    [SerializeField]
    private LinkText LinkText;

    /// <summary>
    /// Stays 0 unless a FocusCost tag sets it from the level table in SetText.
    /// </summary>
    private float mFocusCost;

    /// <summary>
    /// Set by the Time tag. When it is 0, SelectOption leaves dungeon time alone.
    /// </summary>
    private int mTimeCost;

    /// <summary>
    /// Set once the choice is taken. It blocks further highlighting and keeps the text at full
    /// alpha when the choice is later disabled.
    /// </summary>
    private bool Selected;

    private ScriptedSceneUiPanel UiPanel;

    private bool IsDragging;

    public string DisplayText { get; protected set; }

    private Color mDefaultColor = new Color(0f, 0f, 0f);

    private Color mHighlightColor = new Color(0.30980393f, 0.5882353f, 0.7529412f);

    public bool ShowReactions = true;

    /// <summary>
    /// -1 means no Disarm tag. Both the disarm preparation and the best-disarmer lookup need a
    /// value above 0.
    /// </summary>
    private int mDisarmDifficulty = -1;

    /// <summary>
    /// Unlike the disarm value, this is passed to the trap manager as is, even when no DodgeTrap
    /// tag set it.
    /// </summary>
    private int mDodgeTrapDifficulty = -1;

    private string mStatReq = string.Empty;

    /// <summary>
    /// SetAsDisabled clears this. Each dungeon hover resets it to true and then re-evaluates it for
    /// dodge choices.
    /// </summary>
    public bool IsSelectable = true;

    private bool IsEnabled = true;

    /// <summary>
    /// Bubbles spawned by the current hover. They are removed by Update when finished, or all at
    /// once on unhighlight, selection or disable.
    /// </summary>
    private List<DynamicDialogueUiPanel> reactionObjects = new List<DynamicDialogueUiPanel>();

    /// <summary>
    /// Only the trait-reaction branch fills this. Once its count equals the living party size,
    /// later hovers read entries by index instead of generating new reactions.
    /// </summary>
    private List<string> cachedReactions = new List<string>();

    /// <summary>
    /// Filled from the tags in SetText that match no other prefix, and passed to GetReaction for
    /// each member.
    /// </summary>
    private List<CharacterTrait> TraitTags = new List<CharacterTrait>();

    public override void Awake()
    {
        base.Awake();
        // Can be null, in which case hovering never requests highlighting.
        UiPanel = QuestAndDialogueLoader.Instance.GetCurrentScriptedSceneUiPanel();
        // Captured before SetText runs, so later unhighlighting restores this color and not the
        // red used for blocked dodge choices.
        mDefaultColor = mText.color;
        mIndexText.color = mDefaultColor;
        // Clicks on the link text arrive in OnClicked rather than through a separate button.
        LinkText.ClickCallback = OnClicked;
    }

    public void Shutdown()
    {
    }

    public void OnDisable()
    {
        // Clears bubbles so they do not stay on the canvas after the choice is hidden.
        DestroyReactionObjects();
    }

    public virtual void SelectOption()
    {
        // Disabled or blocked choices ignore selection entirely, with no sound and no cost.
        if (IsSelectable && IsEnabled)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.ChooseOptionEvent);
            Selected = true;
            // Bubbles are cleared before the option is reported.
            DestroyReactionObjects();
            if (mTimeCost != 0)
            {
                TioDungeons.Instance.MapManager.DungeonTime.AdvanceTimeByAmount(mTimeCost);
            }
            // A focus cost marks a dodge choice. Disarm is checked only when there is no focus
            // cost, and it runs only for a positive difficulty, so the untagged default of -1 is
            // skipped.
            if (mFocusCost != 0f)
            {
                QuestAndDialogueLoader.Instance.TrapManager.PrepareToDodgeTrap(mFocusCost, mStatReq, mDodgeTrapDifficulty);
            }
            else if (mDisarmDifficulty > 0)
            {
                QuestAndDialogueLoader.Instance.TrapManager.PrepareToDisarmTrap(mStatReq, mDisarmDifficulty);
            }
            // The option number comes from the object's name. For example, "TextChoice3" becomes
            // "3" and reports option 3. A name without that text reports option 0.
            if (base.name.Contains("TextChoice"))
            {
                QuestAndDialogueLoader.Instance.SetOption(int.Parse(base.name.Replace("TextChoice", string.Empty)));
            }
            else
            {
                QuestAndDialogueLoader.Instance.SetOption(0);
            }
        }
    }

    public virtual void OnClicked(bool used)
    {
        // Only a click reported as unused selects the choice.
        if (!used)
        {
            SelectOption();
        }
    }

    protected void DestroyReactionObjects()
    {
        // Each bubble's GameObject is destroyed, then the list is replaced with a new empty one.
        for (int i = 0; i < reactionObjects.Count; i++)
        {
            UnityEngine.Object.Destroy(reactionObjects[i].gameObject);
            reactionObjects[i] = null;
        }
        reactionObjects = new List<DynamicDialogueUiPanel>();
    }

    public void SetHighlighted(bool isHighlighted)
    {
        if (isHighlighted)
        {
            Outline.gameObject.SetActive(value: true);
            FModSounds.Instance.PlayOneShot(FModEvents.MouseOverButton);
            // Reactions only show in the dungeon world state. Old bubbles are cleared first so
            // that repeated hovers do not stack them.
            if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON && ShowReactions && IsEnabled)
            {
                DestroyReactionObjects();
                // The stats panel is found by hierarchy path. Each bubble is anchored to the
                // member's entry in it.
                PlayerTeamStatsUI component = GameObject.Find("Canvas/CombatUIOther/PlayerTeamStats").GetComponent<PlayerTeamStatsUI>();
                BaseClass baseClass = null;
                // For a disarm choice only the best candidate gets a line. Every other member gets
                // no text and so no bubble, and nothing is cached.
                if (mDisarmDifficulty > 0)
                {
                    baseClass = QuestAndDialogueLoader.Instance.TrapManager.GetCharacterBestChanceToDisarmCurTrap(mStatReq);
                }
                IList<BaseClass> currentAliveParty = PartyManager.Instance.GetCurrentAliveParty();
                int failedTargets = 0;
                // Reset on every hover, so a blocked dodge choice can become selectable again if
                // the party's focus or stats have changed.
                IsSelectable = true;
                for (int i = 0; i < currentAliveParty.Count; i++)
                {
                    string text = string.Empty;
                    if (cachedReactions.Count != currentAliveParty.Count)
                    {
                        if (baseClass != null)
                        {
                            if (currentAliveParty[i] == baseClass)
                            {
                                float chanceToDisarmCurrentTrap = QuestAndDialogueLoader.Instance.TrapManager.GetChanceToDisarmCurrentTrap(mDisarmDifficulty);
                                CharacterStatObject cachedDisarmStat = QuestAndDialogueLoader.Instance.TrapManager.CachedDisarmStat;
                                // Example: a 0.654 chance gives RoundToInt(65.4) = 65, so the line
                                // reads "(" + the stat's short name + " 12) 65%" for a calculated
                                // value of 12.
                                text = "(" + cachedDisarmStat.ShortName + " " + cachedDisarmStat.CalculatedValue + ") " + Mathf.RoundToInt(chanceToDisarmCurrentTrap * 100f) + "%";
                            }
                        }
                        else if (mFocusCost != 0f && QuestAndDialogueLoader.Instance.TrapManager.TargetOfCurrentTrap.Contains(currentAliveParty[i]))
                        {
                            bool canDodge = true;
                            string statName = string.Empty;
                            int requiredValue = -1;
                            // Insufficient focus is reported before the stat requirement, so a
                            // member failing both only shows the focus message.
                            if (QuestAndDialogueLoader.Instance.TrapManager.TargetOfCurrentTrap.Contains(currentAliveParty[i]) && currentAliveParty[i].GetSubStat(CharacterEnums.CharacterSubStats.FOCUS).CalculatedValue < mFocusCost)
                            {
                                text = "Not enough focus";
                                canDodge = false;
                            }
                            else if (!QuestAndDialogueLoader.Instance.TrapManager.CheckForStatReq(currentAliveParty[i], mStatReq, mDodgeTrapDifficulty, out requiredValue, out statName))
                            {
                                // The wording comes from the values CheckForStatReq returns, for
                                // example "Requires 12 " followed by the stat name.
                                text = "Requires " + requiredValue + " " + statName;
                                canDodge = false;
                            }
                            // failedTargets counts trap targets that cannot dodge. The choice is blocked
                            // only when that count reaches the total number of targets, meaning
                            // every target failed.
                            if (!canDodge)
                            {
                                failedTargets++;
                                if (failedTargets >= QuestAndDialogueLoader.Instance.TrapManager.TargetOfCurrentTrap.Count)
                                {
                                    mText.color = Color.red;
                                    IsSelectable = false;
                                }
                            }
                        }
                        else
                        {
                            // Members that are not trap targets on a dodge choice, and all members
                            // on a plain choice, get a trait-based reaction, which is cached.
                            text = ScriptedDialogueSceneManager.Instance.GetReaction(TraitTags, currentAliveParty[i]);
                            cachedReactions.Add(text);
                        }
                    }
                    else
                    {
                        text = cachedReactions[i];
                    }
                    // Members with no text get no bubble.
                    if (text != string.Empty)
                    {
                        GameObject gameObject = UnityEngine.Object.Instantiate(original: Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/DynamicDialogue/DialogueUi.prefab"), position: Vector3.zero, rotation: Quaternion.identity);
                        // The bubble is parented under the object tagged Canvas. With
                        // worldPositionStays false it keeps its prefab layout instead of its world
                        // position.
                        gameObject.GetComponent<RectTransform>().SetParent(UnityEngine.GameObject.FindGameObjectWithTag("Canvas").transform, worldPositionStays: false);
                        DynamicDialogueUiPanel component2 = gameObject.GetComponent<DynamicDialogueUiPanel>();
                        component2.DisableSound();
                        PlayerStatsUI playerStatsUI = component.GetPlayerStatsUI(currentAliveParty[i]);
                        component2.ForceCharacterTalking(playerStatsUI.transform);
                        component2.SetText(text, 10f);
                        reactionObjects.Add(component2);
                    }
                }
            }
        }
        else
        {
            Outline.gameObject.SetActive(value: false);
            if (IsEnabled)
            {
                // A disabled choice keeps its current color, so only enabled choices lose the red
                // block marking here.
                mText.color = mDefaultColor;
            }
            DestroyReactionObjects();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The hover is forwarded to LinkText before any checks, so link hover works even on
        // choices that cannot be highlighted.
        LinkText.OnPointerEnter(eventData);
        // Choices that are already selected, disabled or unaffordable do not take the highlight,
        // nor do a shrine's, which no scripted scene panel holds.
        if (!Selected && IsEnabled && IsSelectable && UiPanel != null)
        {
            UiPanel.SetHighlightedObject(this);
        }
    }

    public void Update()
    {
        for (int i = 0; i < reactionObjects.Count; i++)
        {
            if (reactionObjects[i].CanProceed)
            {
                UnityEngine.Object.Destroy(reactionObjects[i].gameObject);
                // The index is decremented after the removal, so the element that slides into slot
                // i is not skipped.
                reactionObjects.RemoveAt(i--);
            }
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        LinkText.OnPointerExit(eventData);
        SetHighlighted(isHighlighted: false);
    }

    public float GetTextHeight()
    {
        // The outline is resized to the preferred height of the text, and the same height is
        // returned for the caller's layout.
        float y = mText.GetPreferredValues().y;
        RectTransform component = Outline.GetComponent<RectTransform>();
        component.sizeDelta = new Vector2(component.sizeDelta.x, y);
        return y;
    }

    public void SetAsDisabled()
    {
        SetHighlighted(isHighlighted: false);
        // A selected choice keeps full alpha, so the taken option stays readable while the others
        // dim to 0.4.
        if (!Selected)
        {
            mIndexText.alpha = 0.4f;
            mText.alpha = 0.4f;
        }
        IsEnabled = false;
        IsSelectable = false;
    }

    public void SetText(string text, int index)
    {
        // The bribe placeholder is replaced first. With no bounty event it stays in place, is read
        // as the tag block, and falls through to the trait branch.
        if (text.Contains("[bribeAmount]"))
        {
            BountyTile bountyEvent = TioDungeons.Instance.MapManager.BountyEvent;
            if (bountyEvent != null)
            {
                text = text.Replace("[bribeAmount]", bountyEvent.Event.Bounty.GetBribeAmount().ToString());
            }
        }
        // Only the first '[' and the first ']' are read, so a line has one tag block. The tags
        // inside it are separated by commas.
        int tagStart = text.IndexOf('[');
        int tagEnd = text.IndexOf(']');
        if (tagStart != -1 && tagEnd != -1)
        {
            string[] tags = text.Substring(tagStart + 1, tagEnd - tagStart - 1).Split(',');
            // The whole block, brackets included, is cut out. Action text is later inserted back
            // at tagStart.
            text = text.Remove(tagStart, tagEnd - tagStart + 1);
            for (int i = 0; i < tags.Length; i++)
            {
                if (tags[i].StartsWith("CheckGold"))
                {
                    // Keeps only the digits after the colon. For example, "CheckGold: 150g"
                    // becomes 150, and the choice is disabled when guild gold is below that.
                    string s = tags[i].Split(new string[1] { ":" }, StringSplitOptions.None)[1].Trim();
                    char[] array2 = s.ToCharArray().Where(char.IsDigit).ToArray();
                    string s2 = new string(array2);
                    int requiredGold = int.Parse(s2);
                    Debug.Log($"Option requirement CheckGold {requiredGold}");
                    if (GuildManager.Instance.Gold < requiredGold)
                    {
                        SetAsDisabled();
                    }
                }
                else if (tags[i].StartsWith("DodgeTrap"))
                {
                    mDodgeTrapDifficulty = int.Parse(tags[i].Split(':')[1].Trim());
                }
                else if (tags[i].StartsWith("FocusCost"))
                {
                    ShowReactions = true;
                    // The level maps to a cost: 0→2, 1→5, 2→8, 3→10, 4→13, 5→15, 6→20, 7→25, 8→30,
                    // 9→35, 10→40. Any other level gets 2. For example, level 3 appends the focus
                    // sprite followed by "10" in light blue.
                    switch (int.Parse(tags[i].Split(':')[1].ToLowerInvariant()))
                    {
                        case 0:
                        default:
                            mFocusCost = 2f;
                            break;
                        case 1:
                            mFocusCost = 5f;
                            break;
                        case 2:
                            mFocusCost = 8f;
                            break;
                        case 3:
                            mFocusCost = 10f;
                            break;
                        case 4:
                            mFocusCost = 13f;
                            break;
                        case 5:
                            mFocusCost = 15f;
                            break;
                        case 6:
                            mFocusCost = 20f;
                            break;
                        case 7:
                            mFocusCost = 25f;
                            break;
                        case 8:
                            mFocusCost = 30f;
                            break;
                        case 9:
                            mFocusCost = 35f;
                            break;
                        case 10:
                            mFocusCost = 40f;
                            break;
                    }
                    text = text + " <sprite name=\"focus\">" + Globals.GlobalStyles.ColoredTextWithTags(mFocusCost.ToString(), Globals.GlobalStyles.LightBlueColor);
                }
                else if (tags[i].StartsWith("Disarm"))
                {
                    ShowReactions = true;
                    mDisarmDifficulty = int.Parse(tags[i].Split(':')[1].Trim());
                }
                else if (tags[i].StartsWith("Stat"))
                {
                    mStatReq = tags[i].Split(':')[1].Trim();
                }
                else if (tags[i].StartsWith("Action"))
                {
                    // Example: "[Action:Open] the door" becomes " the door" after the block is
                    // cut, then "Open the door". Several Action tags all insert at the same spot,
                    // so a later one lands before an earlier one.
                    text = text.Insert(tagStart, tags[i].Split(':')[1]);
                }
                else if (tags[i].StartsWith("Time"))
                {
                    // A failed parse leaves the cost at 0 and adds no time label. A successful one
                    // appends the amount converted by DungeonTime.GetTimeByAmount.
                    if (!int.TryParse(tags[i].Split(':')[1].Trim(), out mTimeCost))
                    {
                        mTimeCost = 0;
                        Debug.LogWarning("Tried to assign a time cost to this event but couldn't parse it correctly");
                    }
                    else
                    {
                        text = text + " (Time : " + Globals.GlobalStyles.ColoredTextWithTags(DungeonTime.GetTimeByAmount(mTimeCost).ToString(), Globals.GlobalStyles.LightBlueColor) + ")";
                    }
                }
                else
                {
                    try
                    {
                        // The tag is split on commas again and each piece is converted to a trait.
                        // If the conversion throws, the message is logged and the remaining tags
                        // are still handled.
                        string[] array3 = tags[i].Split(',');
                        for (int j = 0; j < array3.Length; j++)
                        {
                            CharacterTrait item = Utility.GetEnumFromString<CharacterTrait>(array3[j]);
                            TraitTags.Add(item);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.Log("Tried to parse a reaction tag but couldn't find it : " + ex.Message);
                    }
                }
            }
        }
        // DisplayText keeps the text with costs appended but before color and codex link markup
        // are added.
        DisplayText = text;
        text = ScriptedSceneUiPanel.UpdateTextColors(text);
        mText.SetText(CodexDatabase.Instance.AddLinkTagsToText(text));
        mIndexText.SetText(index + ".");
        // The index takes the text's current color.
        mIndexText.color = mText.color;
        // The mesh is rebuilt so that textBounds reflects the new number. The text is then placed
        // 35 units right of the number's width, rounded to a whole unit.
        mIndexText.ForceMeshUpdate();
        mText.rectTransform.anchoredPosition = new Vector2(Mathf.Round(mIndexText.textBounds.size.x + 35f), mText.rectTransform.anchoredPosition.y);
    }

    public void HideNumber()
    {
        mIndexText.enabled = false;
        // With the number hidden, the text moves to where the number sat.
        mText.rectTransform.anchoredPosition = mIndexText.rectTransform.anchoredPosition;
    }

    public void OnDrop(PointerEventData eventData)
    {
        // The event system sends OnDrag to the object where the press began and OnDrop to the one
        // under the pointer. So this only fires for a drag that began and ended on this choice
        // while its outline shows. The flag is cleared in either case.
        if (IsDragging && Outline.gameObject.activeInHierarchy)
        {
            OnClicked(used: false);
        }
        IsDragging = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        IsDragging = true;
    }
}
