using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One stat of a character: a stored base value capped by MaxStat, and the value after its stat
/// mods (CalculatedValue). Core and sub stats derive from this.
/// </summary>
public class CharacterStatObject
{
	/// <summary>
	/// Localization terms of the six core stats, in CharacterEnums.CharacterStats order.
	/// </summary>
	public static string[] CoreStatName = new string[]
	{
		"tio_AttributeStrength",
		"tio_AttributeDexterity",
		"tio_AttributeIntelligence",
		"tio_AttributeCharisma",
		"tio_AttributeConstitution",
		"tio_AttributeWisdom"
	};
	public static string[] CoreStatNameShort = new string[]
	{
		"tio_AttributeShortSTR",
		"tio_AttributeShortDEX",
		"tio_AttributeShortINT",
		"tio_AttributeShortCHA",
		"tio_AttributeShortCON",
		"tio_AttributeShortWIS"
	};
	/// <summary>
	/// Localization terms of the 13 sub stats, in CharacterEnums.CharacterSubStats order.
	/// </summary>
	public static string[] SubStatName = new string[]
	{
		"tio_AttributeHealth",
		"tio_AttributeAtkPwr",
		"tio_AttributeDefense",
		"tio_AttributeEvasion",
		"tio_AttributeAccuracy",
		"tio_AttributeCritChance",
		"tio_AttributeCritDmg",
		"tio_AttributeSpeed",
		"tio_AttributePerception",
		"tio_AttributeSpirit",
		"tio_AttributeFocus",
		"tio_AttributeMovement",
		"tio_AttributeSprint"
	};
	public static string[] SubStatNameShort = new string[]
	{
		"tio_AttributeShortHP",
		"tio_AttributeShortATK",
		"tio_AttributeShortDEF",
		"tio_AttributeShortEVA",
		"tio_AttributeShortACC",
		"tio_AttributeShortCRIT",
		"tio_AttributeShortCDMG",
		"tio_AttributeShortSPD",
		"tio_AttributeShortPER",
		"tio_AttributeShortSPR",
		"tio_AttributeShortFOC",
		"tio_AttributeShortMOV",
		"tio_AttributeShortSPRT"
	};

	public string Name { get; protected set; }
	public string ShortName { get; protected set; }
	public int MaxStat { get; set; }
	public List<StatMod> StatMods = new List<StatMod>();

	protected BaseClass mCharacter;
	/// <summary>
	/// When set, the calculated value never drops below 0.
	/// </summary>
	protected bool mHasMin = true;
	private int mBaseValue;

	public CharacterStatObject(int maxStat, string name, string shortName, BaseClass c)
	{
		MaxStat = maxStat;
		mBaseValue = maxStat;
		Name = name;
		ShortName = shortName;
		mCharacter = c;
	}

	public virtual int BaseValue
	{
		get { return mBaseValue; }
		set { mBaseValue = value; }
	}

	/// <summary>
	/// The base value with the percent mods, then the flat mods added: 20 with +50% and +2 gives 32.
	/// </summary>
	public virtual int CalculatedValue
	{
		get
		{
			float val = BaseValue;
			float percAmount = StatMods.Sum(s => s.ModPercentAmount);
			float numAmount = StatMods.Sum(s => s.ModNumAmount);
			val += val * percAmount;
			val += numAmount;

			int result = Mathf.RoundToInt(val);
			if (mHasMin)
			{
				result = Mathf.Max(0, result);
			}
			return result;
		}
	}

	/// <summary>
	/// The base value as a fraction of the max, e.g. 30 of 120 HP gives 0.25.
	/// </summary>
	public float Percent
	{
		get
		{
			if (MaxStat == 0)
			{
				return 0f;
			}
			return (float)BaseValue / (float)MaxStat;
		}
	}

	/// <summary>
	/// Sets the max first, then the value, so a stat that caps writes at its max starts full.
	/// </summary>
	public void SetStartingValue(int value)
	{
		MaxStat = value;
		BaseValue = value;
	}

	/// <summary>
	/// A combat round has passed: every stat mod loses a round, and those run out are dropped.
	/// </summary>
	public void NextRound()
	{
		for (int i = StatMods.Count - 1; i >= 0; i--)
		{
			StatMods[i].RoundsLeft--;
			if (StatMods[i].RoundsLeft <= 0)
			{
				StatMods.RemoveAt(i);
			}
		}
	}

	public virtual void SaveData(ES2Writer writer)
	{
		// The write order here must match the read order in LoadData.
		writer.Write(MaxStat);
		writer.Write(mBaseValue);
	}

	public virtual void LoadData(ES2Reader reader)
	{
		MaxStat = reader.Read<int>();
		mBaseValue = reader.Read<int>();
	}
}
