/*
 * Tracks one party's reputation with the guild, kept between -100 and 100, and maps it to a
 * relationship status and label.
 */
using UnityEngine;

public class GuildReputation
{
	private float _reputation;

	public int DayOfLastAssistance;

	public float Reputation
	{
		get
		{
			return _reputation;
		}
		// Assigning adds the value to the current reputation and then clamps it. At 95, assigning
		// 10 gives 100, and assigning 0 changes nothing.
		set
		{
			_reputation = Mathf.Min(100f, Mathf.Max(-100f, _reputation + value));
		}
	}

	public string GetStatusString()
	{
		switch (Status)
		{
		case RelationshipStatus.ENEMIES:
			return "Enemies";
		case RelationshipStatus.FRIENDS:
			return "Friendly";
		case RelationshipStatus.GREAT_FRIENDS:
			return "Great Allies";
		case RelationshipStatus.NEUTRAL:
			return "Neutral";
		default:
			return "Neutral";
		}
	}

	/// <summary>
	/// The bands are: below -11 means enemies, -11 up to 11 means neutral, 11 up to 50 means
	/// friends, and 50 or more means great friends. Exactly -11 counts as neutral.
	/// </summary>
	public RelationshipStatus Status
	{
		get
		{
			if (Reputation < -11f)
			{
				return RelationshipStatus.ENEMIES;
			}
			if (Reputation < 11f)
			{
				return RelationshipStatus.NEUTRAL;
			}
			if (Reputation < 50f)
			{
				return RelationshipStatus.FRIENDS;
			}
			return RelationshipStatus.GREAT_FRIENDS;
		}
	}
}
