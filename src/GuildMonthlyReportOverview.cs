/*
 * Fills the guild's monthly report panel. Awake sets the localized headings, hides the portraits
 * of empty council seats, and then fills in the numbers. UpdateOverview copies the latest monthly
 * report's suggestions and quest counts into the text fields. It takes unspent guild points and
 * total renown from the guild's current values rather than from the report. It can be called again
 * to refresh the panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildMonthlyReportOverview : MonoBehaviour
{
	public TextMeshProUGUI AdviserTitle;

	public TextMeshProUGUI AdviserText;

	public TextMeshProUGUI BattlemasterTitle;

	public TextMeshProUGUI BattlemasterText;

	public TextMeshProUGUI EmissaryTitle;

	public TextMeshProUGUI EmissaryText;

	public TextMeshProUGUI SpymasterTitle;

	public TextMeshProUGUI SpymasterText;

	public TextMeshProUGUI MissionsHeader;

	public TextMeshProUGUI RenownHeader;

	public TextMeshProUGUI CompletedText;

	public TextMeshProUGUI CompletedValue;

	public TextMeshProUGUI AttemptedText;

	public TextMeshProUGUI AttemptedValue;

	public TextMeshProUGUI AbortedText;

	public TextMeshProUGUI AbortedValue;

	public TextMeshProUGUI FailedText;

	public TextMeshProUGUI FailedValue;

	public TextMeshProUGUI EarnedText;

	public TextMeshProUGUI EarnedValue;

	public TextMeshProUGUI UnspentText;

	public TextMeshProUGUI UnspentValue;

	public TextMeshProUGUI TotalRenown;

	public Image AdviserPortait;

	public Image BattlemasterPortait;

	public Image EmissaryPortait;

	public Image SpymasterPortait;

	public void Awake()
	{
		AdviserTitle.SetText(I2.Loc.ScriptLocalization.tio_Adviser);
		BattlemasterTitle.SetText(I2.Loc.ScriptLocalization.tio_Battlemaster);
		EmissaryTitle.SetText(I2.Loc.ScriptLocalization.tio_Emissary);
		SpymasterTitle.SetText(I2.Loc.ScriptLocalization.tio_Spymaster);
		MissionsHeader.SetText(I2.Loc.ScriptLocalization.tio_Missions);
		RenownHeader.SetText(I2.Loc.ScriptLocalization.tio_Renown);
		CompletedText.SetText(I2.Loc.ScriptLocalization.tio_Completed);
		AttemptedText.SetText(I2.Loc.ScriptLocalization.tio_Attempted);
		AbortedText.SetText(I2.Loc.ScriptLocalization.tio_Aborted);
		FailedText.SetText(I2.Loc.ScriptLocalization.tio_Failed);
		EarnedText.SetText(I2.Loc.ScriptLocalization.tio_GuildPointsEarned);
		UnspentText.SetText(I2.Loc.ScriptLocalization.tio_GuildPointsRemaining);
		// The adviser portrait is never hidden here; only the three optional seats are checked.
		if (GuildManager.Instance.GuildCouncil.Battlemaster == null)
		{
			BattlemasterPortait.enabled = false;
		}
		if (GuildManager.Instance.GuildCouncil.Emissary == null)
		{
			EmissaryPortait.enabled = false;
		}
		if (GuildManager.Instance.GuildCouncil.Spymaster == null)
		{
			SpymasterPortait.enabled = false;
		}
		UpdateOverview();
	}

	/// <summary>
	/// Without a report, every field keeps whatever text it had before.
	/// </summary>
	public void UpdateOverview()
	{
		GuildMonthlyReportData guildMonthlyReportData = GuildManager.Instance.GetLatestMonthlyReport();
		if (guildMonthlyReportData != null)
		{
			AdviserText.SetText(guildMonthlyReportData.AdviserSuggestion);
			BattlemasterText.SetText(guildMonthlyReportData.BattlemasterSuggestion);
			EmissaryText.SetText(guildMonthlyReportData.EmissarySuggestion);
			SpymasterText.SetText(guildMonthlyReportData.SpymasterSuggestion);
			// string.Concat with a single number gives that number as a string.
			CompletedValue.SetText(string.Concat(guildMonthlyReportData.QuestsCompleted));
			AttemptedValue.SetText(string.Concat(guildMonthlyReportData.TotalAttemptedQuests));
			AbortedValue.SetText(string.Concat(guildMonthlyReportData.QuestsAborted));
			FailedValue.SetText(string.Concat(guildMonthlyReportData.QuestsFailed));
			EarnedValue.SetText(string.Concat(guildMonthlyReportData.GuildPointsEarned));
			// These values show the guild's live totals, not the report's snapshot.
			UnspentValue.SetText(string.Concat(GuildManager.Instance.CurrentGuildPoints));
			TotalRenown.SetText(string.Concat(GuildManager.Instance.CurrentRenown));
		}
	}
}
