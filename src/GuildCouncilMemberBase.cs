/*
 * Holds the state shared by every guild council seat: name, description, birth date, level and
 * monthly cost. It also provides virtual hooks for skill, task text, daily and monthly updates and
 * saving. Subclasses call the base SaveData and LoadData first, then their own fields, so the base
 * fields always come first in the stream.
 */
using UnityEngine;

public class GuildCouncilMemberBase
{
	public SexEnum Sex;

	public string FirstName = string.Empty;

	public string LastName = string.Empty;

	public string Description = string.Empty;

	public int BirthDate;

	public int CostPerMonth = 1;

	public int Level;

	public BaseClass Character;

	public string FirstLastName
	{
		get
		{
			return FirstName + " " + LastName;
		}
	}

	public virtual string GetStatsDescriptionTextForCouncilScreen()
	{
		return string.Empty;
	}

	public virtual float Skill
	{
		get
		{
			return 0f;
		}
	}

	public int GetAge()
	{
		return Mathf.RoundToInt((WorldInfo.Instance.CurrentDaySinceStartOfTime - BirthDate) / WorldInfo.DAYS_IN_YEAR);
	}

	public virtual string GetCurrentTaskInfo()
	{
		return string.Empty;
	}

	/// <summary>
	/// Returns false without charging if gold is short, so 5 gold against a cost of 8 leaves gold
	/// untouched. Otherwise the cost is deducted under the GuildCouncil origin and the method
	/// returns true.
	/// </summary>
	public virtual bool OnMonthlyUpdate()
	{
		if (GuildManager.Instance.Gold < CostPerMonth)
		{
			return false;
		}
		GuildManager.Instance.ModifyGold(-CostPerMonth, GuildManager.GoldOriginType.GuildCouncil);
		return true;
	}

	public virtual void AdvanceDay()
	{
	}

	/// <summary>
	/// Must stay in step with LoadData's read order. Character is neither written nor read here.
	/// </summary>
	public virtual void SaveData(ES2Writer writer)
	{
		writer.Write(FirstName);
		writer.Write(LastName);
		writer.Write(Description);
		writer.Write(Sex);
		writer.Write(CostPerMonth);
		writer.Write(BirthDate);
		writer.Write(Level);
	}

	public virtual void LoadData(ES2Reader reader)
	{
		FirstName = reader.Read<string>();
		LastName = reader.Read<string>();
		Description = reader.Read<string>();
		Sex = reader.Read<SexEnum>();
		CostPerMonth = reader.Read<int>();
		BirthDate = reader.Read<int>();
		Level = reader.Read<int>();
	}
}
