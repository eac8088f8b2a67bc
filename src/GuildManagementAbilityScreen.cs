/*
 * Shows one roster member's skills as icons in a scroll rect, with the hovered skill mirrored into
 * an art icon and a tooltip. A caller must call SetCharacter after instantiating, because that
 * sets the roster card, stores the roster and fills the icons. The gear and details methods pass
 * the same roster and the card's character to a new sibling screen and destroy this one. Update
 * detects switches between controller and mouse, and HandleInput gives the scroll rect first claim
 * on input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class GuildManagementAbilityScreen : BaseGuildManagementScreen
{
	[SerializeField]
	private GameObject RosterDetailsScreenPrefab;

	[SerializeField]
	private GameObject RosterEquippmentScreenPrefab;

	[SerializeField]
	private TioScrollRect AbilityScrollRect;

	[SerializeField]
	private TextMeshProUGUI Header;

	[SerializeField]
	private TextMeshProUGUI DescriptionHeader;

	[SerializeField]
	private UiHintObject ChangeCharacterPrevHint;

	[SerializeField]
	private UiHintObject ChangeCharacterNextHint;

	[SerializeField]
	private GuildMemberRosterCard RosterCard;

	[SerializeField]
	private AbilityIcon SelectedSkillArt;

	[SerializeField]
	private AbilityToolTipUi CurrentSkillUi;

	private IList<BaseClass> Roster;

	private BaseClass CurrentCharacter;

	private bool FocusingOnLeft = true;

	/// <summary>
	/// This holds the previous frame's controller state, so Update can react only on the frame the
	/// input device changes.
	/// </summary>
	private bool usingController;

	public void Awake()
	{
		Header.SetText(I2.Loc.ScriptLocalization.tio_GuildMngmntHeader);
		DescriptionHeader.SetText(I2.Loc.ScriptLocalization.tio_GuildMngmntDesc);
		ChangeCharacterPrevHint.SetHint(TioInputAction.PREV_CHAR, string.Empty);
		ChangeCharacterNextHint.SetHint(TioInputAction.NEXT_CHAR, string.Empty);
		Hints = new List<HintObject>
		{
			new HintObject(TioInputAction.MOVE_HORIZ, "Navigate"),
			new HintObject(TioInputAction.CONFIRM, "Select"),
			new HintObject(TioInputAction.SORT, "Customize Character"),
			new HintObject(TioInputAction.CANCEL, "Close")
		};
		SelectedSkillArt.Screen = this;
		usingController = TioInputManager.UsingController;
		Tabs.SetTabSelected(2);
	}

	protected override void OnCloseButton()
	{
		GuildManagementUiScreen.OnRoster();
	}

	public void SetCharacter(IList<BaseClass> roster, BaseClass character)
	{
		RosterCard.SetCharacter(character, this);
		CurrentCharacter = character;
		Roster = roster;
		BuildLists();
	}

	public void GoToGearScreen()
	{
		GuildManagementRosterGear component = UnityEngine.Object.Instantiate(RosterEquippmentScreenPrefab, base.transform.parent).GetComponent<GuildManagementRosterGear>();
		component.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		// The character comes from the roster card, which SetCharacter filled, and the roster is
		// passed along so the next screen can keep cycling through it.
		component.SetCharacter(Roster, RosterCard.Character);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void GoToDetailsScreen()
	{
		GuildManagementRosterDetails component = UnityEngine.Object.Instantiate(RosterDetailsScreenPrefab, base.transform.parent).GetComponent<GuildManagementRosterDetails>();
		component.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		component.SetCharacter(Roster, RosterCard.Character);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void Update()
	{
		// Switching to a controller refocuses the left side and highlights the first position.
		// Switching to the mouse drops the highlight.
		if (TioInputManager.UsingController && !usingController)
		{
			FocusingOnLeft = true;
			AbilityScrollRect.FocusOnPosition(Vector2.zero);
		}
		else if (!TioInputManager.UsingController && usingController)
		{
			AbilityScrollRect.SetCurHighlight(null);
		}
		usingController = TioInputManager.UsingController;
	}

	public override void OnEnable()
	{
		base.OnEnable();
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_HORIZ, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CONFIRM, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.PREV_TAB, HandleInput, this));
		HasSoloFocus = true;
		UpdateHints();
		TioInputManager.Instance.SetReticleVisible(visible: false);
	}

	public void MouseOver(PlayerSkill skill)
	{
		SelectedSkillArt.SetSkill(skill);
		CurrentSkillUi.SetSkill(skill);
	}

	private void BuildLists()
	{
		if (TioInputManager.UsingController)
		{
			AbilityScrollRect.SetCurSelection();
		}
		int iconIndex = 0;
		foreach (PlayerSkill skill in RosterCard.Character.GetSkills())
		{
			// Skills without an icon sprite are skipped, so the icon slots stay packed. Skills A
			// (no icon), B and C fill children 0 and 1. The content needs at least that many
			// children, and the unused children keep whatever they showed before.
			if (skill.GetIconSprite() != null)
			{
				AbilityIcon component = AbilityScrollRect.content.GetChild(iconIndex).GetComponent<AbilityIcon>();
				component.Screen = this;
				component.SetSkill(skill);
				iconIndex++;
			}
		}
	}

	private bool HandleInput(TioInputAction action, float inputValue)
	{
		bool flag = false;
		// Screen-level actions run only if the scroll rect left the input unhandled.
		if (FocusingOnLeft)
		{
			flag = AbilityScrollRect.HandleInput(action, inputValue);
		}
		if (!flag)
		{
			switch (action)
			{
			case TioInputAction.PREV_TAB:
				if (inputValue != 0f)
				{
					// The previous tab from abilities is the gear screen, which replaces this one.
					GoToGearScreen();
				}
				break;
			case TioInputAction.CONFIRM:
				if (inputValue != 0f)
				{
					AbilityScrollRect.SelectItem();
					flag = true;
				}
				break;
			}
		}
		return flag;
	}
}
