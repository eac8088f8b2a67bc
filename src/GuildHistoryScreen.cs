/*
 * Builds a read-only guild history tab. On Awake it fills the header, the lifetime stats, perk
 * points, coin and roster size, name, years, renown and an XP meter from the GuildManager and
 * WorldInfo singletons. On each enable it registers inputs and rebuilds a scrolling list of
 * history notes with dividers between them. On disable it clears that list. NumInList links list
 * building to scrolling, so the scroll step shrinks as the list grows, and the next-tab input
 * replaces this screen with a roster history screen.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GuildHistoryScreen : BaseGuildManagementScreen
{
	[SerializeField]
	private GameObject ListItemPrefab;

	[SerializeField]
	private GameObject DivPrefab;

	[SerializeField]
	private ScrollRect AchievementsScrollRect;

	[SerializeField]
	private TextMeshProUGUI Header;

	[SerializeField]
	private TextMeshProUGUI AchievementsHeader;

	[SerializeField]
	private TextMeshProUGUI StatValuesLeft;

	[SerializeField]
	private TextMeshProUGUI StatValuesRight;

	[SerializeField]
	private TextMeshProUGUI PerkPointsAvailable;

	[SerializeField]
	private TextMeshProUGUI CoinAndRosterSize;

	[SerializeField]
	private TextMeshProUGUI GuildName;

	[SerializeField]
	private TextMeshProUGUI YearsActive;

	[SerializeField]
	private TextMeshProUGUI Renown;

	[SerializeField]
	private TioMeter GuildXpMeter;

	[SerializeField]
	private GameObject HistoryMemberScreenObject;

	private int NumInList;

	public void Awake()
	{
		Header.SetText(I2.Loc.ScriptLocalization.tio_GuildHistoryHeader);
		AchievementsHeader.SetText(I2.Loc.ScriptLocalization.tio_GuildHistoryAchievementsHeader);
		Hints = new List<HintObject>
		{
			new HintObject(TioInputAction.CONFIRM, "Select")
		};
		// One text element holds five newline-separated values, so the order of the concatenation
		// is the top-to-bottom row order.
		StatValuesLeft.SetText(GuildManager.Instance.GoldReceivedAllTime + Utility.CoinAbbrev + "\n" + GuildManager.Instance.GetAllFinishedQuests().Count + "\n" + GuildManager.Instance.GetTotalBattles() + "\n" + GuildManager.Instance.GetTotalEnemiesKilled() + "\n" + GuildManager.Instance.GetTotalDamageDealt());
		StatValuesRight.SetText(Mathf.Round(GuildManager.Instance.DistanceTraveled) + "\n" + GuildManager.Instance.AllPastAndPresentGuildMembers.Count);
		PerkPointsAvailable.SetText("<sprite name=\"companyPerks\">" + I2.Loc.LocalizationManager.GetTranslation("tio_PerkPointsAvailable_X", GuildManager.Instance.PerkPoints.ToString(), true, 0, true, false));
		CoinAndRosterSize.SetText(Utility.CoinAbbrev + " " + GuildManager.Instance.Gold + "    <sprite name=\"rosterSize\"> " + GuildManager.Instance.GetRoster().Count + "/" + GuildManager.Instance.MaxRosterSize);
		GuildName.SetText(GuildManager.Instance.GuildName);
		YearsActive.SetText("800-" + WorldInfo.Instance.CurrentYear);
		Renown.SetText("<sprite name=\"renown\">" + GuildManager.Instance.CurrentRenown);
		int guildXpToNextLevel = GuildManager.Instance.GuildXpToNextLevel;
		int nextLevelXp = GuildManager.Instance.NextLevelXp;
		// The label is XP gained over XP needed for the level. With NextLevelXp 100 and
		// GuildXpToNextLevel 30 it reads "70/100", and the second argument is 30/100 computed in
		// float.
		GuildXpMeter.SetFillPercent((nextLevelXp - guildXpToNextLevel) + "/" + nextLevelXp, (float)guildXpToNextLevel / (float)nextLevelXp);
		Tabs.SetTabSelected(0);
	}

	public void OnRosterHistory()
	{
		// The new screen takes this screen's parent so it occupies the same slot, and then this
		// screen removes itself.
		UnityEngine.Object.Instantiate(HistoryMemberScreenObject, base.transform.parent);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public override void OnEnable()
	{
		base.OnEnable();
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_VERT, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.MOVE_HORIZ, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.SCROLL_LIST_VERT, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.NEXT_TAB, HandleInput, this));
		Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.PREV_TAB, HandleInput, this));
		HasSoloFocus = true;
		UpdateHints();
		TioInputManager.Instance.SetReticleVisible(visible: false);
		// Rebuilding on every enable keeps the list in step with the current History.
		BuildLists();
	}

	private void DestroyLists()
	{
		// Object.Destroy is deferred to the end of the frame, so old children briefly coexist with
		// those BuildLists adds next.
		foreach (Transform item in AchievementsScrollRect.content.transform)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
	}

	public void ItemSelected(Item item, bool equipItem)
	{
	}

	private void BuildLists()
	{
		DestroyLists();
		NumInList = 0;
		foreach (GuildHistoryNote item in GuildManager.Instance.History)
		{
			UnityEngine.Object.Instantiate(ListItemPrefab, AchievementsScrollRect.content).GetComponent<GuildHistoryListItem>().SetDetails(item);
			NumInList++;
			// A divider goes only between entries. Three notes give dividers after the first and
			// second, which is two in all.
			if (NumInList < GuildManager.Instance.History.Count)
			{
				RectTransform component = UnityEngine.Object.Instantiate(DivPrefab, AchievementsScrollRect.content).GetComponent<RectTransform>();
				component.anchoredPosition = new Vector2(10f, 0f);
				component.sizeDelta = new Vector2(362f, 6f);
			}
		}
	}

	protected override void OnDisable()
	{
		// Clearing here, with the rebuild in OnEnable, means each showing starts from an empty
		// content.
		DestroyLists();
		base.OnDisable();
	}

	private bool HandleInput(TioInputAction action, float inputValue)
	{
		bool result = false;
		switch (action)
		{
		case TioInputAction.SCROLL_LIST_VERT:
			if (inputValue != 0f)
			{
				// The input is clamped to [-1, 1], divided by the entry count and scaled by 0.05.
				// Input 1 with 10 entries moves the bar 0.005 per call.
				float num = Mathf.Max(-1f, Mathf.Min(1f, inputValue)) / NumInList * 0.05f;
				Debug.LogWarning(num);
				// Scrollbar.value clamps to 0–1, so repeated steps stop at either end.
				AchievementsScrollRect.verticalScrollbar.value += num;
				result = true;
			}
			break;
		case TioInputAction.NEXT_TAB:
			if (inputValue != 0f)
			{
				// Any nonzero next-tab input leaves this screen for roster history.
				OnRosterHistory();
			}
			break;
		case TioInputAction.PREV_TAB:
			if (inputValue != 0f)
			{
			}
			break;
		}
		// Only a handled scroll reports true. Other actions return false.
		return result;
	}
}
