/*
 * Runs the spymaster council seat, which either spreads rumors between two ruling houses or digs
 * into one house's plots. Each task's length comes from the distance between the guild and the
 * house seats and from SpymasterSkill. The two kinds of task clear each other's fields, so only
 * one runs at a time. NextTaskDay holds the return day, with -1 meaning idle. AdvanceDay rolls for
 * success on that day, adds mutual opinion modifiers for a successful rumor, and posts a
 * notification.
 */
using System;
using UnityEngine;

public class GuildCouncilSpymaster : GuildCouncilMemberBase
{
	public float SpymasterSkill;

	public float Stealth;

	public SimRulingHouse HouseInfiltratedA;

	public SimRulingHouse HouseInfiltratedB;

	public SimRulingHouse HouseWorkingAgainst;

	private int NextTaskDay = -1;

	public override float Skill
	{
		get
		{
			// Product of both ratings as fractions: skill 50 and stealth 80 give 0.5 * 0.8 = 0.4.
			return (float)Math.Round(SpymasterSkill / 100f * (Stealth / 100f), 2);
		}
	}

	/// <summary>
	/// The task starts only if both seats have a known distance, and it clears any investigation
	/// target.
	/// </summary>
	public void AddHousesToWorkAgainst(SimRulingHouse houseA, SimRulingHouse houseB)
	{
		float distanceToCity = RealmSimManager.Instance.GetDistanceToCity(GuildManager.Instance.GuildWorldMapLocation, houseA.Seat);
		float distanceToCity2 = RealmSimManager.Instance.GetDistanceToCity(GuildManager.Instance.GuildWorldMapLocation, houseB.Seat);
		if (distanceToCity != -1f && distanceToCity2 != -1f)
		{
			HouseInfiltratedA = houseA;
			HouseInfiltratedB = houseB;
			HouseWorkingAgainst = null;
			// Works out to 55 - int(skill * 1.75) - int(distance / 50) with a floor of 10. For
			// skill 10 at distance 500 this is 120 - 17 - 65 - 10 = 28 days.
			int daysToHouseA = Mathf.Max(10, 120 - (int)(SpymasterSkill * 1.75f) - 65 - (int)(distanceToCity / 50f));
			int daysToHouseB = Mathf.Max(10, 120 - (int)(SpymasterSkill * 1.75f) - 65 - (int)(distanceToCity2 / 50f));
			// The trip lasts the rounded average of the two house times: 28 and 12 give 20 days.
			int days = Mathf.RoundToInt((daysToHouseA + daysToHouseB) * 0.5f);
			NextTaskDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + days;
		}
	}

	public void AddHouseToUncoverPlots(SimRulingHouse house)
	{
		float distanceToCity = RealmSimManager.Instance.GetDistanceToCity(GuildManager.Instance.GuildWorldMapLocation, house.Seat);
		if (distanceToCity != -1f)
		{
			HouseWorkingAgainst = house;
			HouseInfiltratedA = null;
			HouseInfiltratedB = null;
			// Halving happens before the floor of 10 is applied: a raw 28 becomes 14, and a raw 12
			// becomes 6 and is then raised to 10.
			int num = Mathf.RoundToInt(Mathf.Max(10f, (float)(120 - (int)(SpymasterSkill * 1.75f) - 65 - (int)(distanceToCity / 50f)) * 0.5f));
			NextTaskDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + num;
		}
	}

	public override void AdvanceDay()
	{
		base.AdvanceDay();
		// Settles the task only once, because NextTaskDay goes back to -1 right away.
		if (NextTaskDay != -1 && WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextTaskDay)
		{
			NextTaskDay = -1;
			float num = Mathf.Max(1f, SpymasterSkill / 10f);
			string text = string.Empty;
			if (HouseInfiltratedA != null && HouseInfiltratedB != null)
			{
				// Random.Range(0, 100) returns 0 to 99, so skill 40 gives a chance of 68 and
				// succeeds on 69 of 100 rolls.
				float num2 = 50f + SpymasterSkill * 0.45f;
				if (UnityEngine.Random.Range(0, 100) <= num2)
				{
					// Each house's opinion of the other gets its own modifier, so both directions
					// change. Skill 40 gives a value of 12 that lasts 600 days.
					SimHouseReputationData reputationDataOfTwoHouses = SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(HouseInfiltratedA, HouseInfiltratedB);
					OpinionModifier opinionModifier = reputationDataOfTwoHouses.AddOpinionMod(OpinionModifierEnum.SpymasterRumor);
					opinionModifier.CurrentValue = Mathf.Round(SpymasterSkill * 0.3f);
					opinionModifier.LastDay = Mathf.RoundToInt(WorldInfo.Instance.CurrentDaySinceStartOfTime + SpymasterSkill * 0.5f * 30f);
					reputationDataOfTwoHouses = SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(HouseInfiltratedB, HouseInfiltratedA);
					opinionModifier = reputationDataOfTwoHouses.AddOpinionMod(OpinionModifierEnum.SpymasterRumor);
					opinionModifier.CurrentValue = Mathf.Round(SpymasterSkill * 0.3f);
					opinionModifier.LastDay = Mathf.RoundToInt(WorldInfo.Instance.CurrentDaySinceStartOfTime + SpymasterSkill * 0.5f * 30f);
					text = "Your Master Of Intrigue has returned successfully. House " + HouseInfiltratedA.HouseName + " and House " + HouseInfiltratedB.HouseName + " are now growing more suspicious of each other.";
				}
				else
				{
					text = "Your Master Of Intrigue has returned unsuccessfully from their mission.";
				}
				HouseInfiltratedA = null;
				HouseInfiltratedB = null;
			}
			// The intel branch clears HouseWorkingAgainst, so the task info stops naming
			// that house after it returns.
			if (HouseWorkingAgainst != null)
			{
				// The investigation roll uses the same chance as the rumor roll, but it only
				// changes the message text.
				float num3 = 50f + SpymasterSkill * 0.45f;
				text = ((!(UnityEngine.Random.Range(0, 100) <= num3)) ? ("Your Master Of Intrigue was unable to uncover anything being plotted by House " + HouseWorkingAgainst.HouseName) : ("Your Master Of Intrigue has a returned with a detailed report on House " + HouseWorkingAgainst.HouseName));
				HouseWorkingAgainst = null;
			}
			NotificationEvent notificationEvent = new NotificationEvent(NotificationType.GuildEvent, WorldInfo.Instance.CurrentDaySinceStartOfTime, text);
			NotificationManager.Instance.AddNotification(notificationEvent);
		}
	}

	public override string GetStatsDescriptionTextForCouncilScreen()
	{
		return "• Unlocks Rumors In Cities\n• Find Hidden Intel\n• Discover Lies";
	}

	/// <summary>
	/// The house-pair task is reported before a single-house task.
	/// </summary>
	public override string GetCurrentTaskInfo()
	{
		string result = "Ready for orders";
		int num = NextTaskDay - WorldInfo.Instance.CurrentDaySinceStartOfTime;
		string text = ((num != 1) ? (num + " days") : (num + " day"));
		if (HouseInfiltratedA != null && HouseInfiltratedB != null)
		{
			return "Disrupting relations between House " + HouseInfiltratedA.HouseName + " and House " + HouseInfiltratedB.HouseName + " for another " + text;
		}
		if (HouseWorkingAgainst != null)
		{
			return "Discovering secrets within House " + HouseWorkingAgainst.HouseName + " for another " + text;
		}
		return result;
	}

	/// <summary>
	/// Write order must match LoadData. Each house is stored as its unique ID string, or empty when
	/// not set.
	/// </summary>
	public override void SaveData(ES2Writer writer)
	{
		base.SaveData(writer);
		writer.Write(SpymasterSkill);
		writer.Write(Stealth);
		writer.Write((HouseInfiltratedA != null) ? HouseInfiltratedA.UNIQUE_ID.ToString() : string.Empty);
		writer.Write((HouseInfiltratedB != null) ? HouseInfiltratedB.UNIQUE_ID.ToString() : string.Empty);
		writer.Write((HouseWorkingAgainst != null) ? HouseWorkingAgainst.UNIQUE_ID.ToString() : string.Empty);
		writer.Write(NextTaskDay);
	}

	public override void LoadData(ES2Reader reader)
	{
		base.LoadData(reader);
		SpymasterSkill = reader.Read<float>();
		Stealth = reader.Read<float>();
		string id = reader.Read<string>();
		HouseInfiltratedA = ((!(id == string.Empty)) ? SimHouseDataManager.Instance.Houses[new ShortGuid(id)] : null);
		id = reader.Read<string>();
		HouseInfiltratedB = ((!(id == string.Empty)) ? SimHouseDataManager.Instance.Houses[new ShortGuid(id)] : null);
		id = reader.Read<string>();
		HouseWorkingAgainst = ((!(id == string.Empty)) ? SimHouseDataManager.Instance.Houses[new ShortGuid(id)] : null);
		NextTaskDay = reader.Read<int>();
	}
}
