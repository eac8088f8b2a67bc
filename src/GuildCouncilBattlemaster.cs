/*
 * Runs the battlemaster council seat, which teaches characters new traits, removes traits from
 * them over timed jobs, and now and then offers a quest. AddCharacterLearningTrait and
 * AddCharacterRemovingTrait queue jobs up to the per-kind caps, and each job records the day it
 * finishes. AdvanceDay, run once per game day, first handles the quest schedule and then completes
 * every job whose LastDay has come. SaveData and LoadData write and read the base fields, then
 * this class's fields, in one fixed order, and saved characters are found again by their unique
 * ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GuildCouncilBattlemaster : GuildCouncilMemberBase
{
	/// <summary>
	/// Backing value for XpRate, which stores it rounded to two decimals; SaveData writes this
	/// field directly.
	/// </summary>
	private float mXpRate;

	/// <summary>
	/// Trait pool for each category that learning jobs draw from. When a learning job finishes,
	/// AdvanceDay indexes this dictionary by the job's category and picks a random entry, so that
	/// category must be present with at least one trait.
	/// </summary>
	public Dictionary<CharacterTraitCategory, List<CharacterTrait>> Traits = new Dictionary<CharacterTraitCategory, List<CharacterTrait>>();

	/// <summary>
	/// Upper limit on learning jobs running at once; AddCharacterLearningTrait ignores requests
	/// past it.
	/// </summary>
	public int TotalCharactersToTrainAtATime = 1;

	/// <summary>
	/// Upper limit on removal jobs running at once; AddCharacterRemovingTrait ignores requests past
	/// it.
	/// </summary>
	public int TotalTraitsToRemoveAtATime = 1;

	/// <summary>
	/// Shortens both learning and removal jobs by a random 1x to 2x of this value in days, and
	/// counts toward Skill.
	/// </summary>
	public int TeachingSpeed = 1;

	public int RemovingSpeed = 1;

	public int ExtraTraitsToRevealFromRecruits;

	public int ExtraRecruitsInCities;

	/// <summary>
	/// -1 means no check is scheduled yet. The first AdvanceDay then passes the day test, skips the
	/// quest offer and only schedules a date.
	/// </summary>
	public int NextDayToCheckForQuest = -1;

	public List<CharacterLearningTraitObject> CharactersLearningTraits = new List<CharacterLearningTraitObject>();

	public List<CharacterRemovingTraitObject> CharactersRemovingTraits = new List<CharacterRemovingTraitObject>();

	/// <summary>
	/// Setting 0.456 stores 0.46.
	/// </summary>
	public float XpRate
	{
		get
		{
			return mXpRate;
		}
		set
		{
			mXpRate = (float)Math.Round(value, 2);
		}
	}

	/// <summary>
	/// Average-style rating from both speeds: TeachingSpeed 3 and RemovingSpeed 5 give (3 + 5) / 20
	/// = 0.4.
	/// </summary>
	public override float Skill
	{
		get
		{
			return (float)Math.Round(((float)TeachingSpeed + (float)RemovingSpeed) / 20f, 2);
		}
	}

	/// <summary>
	/// Only charges the monthly cost through the base; returns false if the guild could not pay.
	/// </summary>
	public override bool OnMonthlyUpdate()
	{
		return base.OnMonthlyUpdate();
	}

	/// <summary>
	/// The integer Random.Range excludes its upper bound, so the roll is 45 to 69. At Level 2 the
	/// next check falls 57 to 81 days from today (20 + 45 - 8 to 20 + 69 - 8).
	/// </summary>
	public void SetNextQuestCheckDay()
	{
		NextDayToCheckForQuest = WorldInfo.Instance.CurrentDaySinceStartOfTime + 20 + (UnityEngine.Random.Range(45, 70) - Level * 4);
	}

	public override void AdvanceDay()
	{
		base.AdvanceDay();
		int currentDaySinceStartOfTime = WorldInfo.Instance.CurrentDaySinceStartOfTime;
		// Also true on the very first call, when NextDayToCheckForQuest is still -1.
		if (currentDaySinceStartOfTime >= NextDayToCheckForQuest)
		{
			// A quest is offered only if a check was already scheduled and no battlemaster quest
			// is pending with the guild.
			if (NextDayToCheckForQuest != -1 && GuildManager.Instance.GetQuestsByLoc(QuestGiverLoc.Battlemaster).Count == 0)
			{
				// Copies the engine's list before picking one entry at random by ID.
				List<Quest> list = new List<Quest>(QuestEngine.Instance.GetQuestByLoc(QuestGiverLoc.Battlemaster));
				if (list.Count > 0)
				{
					GuildManager.Instance.AddPendingQuest(list[UnityEngine.Random.Range(0, list.Count)].ID);
					NotificationEvent notificationEvent = new NotificationEvent(NotificationType.GuildEvent, currentDaySinceStartOfTime, "Battlemaster \"I have details on a mission I wanted to bring to your attention.\"");
					NotificationManager.Instance.AddNotification(notificationEvent);
				}
			}
			// Reschedules whether or not a quest was offered, so the checks keep running every
			// cycle.
			SetNextQuestCheckDay();
		}
		// Stepping num back after RemoveAt makes the next pass look at the element that moved into
		// the freed slot, so no job is skipped.
		for (int num = 0; num < CharactersLearningTraits.Count; num++)
		{
			if (currentDaySinceStartOfTime >= CharactersLearningTraits[num].LastDay)
			{
				// The trait is drawn at random from the job's category only when the job finishes,
				// not when it is queued.
				CharacterTrait characterTrait = Traits[CharactersLearningTraits[num].Trait][UnityEngine.Random.Range(0, Traits[CharactersLearningTraits[num].Trait].Count)];
				CharactersLearningTraits[num].Character.AddTrait(characterTrait);
				CharactersLearningTraits.RemoveAt(num--);
			}
		}
		for (int num = 0; num < CharactersRemovingTraits.Count; num++)
		{
			if (currentDaySinceStartOfTime >= CharactersRemovingTraits[num].LastDay)
			{
				CharactersRemovingTraits[num].Character.RemoveTrait(CharactersRemovingTraits[num].Trait);
				CharactersRemovingTraits.RemoveAt(num--);
			}
		}
	}

	/// <summary>
	/// A request is dropped without notice if the character already has a learning job or the cap
	/// is reached. Duration: with DefaultDaysToTeachTraits 30 and TeachingSpeed 3, the float roll 3
	/// to 6 rounds to 3 to 6, giving 24 to 27 days.
	/// </summary>
	public void AddCharacterLearningTrait(BaseClass character, CharacterTraitCategory trait)
	{
		if (!IsLearningTrait(character) && CharactersLearningTraits.Count < TotalCharactersToTrainAtATime)
		{
			CharacterLearningTraitObject characterLearningTraitObject = new CharacterLearningTraitObject();
			characterLearningTraitObject.Character = character;
			characterLearningTraitObject.Trait = trait;
			characterLearningTraitObject.StartDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
			characterLearningTraitObject.LastDay = characterLearningTraitObject.StartDay + (RealmSimManager.Instance.Variables.Data.DefaultDaysToTeachTraits - Mathf.RoundToInt(UnityEngine.Random.Range((float)TeachingSpeed, TeachingSpeed * 2f)));
			CharactersLearningTraits.Add(characterLearningTraitObject);
		}
	}

	/// <summary>
	/// Uses the same rules as learning, but with DefaultDaysToRemoveTraits as the base. The
	/// reduction here is also rolled from TeachingSpeed.
	/// </summary>
	public void AddCharacterRemovingTrait(BaseClass character, CharacterTrait trait)
	{
		if (!IsRemovingTrait(character) && CharactersRemovingTraits.Count < TotalTraitsToRemoveAtATime)
		{
			CharacterRemovingTraitObject characterRemovingTraitObject = new CharacterRemovingTraitObject();
			characterRemovingTraitObject.Character = character;
			characterRemovingTraitObject.Trait = trait;
			characterRemovingTraitObject.StartDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
			characterRemovingTraitObject.LastDay = characterRemovingTraitObject.StartDay + (RealmSimManager.Instance.Variables.Data.DefaultDaysToRemoveTraits - Mathf.RoundToInt(UnityEngine.Random.Range((float)TeachingSpeed, TeachingSpeed * 2f)));
			CharactersRemovingTraits.Add(characterRemovingTraitObject);
		}
	}

	/// <summary>
	/// Matches any queued learning job whose Character compares equal with ==.
	/// </summary>
	public bool IsLearningTrait(BaseClass character)
	{
		return CharactersLearningTraits.Find((CharacterLearningTraitObject b) => b.Character == character) != null;
	}

	public bool IsRemovingTrait(BaseClass character)
	{
		return CharactersRemovingTraits.Find((CharacterRemovingTraitObject b) => b.Character == character) != null;
	}

	/// <summary>
	/// Removal jobs take priority over learning jobs. The days shown come from the latest LastDay
	/// among all jobs of that kind, but only the first job's character is named.
	/// </summary>
	public override string GetCurrentTaskInfo()
	{
		if (CharactersRemovingTraits.Count > 0)
		{
			int lastDay = 0;
			for (int i = 0; i < CharactersRemovingTraits.Count; i++)
			{
				if (CharactersRemovingTraits[i].LastDay > lastDay)
				{
					lastDay = CharactersRemovingTraits[i].LastDay;
				}
			}
			int daysLeft = lastDay - WorldInfo.Instance.CurrentDaySinceStartOfTime;
			// The singular form is used only when exactly one day is left.
			string daysText = ((daysLeft != 1) ? (daysLeft + " days") : (daysLeft + " day"));
			return "Teaching " + CharactersRemovingTraits[0].Character.CharacterInfo.FirstLastName + " for another " + daysText;
		}
		if (CharactersLearningTraits.Count > 0)
		{
			int lastDay = 0;
			for (int j = 0; j < CharactersLearningTraits.Count; j++)
			{
				if (CharactersLearningTraits[j].LastDay > lastDay)
				{
					lastDay = CharactersLearningTraits[j].LastDay;
				}
			}
			int daysLeft = lastDay - WorldInfo.Instance.CurrentDaySinceStartOfTime;
			string daysText = ((daysLeft != 1) ? (daysLeft + " days") : (daysLeft + " day"));
			return "Working with " + CharactersLearningTraits[0].Character.CharacterInfo.FirstLastName + " for another " + daysText;
		}
		return "Ready for orders";
	}

	public override string GetStatsDescriptionTextForCouncilScreen()
	{
		return "• Characters Earn Bonus XP\n• Find More Recruits In Towns\n• Learn More Info On Recruits";
	}

	/// <summary>
	/// The write order here must match the read order in LoadData exactly. Characters are stored as
	/// their unique ID string, and the removal trait is stored as an object.
	/// </summary>
	public override void SaveData(ES2Writer writer)
	{
		base.SaveData(writer);
		writer.Write(mXpRate);
		writer.Write(Traits.Keys.Count);
		foreach (KeyValuePair<CharacterTraitCategory, List<CharacterTrait>> trait in Traits)
		{
			writer.Write(trait.Key);
			writer.Write(trait.Value);
		}
		writer.Write(TotalCharactersToTrainAtATime);
		writer.Write(TotalTraitsToRemoveAtATime);
		writer.Write(TeachingSpeed);
		writer.Write(RemovingSpeed);
		writer.Write(ExtraTraitsToRevealFromRecruits);
		writer.Write(ExtraRecruitsInCities);
		writer.Write(NextDayToCheckForQuest);
		writer.Write(CharactersLearningTraits.Count);
		for (int i = 0; i < CharactersLearningTraits.Count; i++)
		{
			writer.Write(CharactersLearningTraits[i].Character.UNIQUE_ID.ToString());
			writer.Write(CharactersLearningTraits[i].LastDay);
			writer.Write(CharactersLearningTraits[i].StartDay);
			writer.Write(CharactersLearningTraits[i].Trait);
		}
		writer.Write(CharactersRemovingTraits.Count);
		for (int j = 0; j < CharactersRemovingTraits.Count; j++)
		{
			writer.Write(CharactersRemovingTraits[j].Character.UNIQUE_ID.ToString());
			writer.Write(CharactersRemovingTraits[j].LastDay);
			writer.Write(CharactersRemovingTraits[j].StartDay);
			writer.Write(CharactersRemovingTraits[j].Trait);
		}
	}

	/// <summary>
	/// Replaces the dictionary and both job lists rather than adding to them, so loading twice does
	/// not duplicate entries.
	/// </summary>
	public override void LoadData(ES2Reader reader)
	{
		base.LoadData(reader);
		mXpRate = reader.Read<float>();
		int num = reader.Read<int>();
		Traits = new Dictionary<CharacterTraitCategory, List<CharacterTrait>>();
		for (int i = 0; i < num; i++)
		{
			CharacterTraitCategory characterTraitCategory = reader.Read<CharacterTraitCategory>();
			List<CharacterTrait> value = reader.ReadList<CharacterTrait>();
			Traits[characterTraitCategory] = value;
		}
		TotalCharactersToTrainAtATime = reader.Read<int>();
		TotalTraitsToRemoveAtATime = reader.Read<int>();
		TeachingSpeed = reader.Read<int>();
		RemovingSpeed = reader.Read<int>();
		ExtraTraitsToRevealFromRecruits = reader.Read<int>();
		ExtraRecruitsInCities = reader.Read<int>();
		NextDayToCheckForQuest = reader.Read<int>();
		num = reader.Read<int>();
		CharactersLearningTraits = new List<CharacterLearningTraitObject>();
		for (int j = 0; j < num; j++)
		{
			CharacterLearningTraitObject characterLearningTraitObject = new CharacterLearningTraitObject();
			// Rebuilds the character reference from its saved ID string through
			// RealmSimManager.FindCharacter.
			characterLearningTraitObject.Character = RealmSimManager.Instance.FindCharacter(new ShortGuid(reader.Read<string>()));
			characterLearningTraitObject.LastDay = reader.Read<int>();
			characterLearningTraitObject.StartDay = reader.Read<int>();
			characterLearningTraitObject.Trait = reader.Read<CharacterTraitCategory>();
			CharactersLearningTraits.Add(characterLearningTraitObject);
		}
		num = reader.Read<int>();
		CharactersRemovingTraits = new List<CharacterRemovingTraitObject>();
		for (int k = 0; k < num; k++)
		{
			CharacterRemovingTraitObject characterRemovingTraitObject = new CharacterRemovingTraitObject();
			characterRemovingTraitObject.Character = RealmSimManager.Instance.FindCharacter(new ShortGuid(reader.Read<string>()));
			characterRemovingTraitObject.LastDay = reader.Read<int>();
			characterRemovingTraitObject.StartDay = reader.Read<int>();
			characterRemovingTraitObject.Trait = reader.Read<CharacterTrait>();
			CharactersRemovingTraits.Add(characterRemovingTraitObject);
		}
	}
}
