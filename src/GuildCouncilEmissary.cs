/*
 * Runs the emissary council seat, which is sent to one city or one ruling house for a span of days
 * and then tries to raise that place's reputation with the guild. The visit length comes from the
 * distance between the guild and the target and from DiplomaticSkills. Choosing a city clears the
 * house and the reverse, so only one target is active at a time. NextReputationDayCheck holds the
 * return day, with -1 meaning idle, and AdvanceDay settles the visit and posts a notification when
 * that day arrives.
 */
using System;
using UnityEngine;

public class GuildCouncilEmissary : GuildCouncilMemberBase
{
	private float mFactionRepGainBonus;

	public SimRulingHouse HouseWorkingWith;

	public CityDetails CityWorkingWith;

	private float mGoldQuestBonusRate;

	public int DiplomaticSkills = 1;

	public int NextReputationDayCheck = -1;

	/// <summary>
	/// The setter stores the value rounded to two decimals; GoldQuestBonusRate works the same way.
	/// </summary>
	public float FactionRepGainBonus
	{
		get
		{
			return mFactionRepGainBonus;
		}
		set
		{
			mFactionRepGainBonus = (float)Math.Round(value, 2);
		}
	}

	public float GoldQuestBonusRate
	{
		get
		{
			return mGoldQuestBonusRate;
		}
		set
		{
			mGoldQuestBonusRate = (float)Math.Round(value, 2);
		}
	}

	/// <summary>
	/// Decimal division keeps the two-decimal result exact, so DiplomaticSkills 37 gives 0.37.
	/// </summary>
	public override float Skill
	{
		get
		{
			return (float)Math.Round((decimal)DiplomaticSkills / new decimal(100), 2);
		}
	}

	public override bool OnMonthlyUpdate()
	{
		return base.OnMonthlyUpdate();
	}

	/// <summary>
	/// -1 from GetDistanceToCity means no distance was found, and it is passed on as -1. The
	/// formula works out to 185 - int(DiplomaticSkills * 1.75) + int(distance / 50) with a floor of
	/// 10, so a longer distance means a longer visit. For example, skill 20 at distance 500 gives
	/// 120 - (35 - 65 - 10) = 160 days.
	/// </summary>
	public int GetDaysToWorkWithHouse(SimRulingHouse house)
	{
		float distanceToCity = RealmSimManager.Instance.GetDistanceToCity(GuildManager.Instance.GuildWorldMapLocation, house.Seat);
		if (distanceToCity != -1f)
		{
			return Mathf.Max(10, 120 - ((int)(DiplomaticSkills * 1.75f) - 65 - (int)(distanceToCity / 50f)));
		}
		return -1;
	}

	public int GetDaysToWorkWithCity(CityDetails city)
	{
		float distanceToCity = RealmSimManager.Instance.GetDistanceToCity(GuildManager.Instance.GuildWorldMapLocation, city);
		if (distanceToCity != -1f)
		{
			return Mathf.Max(10, 120 - ((int)(DiplomaticSkills * 1.75f) - 65 - (int)(distanceToCity / 50f)));
		}
		return -1;
	}

	/// <summary>
	/// Leaves the current assignment unchanged when no distance can be found.
	/// </summary>
	public void AddHouseWorkWith(SimRulingHouse house)
	{
		int daysToWorkWithHouse = GetDaysToWorkWithHouse(house);
		if (daysToWorkWithHouse != -1)
		{
			HouseWorkingWith = house;
			CityWorkingWith = null;
			NextReputationDayCheck = WorldInfo.Instance.CurrentDaySinceStartOfTime + daysToWorkWithHouse;
		}
	}

	public void AddCityWorkWith(CityDetails city)
	{
		int daysToWorkWithCity = GetDaysToWorkWithCity(city);
		if (daysToWorkWithCity != -1)
		{
			CityWorkingWith = city;
			HouseWorkingWith = null;
			NextReputationDayCheck = WorldInfo.Instance.CurrentDaySinceStartOfTime + daysToWorkWithCity;
		}
	}

	/// <summary>
	/// The remaining-days text is built even when idle, but it is used only when a city or house is
	/// set. The city is checked first.
	/// </summary>
	public override string GetCurrentTaskInfo()
	{
		string result = "Ready for orders";
		int num = NextReputationDayCheck - WorldInfo.Instance.CurrentDaySinceStartOfTime;
		string text = ((num != 1) ? (num + " days") : (num + " day"));
		if (CityWorkingWith != null)
		{
			return "Improving relations with the city " + CityWorkingWith.CityName + " and will return in " + text;
		}
		if (HouseWorkingWith != null)
		{
			return "Improving relations with House " + HouseWorkingWith.HouseName + " and will return in " + text;
		}
		return result;
	}

	public override void AdvanceDay()
	{
		base.AdvanceDay();
		// Runs only once per visit, because it resets the check day to -1 right away.
		if (NextReputationDayCheck != -1 && WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextReputationDayCheck)
		{
			NextReputationDayCheck = -1;
			// Integer division: DiplomaticSkills 25 gives a gain of 2, and anything under 20 gives
			// the minimum of 1.
			float num = Mathf.Max(1, DiplomaticSkills / 10);
			string text = string.Empty;
			if (CityWorkingWith != null)
			{
				// Random.Range(0, 100) returns 0 to 99, so a chance of 56 (skill 20 and reputation
				// 10: 50 + 4 + 2) succeeds on 57 of 100 rolls.
				float num2 = 50f + DiplomaticSkills * 0.2f + CityWorkingWith.CitizenReputationOfGuild.Reputation * 0.2f;
				if (UnityEngine.Random.Range(0, 100) <= num2)
				{
					// GuildReputation's setter adds to the current value and clamps it, so this
					// assignment raises reputation by num rather than replacing it.
					CityWorkingWith.CitizenReputationOfGuild.Reputation = num;
					text = "Your emissary has returned from " + CityWorkingWith.CityName + ". Relationship +" + num;
				}
				else
				{
					text = "Your emissary has returned unsuccessfully from " + CityWorkingWith.CityName;
				}
				CityWorkingWith = null;
			}
			if (HouseWorkingWith != null)
			{
				float num3 = 50f + DiplomaticSkills * 0.2f + HouseWorkingWith.GuildReputation.Reputation * 0.2f;
				if (UnityEngine.Random.Range(0, 100) <= num3)
				{
					HouseWorkingWith.GuildReputation.Reputation = num;
					text = "Your emissary has returned from House " + HouseWorkingWith.HouseName + ". Relationship +" + num;
				}
				else
				{
					text = "Your emissary has returned unsuccessfully from House " + HouseWorkingWith.HouseName;
				}
				HouseWorkingWith = null;
			}
			// If neither target was set, the notification is posted with an empty message.
			NotificationEvent notificationEvent = new NotificationEvent(NotificationType.GuildEvent, WorldInfo.Instance.CurrentDaySinceStartOfTime, text);
			NotificationManager.Instance.AddNotification(notificationEvent);
		}
	}

	public override string GetStatsDescriptionTextForCouncilScreen()
	{
		return "• Unlocks Noble Quests\n• Earn Bonus Rep\n• Earn More Gold From Missions";
	}

	/// <summary>
	/// The house is saved by its unique ID and the city by its name, with an empty string meaning
	/// none. LoadData reads them back in the same order and looks them up by those keys.
	/// </summary>
	public override void SaveData(ES2Writer writer)
	{
		base.SaveData(writer);
		writer.Write(mFactionRepGainBonus);
		writer.Write((HouseWorkingWith != null) ? HouseWorkingWith.UNIQUE_ID.ToString() : string.Empty);
		writer.Write((CityWorkingWith != null) ? CityWorkingWith.CityName : string.Empty);
		writer.Write(mGoldQuestBonusRate);
		writer.Write(DiplomaticSkills);
		writer.Write(NextReputationDayCheck);
	}

	public override void LoadData(ES2Reader reader)
	{
		base.LoadData(reader);
		mFactionRepGainBonus = reader.Read<float>();
		string id = reader.Read<string>();
		HouseWorkingWith = ((!(id == string.Empty)) ? SimHouseDataManager.Instance.Houses[new ShortGuid(id)] : null);
		id = reader.Read<string>();
		CityWorkingWith = ((!(id == string.Empty)) ? RealmSimManager.Instance.CitiesDictionary[id] : null);
		mGoldQuestBonusRate = reader.Read<float>();
		DiplomaticSkills = reader.Read<int>();
		NextReputationDayCheck = reader.Read<int>();
	}
}
