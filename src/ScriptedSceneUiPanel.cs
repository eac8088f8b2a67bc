/*
 * Drives a scripted dialogue panel that stacks text entries and numbered choices in a scrolling
 * list and fades in and out through a CanvasGroup. SetText passes incoming text through tag
 * replacement, ParseText and UpdateTextColors. AddNewListItem then removes the speaker blocks in
 * braces and appends a list item, and SetChoices appends one choice per option. SetItemPosition
 * places each appended item below the last entry of TextItems and tweens the content height so the
 * view stays scrolled to the bottom. Once OnEnable registers the input actions, HandleInput moves
 * the highlight through SetObjectIndex or selects a choice, and OnDisable undoes the camera and
 * input effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TIO.Quests;
using TinyTween;
using UnityEngine;
using UnityEngine.UI;
using Yarn;

public class ScriptedSceneUiPanel : InputHandlerBase
{
	[SerializeField] private GameObject DivPrefab;
	[SerializeField] private GameObject TextListPrefab;
	[SerializeField] private Transform ListContentTransform;
	[SerializeField] private TioScrollRect List;

	/// <summary>
	/// Virtual so subclasses can supply their own choice layout sizes.
	/// </summary>
	protected virtual float SizeOffsetOfChoices { get { return 110; } }
	protected virtual float ChoiceWidth { get { return 910; } }

	/// <summary>
	/// True whenever alpha is above zero, including partway through a fade in or out.
	/// </summary>
	public bool IsVisible { get { return canvasGroup.alpha > 0.0f; } }

	protected BaseClass mCharacterTalking;

	public CachedQuest AssociatedQuest;

	protected bool mAdvanceAutomatically = true;
	protected float mAutoAdvanceTime = 3.0f;
	protected bool mShowingPortrait = false;
	protected float mTimeCounter = 0.0f;
	protected bool mDoneTypingOutText = false;

	protected RectTransform mPanelRect;

	public bool ShowReactions = true;
	private CanvasGroup canvasGroup;

	private string BodyText;

	public TMPro.TextMeshProUGUI HeaderText;

	public RectTransform ChoicesPanel;
	public RectTransform DivBottom;

	public Image Portrait;
	public Image BackgroundImage;

	private float mTextChoiceHeight;
	private float mMiscSizeHeight;

	/// <summary>
	/// Index into mChoices of the highlighted choice; -1 means none, which Update and the up input
	/// treat as a request to start at the first choice.
	/// </summary>
	public int CurIndex = -1;

	/// <summary>
	/// Holds only the current prompt's choices; SetChoices replaces it, while TextItems keeps every
	/// item ever added.
	/// </summary>
	protected List<ScriptedEventTextChoice> mChoices = new List<ScriptedEventTextChoice>();

	/// <summary>
	/// Every text entry and choice in the order appended. Its last element is the anchor that
	/// SetItemPosition places the next item under, and IsAnimating scans all of it.
	/// </summary>
	private List<ScriptedEventTextBase> TextItems = new List<ScriptedEventTextBase>();

	/// <summary>
	/// When set, the next SetText first inserts a divider 30 units below the last item and pushes
	/// the new text a further 30 down.
	/// </summary>
	private bool NextTextAddDiv = false;

	private RectTransform ExtraDetailsTransform;

	protected virtual void Awake()
	{
		// The child named Content is the panel body whose height and anchored position are set
		// here.
		mPanelRect = transform.Find("Content").GetComponent<RectTransform>();

		canvasGroup = gameObject.GetComponent<CanvasGroup>();
		// Starting at alpha zero keeps the panel invisible until SetText starts ShowPanel.
		canvasGroup.alpha = 0;

		mPanelRect.sizeDelta = new Vector2(mPanelRect.sizeDelta.x, 450);

		if (Portrait != null)
		{
			Portrait.enabled = false;
		}
		if (BackgroundImage != null)
		{
			BackgroundImage.enabled = false;
		}

		DivBottom.gameObject.SetActive(false);

		// With the dungeon map showing, the panel sits at y 150 instead of 10.
		if(GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON_MAP && TioDungeons.Instance.MapManager.ShowingMap == true)
		{
			mPanelRect.anchoredPosition = new Vector2(0, 150);
		}
		else
		{
			mPanelRect.anchoredPosition = new Vector2(0, 10);
		}

		FModSounds.Instance.PlayOneShot(FModEvents.ShowScriptedEvent);
    }

	public override void OnEnable()
	{
		base.OnEnable();

        TioInputManager.Instance.SetReticleVisible(false);

        // All 17 actions (two vertical axes, confirm and fourteen numbered shortcuts) are routed
        // to HandleInput.
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.VERT, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CONFIRM, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SHORTCUT_1, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SHORTCUT_2, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SHORTCUT_3, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SHORTCUT_4, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SHORTCUT_5, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SHORTCUT_6, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SHORTCUT_7, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SHORTCUT_8, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SHORTCUT_9, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SHORTCUT_10, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SHORTCUT_11, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SHORTCUT_12, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SHORTCUT_13, HandleInput, this));
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SHORTCUT_14, HandleInput, this));

        HasSoloFocus = true;

		Hints.Add(new HintObject(TioInputAction.MOVE_HORIZ, "Select"));
		Hints.Add(new HintObject(TioInputAction.CONFIRM, "Confirm"));
    }

    protected override void OnDisable()
	{
        // During shutdown the sound, input, event and camera calls below are skipped;
        // base.OnDisable still runs in every case.
        if (StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.CloseScriptedEvent);

            TioInputManager.BlockInput = false;
            TioInputManager.Instance.SetReticleVisible(true);

            EventManager.Instance.TriggerScriptedSceneUiPanelClose();

            CameraAnimManager.Instance.Effects.UnDoBlur();

            // DontZoomOutHack keeps the dungeon camera tilted and zoomed for one close. It is
            // cleared afterwards, so it affects only that single disable.
            if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON_MAP && DontZoomOutHack == false)
            {
                CameraAnimManager.Instance.Effects.TiltShiftOff();
                CameraAnimManager.Instance.Effects.ZoomOut();
            }

            DontZoomOutHack = false;
        }
		base.OnDisable();
	}

    public bool HandleInput(TioInputAction action, float inputValue)
    {
        switch(action)
        {
            case TioInputAction.VERT:
            case TioInputAction.MOVE_VERT:
                // Positive input moves the highlight down the list and negative moves it up. From
                // -1, up lands on 0, and SetObjectIndex clamps both ends. Zero input falls through
                // and returns false.
                if (inputValue > 0)
                {
                    SetObjectIndex(CurIndex + 1);
                    return true;
                }
                else if (inputValue < 0)
                {
                    SetObjectIndex(CurIndex == -1 ? 0 : CurIndex - 1);
                    return true;
                }
                break;
            case TioInputAction.CONFIRM:
                if (inputValue != 0)
                {
                    // A confirm while text or the content height is still animating finishes them
                    // instantly instead of selecting; the next confirm selects.
                    if(IsAnimating())
                    {
                        foreach (ScriptedEventTextBase _item in TextItems)
                        {
                            if (_item.IsAnimating)
                            {
                                if (_item is EventTextListItem)
                                {
                                    (_item as EventTextListItem).SkipAnimatingText();
                                }
                            }
                        }
                        // Force-completing takes the tween out of its Running state, so the
                        // _animateWindowSize loop exits on its next frame and applies the end
                        // size.
                        WindowSizeTween.Stop(StopBehavior.ForceComplete);
                    }
                    else if(TioInputManager.UsingController == true)
                    {
                        SelectOption(CurIndex);
                    }
                    return true;
                }
                break;
            case TioInputAction.SHORTCUT_1:
            case TioInputAction.SHORTCUT_2:
            case TioInputAction.SHORTCUT_3:
            case TioInputAction.SHORTCUT_4:
            case TioInputAction.SHORTCUT_5:
            case TioInputAction.SHORTCUT_6:
            case TioInputAction.SHORTCUT_7:
            case TioInputAction.SHORTCUT_8:
            case TioInputAction.SHORTCUT_9:
            case TioInputAction.SHORTCUT_10:
            case TioInputAction.SHORTCUT_11:
            case TioInputAction.SHORTCUT_12:
            case TioInputAction.SHORTCUT_13:
            case TioInputAction.SHORTCUT_14:
                if(inputValue != 0)
                {
                    int index = -1;
                    // The choice number is read from the enum name after the underscore, e.g.
                    // SHORTCUT_3 gives 3. That selects mChoices[2] when at least three choices
                    // exist; otherwise the input is not consumed.
                    if(int.TryParse(action.ToString().Split('_')[1], out index))
                    {
                        if(mChoices.Count >= index)
                        {
                            mChoices[index - 1].SelectOption();
                            return true;
                        }
                    }
                }
                break;
        }

        return false;
    }

    public void RunCommand(string command, string metadata)
    {
        Debug.Log("RunCommand - " + command + " | Sent To ScriptedSceneUiPanel");

        // Unknown commands are ignored, and of the mapped events only CHANGE_LOCATION is handled.
        if (DialogueEventMessages.Instance.EventNames.ContainsKey(command))
        {
            DialogueEventEnum eventEnum = DialogueEventMessages.Instance.EventNames[command];
            switch (eventEnum)
            {
                case DialogueEventEnum.CHANGE_LOCATION:

                    // Metadata is matched case-insensitively against four hub destinations. Each
                    // one presses the matching button on the town hub screen of the object tagged
                    // WorldMapCanvas; any other value does nothing.
                    if (metadata.ToLowerInvariant() == "tavern")
                    {
                        GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>().InsideTownHubScreen.OnTavernButtonClicked();
                    }
                    else if (metadata.ToLowerInvariant() == "bountyboard")
                    {
                        GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>().InsideTownHubScreen.OnBountyButtonClicked();
                    }
                    else if (metadata.ToLowerInvariant() == "merchant")
                    {
                        GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>().InsideTownHubScreen.OnMerchantButtonClicked();
                    }
                    else if (metadata.ToLowerInvariant() == "townhub")
                    {
                        GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>().InsideTownHubScreen.OnTownButtonClicked();
                    }

                    break;
            }
        }
    }

    public void SetHeader(string text)
    {
        if(HeaderText != null)
        {
            HeaderText.SetText(text);
        }
    }

    /// <summary>
    /// Tints the whole string with the main colour, then turns each pair of ** markers into a
    /// light-blue colour span, so "a **b** c" becomes "a &lt;color=#..&gt;b&lt;/color&gt; c" inside
    /// the outer colouring. Markers alternate open and close in order, so an odd count leaves the
    /// last span open.
    /// </summary>
    public static string UpdateTextColors(string text)
    {
        string _color = Globals.GlobalStyles.LightBlueColor.ToString("X");
        text = Globals.GlobalStyles.ColoredTextWithTags(text, Globals.GlobalStyles.MainColorInt);
        bool _open = true;
        int _idx;
        while ((_idx = text.IndexOf("**")) != -1)
        {
            text = text.Remove(_idx, 2).Insert(_idx, _open ? "<color=#" + _color + ">" : "</color>");
            _open = !_open;
        }

        return text;
    }

    public void SetText(string text)
    {
        SetText(text, true, true);
    }

    public void SetText(string text, bool showPanel, bool animateText)
	{
        bool _wasDivAdded = false;
        // The divider sits 30 below the bottom of the last item, or at 0 when the list is empty.
        if (NextTextAddDiv)
        {
            RectTransform divTO = GameObject.Instantiate(DivPrefab, ListContentTransform).GetComponent<RectTransform>();
            divTO.anchoredPosition = new Vector2(0, TextItems.Count == 0 ? 0.0f : TextItems[TextItems.Count - 1].RT.anchoredPosition.y - TextItems[TextItems.Count - 1].GetHeight() -30.0f);
            NextTextAddDiv = false;
            _wasDivAdded = true;
        }

        EventTextListItem textItem = GameObject.Instantiate(TextListPrefab, ListContentTransform).GetComponent<EventTextListItem>();

        // Text from the trap manager is appended after the given text before any processing.
        string eventText = QuestAndDialogueLoader.Instance.TrapManager.GetNextEventText();
        text = text + eventText;

        Debug.Log("Setting event Text = " + text);

        // Literal backslash-n sequences from the script become real newlines.
        text = text.Replace("\\n", "\n");

        mTimeCounter = 0.0f;

        // Colouring runs last, after every substitution, so markers brought in by substituted
        // values are coloured too.
        string _newText = Utility.ReplaceTagsInStringForScriptedEvents(text);
        _newText = ParseText(_newText);
        _newText = UpdateTextColors(_newText);

        AddNewListItem(_newText, textItem, animateText, _wasDivAdded);

        // BodyText keeps the text after the trap text and newlines are added, but before tags,
        // placeholders and colours are applied.
        BodyText = text;

        // This is empty only when both the given text and the trap text are empty.
        if (text == string.Empty)
        {
            DivBottom.gameObject.SetActive(false);
        }

        if (showPanel)
        {
            StartCoroutine(ShowPanel());
        }

        // Layout is rebuilt first so the new item's size is known before the scroll is pinned to
        // the bottom (normalized 0).
        Canvas.ForceUpdateCanvases();

        List.verticalNormalizedPosition = 0f;

        // Outside the world map, with the dungeon map showing, the camera tilts and zooms in while
        // text is displayed; OnDisable reverses this.
        if (GameSceneManager.Instance.CurrentWorldState != WorldState.WORLD_MAP && TioDungeons.Instance.MapManager.ShowingMap == true)
        {
            CameraAnimManager.Instance.Effects.TiltShiftOn();
            CameraAnimManager.Instance.Effects.ZoomIn(0.75f, ScaleFuncs.Linear, Camera.main.transform.position, false);
        }
    }

    /// <summary>
    /// Strips every {...} speaker block from the text and applies what it names. It then sets the
    /// item up as a character line, a named speaker line or plain text, positions it and records it
    /// in TextItems.
    /// </summary>
    protected void AddNewListItem(string text, EventTextListItem listItem, bool animate, bool wasDivAdded)
    {
        BaseClass _characterTalking = null;

        string npcName = string.Empty;
        string npcImage = string.Empty;

        while(true)
        {
            // Each pass removes the block between the first '{' and the first '}' in the remaining
            // text. A '{' with no '}' stops the loop and stays in the text.
            int _charName = text.IndexOf('{');
            if(_charName != -1)
            {
                int _charNameEnd = text.IndexOf('}');
                if (_charNameEnd < 0)
                {
                    break;
                }
                else
                {
                    string npcData = text.Substring(_charName + 1, _charNameEnd - _charName - 1);

                    text = text.Remove(_charName, _charNameEnd - _charName + 1);

                    // Entries inside a block are comma-separated key:value pairs, e.g.
                    // {npc:guard,img:x} or {player:1}. Keys are matched by substring and npc is
                    // tested before name, so npcName lands in the npc branch.
                    string[] splitData = npcData.Split(',');
                    for (int i = 0; i < splitData.Length; i++)
                    {
                        if (splitData[i].Contains("npc"))
                        {
                            string npcKey = splitData[i].Split(':')[1];

                            EventNpcData name = ScriptedDialogueSceneManager.Instance.GetGlobalNpc(npcKey);
                            if (name != null)
                            {
                                // npcName inserts the speaker's name inline where the block was; a
                                // plain npc entry sets the header name and portrait instead.
                                if (splitData[i].Contains("npcName"))
                                {
                                    text = text.Insert(_charName, name.Name);
                                }
                                else
                                {
                                    npcName = name.Name;
                                    npcImage = name.PortraitImage;
                                }

                                if (name.Character != null)
                                {
                                    _characterTalking = name.Character;
                                }
                                // A found npc ends processing of the block's remaining entries; an
                                // unknown npc key lets the later entries still apply.
                                break;
                            }
                        }
                        else if (splitData[i].Contains("player"))
                        {
                            string playerIndex = splitData[i].Split(':')[1];
                            int index = 0;
                            if(int.TryParse(playerIndex, out index))
                            {
                                IList<BaseClass> _party = PartyManager.Instance.GetCurrentAliveParty();
                                // Out-of-range player indexes fall back to the first alive party
                                // member, e.g. player:3 with two alive members uses party[0].
                                if(index >= _party.Count)
                                {
                                    _characterTalking = _party[0];
                                }
                                else
                                {
                                    _characterTalking = _party[index];
                                }
                                break;
                            }
                        }
                        else if (splitData[i].Contains("name"))
                        {
                            npcName = splitData[i].Split(':')[1];
                        }
                        else if (splitData[i].Contains("img"))
                        {
                            npcImage = splitData[i].Split(':')[1];
                        }
                    }
                }
            }
            else
            {
                break;
            }
        }

        // A character found from an npc or player entry wins over a plain name, which wins over
        // unattributed text.
        if(_characterTalking != null)
        {
            listItem.SetData(_characterTalking, text, animate);
        }
        else if(npcName != string.Empty)
        {
            listItem.SetData(npcImage, npcName, text, animate);
        }
        else
        {
            listItem.SetData(text, animate);
        }

        // The extra 30 down makes room for the divider that SetText placed.
        float _extraY = wasDivAdded == true ? 30 : 0;
        SetItemPosition(listItem, _extraY);

        // Added only after positioning, because SetItemPosition measures from the previous last
        // item.
        TextItems.Add(listItem);
    }

    private void SetItemPosition(ScriptedEventTextBase listItem, float extraYPos)
    {
        // Each item goes 20 plus extraYPos below the bottom of the last item. For example, a
        // previous item at y -100 with height 60 and extra 0 puts the new one at -180, and a new
        // height of 40 makes the target content height 180 + 40 + 5 = 225.
        float _newPosition = TextItems.Count == 0 ? 0.0f : TextItems[TextItems.Count - 1].RT.anchoredPosition.y - TextItems[TextItems.Count - 1].GetHeight() - 20.0f - extraYPos;
        listItem.RT.anchoredPosition = new Vector2(0, Mathf.Round(_newPosition));

        StartCoroutine(_animateWindowSize(Mathf.Round((-_newPosition) + listItem.GetHeight() + 5)));
    }

    private TinyTween.Vector2Tween WindowSizeTween = new Vector2Tween();
    IEnumerator _animateWindowSize(float finalSize)
    {
        RectTransform contentRect = ListContentTransform.GetComponent<RectTransform>();
        // Duration scales with growth at 0.02 s per unit, so growing from 200 to 250 takes 1 s. A
        // shrink or an unchanged size starts no tween.
        float _timeMod = (finalSize - contentRect.sizeDelta.y) * 0.02f;
        if (_timeMod > 0)
        {
            WindowSizeTween.Start(contentRect.sizeDelta, new Vector2(contentRect.sizeDelta.x, finalSize), _timeMod, ScaleFuncs.SineEaseInOut);
            while (WindowSizeTween.State == TinyTween.TweenState.Running)
            {
                WindowSizeTween.Update(Time.deltaTime);
                contentRect.sizeDelta = WindowSizeTween.CurrentValue;
                // The scrollbar is held at 0 each frame so the newest item stays in view as the
                // content grows.
                List.verticalScrollbar.value = 0;
                yield return null;
            }
        }

        // Set to the shared tween's end value whether the loop ran to completion, was
        // force-completed, or never started.
        contentRect.sizeDelta = WindowSizeTween.EndValue;
        List.verticalScrollbar.value = 0;
    }

    /// <summary>
    /// Cleared by HidePanel so that a fade-in still running leaves its loop.
    /// </summary>
    private bool FadingIn = true;
    IEnumerator ShowPanel()
    {
        FadingIn = true;
        // Skips one frame, then raises alpha by 6 per second, so a full fade takes about a sixth
        // of a second.
        yield return null;
        while (canvasGroup.alpha < 1.0f && FadingIn == true)
        {
            canvasGroup.alpha += 6 * Time.deltaTime;
            yield return null;
        }
        canvasGroup.alpha = 1.0f;
        FadingIn = false;
    }

    public void HidePanel()
    {
        FadingIn = false;
        StartCoroutine(FadeOut());
    }

    /// <summary>
    /// Fades at the same rate as the fade-in. The object stays active at alpha zero, so IsVisible
    /// turns false but OnDisable is not triggered here.
    /// </summary>
    IEnumerator FadeOut()
    {
        while (canvasGroup.alpha > 0.0f)
        {
            canvasGroup.alpha -= 6 * Time.deltaTime;
            yield return null;
        }
        canvasGroup.alpha = 0.0f;
    }

    /// <summary>
    /// Loads a PNG named by image from the EventImages data folder and applies the sprite in a
    /// callback. If the load call throws, the background is hidden again.
    /// </summary>
    public virtual void SetImage(string image)
    {
        BackgroundImage.enabled = true;

        try
        {
            Loader.Instance.LoadDynamicImage(SystemsManager.Instance.DATA_FOLDER + "UI/EventImages/" + image + ".png", _doneLoadingBgImage);
        }
        catch (Exception)
        {
            BackgroundImage.enabled = false;
        }
    }

    private void _doneLoadingBgImage(Sprite sprite, string[] meta, GameObject[] objects)
    {
        BackgroundImage.overrideSprite = sprite;
    }

    /// <summary>
    /// Replaces the current choice list; earlier choice objects remain in the scene and in
    /// TextItems. Adds one numbered choice per option with placeholders filled, or a single
    /// Continue choice without reactions when there are none, then highlights the first.
    /// </summary>
    public virtual void SetChoices(Options optionsCollection)
	{
        mChoices.Clear();

        mChoices = new List<ScriptedEventTextChoice>();
        if (optionsCollection.options != null && optionsCollection.options.Count > 0)
        {
            for (int i = 0; i < optionsCollection.options.Count; i++)
            {
                AddDialogueChoice("TextChoice" + i, ParseText(optionsCollection.options[i]), i, ShowReactions);
            }
        }
        else
        {
            AddDialogueChoice("ContinueText", "Continue", 0, false);
        }

        mTextChoiceHeight = 0;

        SetObjectIndex(0);
    }

    /// <summary>
    /// With a controller something must be highlighted, so an unset index is reset to the first
    /// choice. With no choices, SetObjectIndex leaves it at -1 and this repeats each frame.
    /// </summary>
    public void Update()
    {
        if (TioInputManager.UsingController == true && CurIndex == -1)
        {
            SetObjectIndex(0);
        }
    }

    /// <summary>
    /// Finds the choice by reference; an object not in mChoices changes nothing.
    /// </summary>
    public void SetHighlightedObject(ScriptedEventTextChoice textObject)
	{
		for (int i = 0; i < mChoices.Count; ++i)
		{
			if (mChoices[i] == textObject)
			{
				SetObjectIndex(i);
				break;
			}
		}
	}

	/// <summary>
	/// Clamps to the valid range, e.g. 5 with three choices becomes 2 and -1 becomes 0. With no
	/// choices the upper clamp gives -1. Otherwise exactly one choice ends up highlighted.
	/// </summary>
	private void SetObjectIndex(int index)
	{
		if (index < 0)
		{
			index = 0;
		}
		else if (index >= mChoices.Count)
		{
			index = mChoices.Count - 1;
		}

		CurIndex = index;

		for (int i = 0; i < mChoices.Count; i++)
		{
			if (i == index)
			{
				mChoices[i].SetHighlighted(true);
			}
			else
			{
				mChoices[i].SetHighlighted(false);
			}
		}		
	}

	public void OnOptionSelected(int index)
	{
        // Marks every text item under the list content as old, then disables the current choices
        // so they no longer respond.
        EventTextListItem[] _toList = ListContentTransform.GetComponentsInChildren<EventTextListItem>();
        for (int i = 0; i < _toList.Length; i++)
        {
            _toList[i].MarkAsOld();
        }
        DisableChoices();
	}

    public void SelectOption(int index)
    {
        // Guards only against an empty list, so index must already be in range.
        if (mChoices.Count > 0)
        {
            mChoices[index].SelectOption();
        }
    }

	protected void AddDialogueChoice(string gameObjectName, string text, int choiceIndex, bool showReactions)
	{
		// The choice prefab is loaded by path and parented to the list content, like the text
		// items.
		GameObject obj = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/ScriptedEvents/ScriptedEventTextChoice.prefab"), ListContentTransform);
        obj.name = gameObjectName;

        obj.GetComponent<ScriptedEventTextChoice>().ShowReactions = showReactions;
        // Choices are shown 1-based, matching the SHORTCUT_n numbers that HandleInput maps back to
        // mChoices[n - 1].
        obj.GetComponent<ScriptedEventTextChoice>().SetText(text, choiceIndex +1);


        ScriptedEventTextChoice addedTextChoice = obj.GetComponent<ScriptedEventTextChoice>();

        // The first choice gets extra 10, a 30 gap below the text; later ones get -10, leaving a
        // 10 gap between choices.
        SetItemPosition(addedTextChoice, choiceIndex == 0 ? 10 : -10);

        mChoices.Add(addedTextChoice);
        // Kept in both lists: mChoices for selection, TextItems for stacking and animation checks.
        TextItems.Add(addedTextChoice);
    }

    /// <summary>
    /// Adds a details card under Content with the name, description and skill lines. Each text is
    /// stacked 10 below the one above using its preferred height, and the card is placed at x 60,
    /// 15 below DivBottom.
    /// </summary>
    public void ShowBattlemasterDetails(GuildCouncilBattlemaster maa)
    {
        GameObject detailsObject = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/ScriptedEvents/GuildCouncilDetails.prefab"), Vector3.zero, Quaternion.identity);
        detailsObject.transform.SetParent(transform.Find("Content"), false);

        TMPro.TextMeshProUGUI _maaName = detailsObject.transform.Find("Name").GetComponent<TMPro.TextMeshProUGUI>();
        _maaName.SetText(maa.FirstLastName);

        TMPro.TextMeshProUGUI _maaDescription = detailsObject.transform.Find("Description").GetComponent<TMPro.TextMeshProUGUI>();
        _maaDescription.SetText(maa.Description);

        TMPro.TextMeshProUGUI _maaSkills = detailsObject.transform.Find("Skills").GetComponent<TMPro.TextMeshProUGUI>();
        // XpRate is shown times 100, e.g. 0.5 gives +50Xp Rate.
        string _skillText = "+" + maa.XpRate * 100 + "Xp Rate";
        _skillText += "\n" + maa.ExtraTraitsToRevealFromRecruits + " traits revealed from new recruits";
        _maaSkills.SetText(_skillText);

        _maaDescription.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, Mathf.Round(_maaName.GetComponent<RectTransform>().anchoredPosition.y - _maaName.preferredHeight - 10));
        _maaSkills.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, Mathf.Round(_maaDescription.GetComponent<RectTransform>().anchoredPosition.y - _maaDescription.preferredHeight - 10));

        // Total height of the card's texts plus 20 of padding.
        mMiscSizeHeight = Mathf.Round(-_maaSkills.GetComponent<RectTransform>().anchoredPosition.y + _maaSkills.preferredHeight + 20);

        RectTransform detailsRect = detailsObject.GetComponent<RectTransform>();
        detailsRect.anchoredPosition = new Vector2(60, DivBottom.anchoredPosition.y - 15);

        // Replaces the reference to any earlier card; the earlier object is not removed here.
        ExtraDetailsTransform = detailsRect;
    }

    /// <summary>
    /// Uses the same card layout, with cost and two percentage bonuses; a bonus of 0.25 shows as
    /// +25%.
    /// </summary>
    public void ShowEmissaryDetails(GuildCouncilEmissary emissary)
    {
        GameObject detailsObject = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/ScriptedEvents/GuildCouncilDetails.prefab"), Vector3.zero, Quaternion.identity);
        detailsObject.transform.SetParent(transform.Find("Content"), false);

        TMPro.TextMeshProUGUI _emissaryName = detailsObject.transform.Find("Name").GetComponent<TMPro.TextMeshProUGUI>();
        _emissaryName.SetText(emissary.FirstLastName);

        TMPro.TextMeshProUGUI _emissaryDescription = detailsObject.transform.Find("Description").GetComponent<TMPro.TextMeshProUGUI>();
        _emissaryDescription.SetText(emissary.Description);

        TMPro.TextMeshProUGUI _emissarySkills = detailsObject.transform.Find("Skills").GetComponent<TMPro.TextMeshProUGUI>();
        string _skillText = "Cost Per Month : " + emissary.CostPerMonth + Utility.CoinAbbrev;
        _skillText += "\n+" + (emissary.FactionRepGainBonus * 100) + "% Faction Rep Gain Bonus";
        _skillText += "\n+" + (emissary.GoldQuestBonusRate * 100) + "% Quest Gold Bonus";
        _emissarySkills.SetText(_skillText);

        _emissaryDescription.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, Mathf.Round(_emissaryName.GetComponent<RectTransform>().anchoredPosition.y - _emissaryName.preferredHeight - 10));
        _emissarySkills.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, Mathf.Round(_emissaryDescription.GetComponent<RectTransform>().anchoredPosition.y - _emissaryDescription.preferredHeight - 10));

        mMiscSizeHeight = Mathf.Round(-_emissarySkills.GetComponent<RectTransform>().anchoredPosition.y + _emissarySkills.preferredHeight + 20);

        RectTransform detailsRect = detailsObject.GetComponent<RectTransform>();
        detailsRect.anchoredPosition = new Vector2(60, DivBottom.anchoredPosition.y - 15);

        ExtraDetailsTransform = detailsRect;
    }

    /// <summary>
    /// Uses the same card layout, with only the monthly cost as its skill line.
    /// </summary>
    public void ShowSpymasterDetails(GuildCouncilSpymaster moi)
    {
        GameObject detailsObject = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Dialogue/ScriptedEvents/GuildCouncilDetails.prefab"), Vector3.zero, Quaternion.identity);
        detailsObject.transform.SetParent(transform.Find("Content"), false);

        TMPro.TextMeshProUGUI _moiName = detailsObject.transform.Find("Name").GetComponent<TMPro.TextMeshProUGUI>();
        _moiName.SetText(moi.FirstLastName);

        TMPro.TextMeshProUGUI _moiDescription = detailsObject.transform.Find("Description").GetComponent<TMPro.TextMeshProUGUI>();
        _moiDescription.SetText(moi.Description);

        TMPro.TextMeshProUGUI _moiSkills = detailsObject.transform.Find("Skills").GetComponent<TMPro.TextMeshProUGUI>();
        string _skillText = "Cost Per Month : " + moi.CostPerMonth + Utility.CoinAbbrev;
        _moiSkills.SetText(_skillText);

        _moiDescription.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, Mathf.Round(_moiName.GetComponent<RectTransform>().anchoredPosition.y - _moiName.preferredHeight - 10));
        _moiSkills.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, Mathf.Round(_moiDescription.GetComponent<RectTransform>().anchoredPosition.y - _moiDescription.preferredHeight - 10));

        mMiscSizeHeight = Mathf.Round(-_moiSkills.GetComponent<RectTransform>().anchoredPosition.y + _moiSkills.preferredHeight + 20);

        RectTransform detailsRect = detailsObject.GetComponent<RectTransform>();
        detailsRect.anchoredPosition = new Vector2(60, DivBottom.anchoredPosition.y - 15);

        ExtraDetailsTransform = detailsRect;
    }

    /// <summary>
    /// True if any item ever added, text or choice, is still animating.
    /// </summary>
    public bool IsAnimating()
    {
        foreach (ScriptedEventTextBase _item in TextItems)
        {
            if (_item.IsAnimating)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Replaces fixed placeholders from game state. Quest placeholders stay as written when there
    /// is no AssociatedQuest, and [bribeAmount] stays when there is no bounty tile.
    /// </summary>
    public string ParseText(string text)
    {
        if (text.Contains("[currentKingdom]"))
        {
            text = text.Replace("[currentKingdom]", GuildManager.Instance.GetCurrentKingdom().Name);
        }

        if (text.Contains("[InjuredCharacterName]"))
        {
            text = text.Replace("[InjuredCharacterName]", QuestAndDialogueLoader.Instance.CachedInjuredCharacter.CharacterInfo.FirstLastName);
        }

        if (text.Contains("[TrapTarget]"))
        {
            // Uses the first name of the first target of the current trap.
            text = text.Replace("[TrapTarget]", QuestAndDialogueLoader.Instance.TrapManager.TargetOfCurrentTrap[0].CharacterInfo.FirstName);            
        }

        if (text.Contains("[questTown]"))
        {
            if (AssociatedQuest != null)
            {
                text = text.Replace("[questTown]", AssociatedQuest.TurnInLocation);
            }
        }

        if (text.Contains("[questKingdom]"))
        {
            if (AssociatedQuest != null)
            {
                text = text.Replace("[questKingdom]", AssociatedQuest.KingdomAssociatedWithQuest.Name);
            }
        }

        if(text.Contains("[bribeAmount]"))
        {
            BountyTile _tile = TioDungeons.Instance.MapManager.BountyEvent;
            if(_tile != null)
            {
                string _amount = _tile.Event.Bounty.GetBribeAmount() + Utility.CoinAbbrev;
                text = text.Replace("[bribeAmount]", _amount);
            }
        }

        // Each [$...] token is replaced by a dialogue variable whose name keeps the $, so [$gold]
        // looks up $gold. A token with no closing ] takes the rest of the text as its name and
        // removes it to the end.
        while (text.Contains("[$"))
        {
            int _start = text.IndexOf("[$");
            int _end = _start + 1;
            while (_end < text.Length && text[_end] != ']')
            {
                _end++;
            }
            string _variableName = text.Substring(_start + 1, _end - _start - 1);
            text = text.Remove(_start, _end - _start + 1);
            text = text.Insert(_start, QuestAndDialogueLoader.Instance.GetVariable(_variableName));
        }
        return text;
    }

    public void DisableChoices()
    {
        foreach(ScriptedEventTextChoice _tc in mChoices)
        {
            _tc.SetAsDisabled();
        }
    }

    /// <summary>
    /// Static one-shot flag that OnDisable reads and then clears.
    /// </summary>
    public static bool DontZoomOutHack = false;
}
