/*
 * Pairs a resist type with an amount and supplies static lookups for resist types: display names
 * and icon prefab names by position, rich-text sprite tags, colors, a mapping from damage type,
 * and a percentage roll that decides whether a resist holds.
 */
using UnityEngine;

public class Resist
{
	public ResistType Type;
	public float Amount;

	public Resist(ResistType type, float amount)
	{
		Type = type;
		Amount = amount;
	}

	/// <summary>
	/// Called implicitly by TempResist's constructor, which then sets Type and Amount itself.
	/// </summary>
	public Resist()
	{
	}

	/// <summary>
	/// Name and LargeIconPrefab both hold 28 entries paired by position, such as Holy with
	/// holyDamage, so an insertion in one has to be mirrored in the other.
	/// </summary>
	public static string[] Name = new string[]
	{
		"Holy",
		"Dark",
		"Lightning",
		"Fire",
		"Frost",
		"Earth",
		"Force",
		"Slashing",
		"Piercing",
		"Crushing",
		"Bleed",
		"Poison",
		"Stun",
		"Charm",
		"Sleep",
		"Freeze",
		"Burn",
		"Silence",
		"Blind",
		"Fear",
		"Restrain",
		"Taunt",
		"Spirit",
		"Necrotic",
		"Flanked",
		"Slow",
		"Decay",
		"Overshield"
	};

	public static string[] LargeIconPrefab = new string[]
	{
		"holyDamage",
		"darkDamage",
		"lightningDamage",
		"fireDamage",
		"frostDamage",
		"earthDamage",
		"forceDamage",
		"slashingDamage",
		"piercingDamage",
		"crushingDamage",
		"bleeding",
		"poisoned",
		"stunned",
		"charmed",
		"sleeping",
		"frozen",
		"burning",
		"silenced",
		"blinded",
		"feared",
		"rooted",
		"taunted",
		string.Empty,
		string.Empty,
		"flanked",
		"slowed",
		"genericDebuff",
		"damageShield"
	};

	/// <summary>
	/// Builds a sprite tag string. Types start from a 32-size tag at 0.5em offset, while SPIRIT
	/// swaps in a 64-size tag at 1em that names spiritIcon. The closing tags are added for every
	/// type.
	/// </summary>
	public static string GetResistIconText(ResistType resist)
	{
		string text = "<voffset=0.5em><size=32><sprite name=\"";
		switch (resist)
		{
		case ResistType.SPIRIT:
			text = "<voffset=1em><size=64><sprite name=\"";
			text += "spiritIcon";
			break;
		case ResistType.PIERCING:
			text += string.Empty;
			break;
		case ResistType.SLASHING:
			text += string.Empty;
			break;
		case ResistType.FORCE:
			text += string.Empty;
			break;
		case ResistType.EARTH:
			text += string.Empty;
			break;
		case ResistType.FROST:
			text += string.Empty;
			break;
		case ResistType.FIRE:
			text += string.Empty;
			break;
		case ResistType.LIGHTNING:
			text += string.Empty;
			break;
		case ResistType.DARK:
			text += string.Empty;
			break;
		case ResistType.HOLY:
			text += string.Empty;
			break;
		case ResistType.CRUSHING:
			text += string.Empty;
			break;
		case ResistType.NECROTIC:
			text += string.Empty;
			break;
		}
		text += "\"></size></voffset>";
		return text;
	}

	/// <summary>
	/// Eleven damage resists have their own color; every other type, including status types such as
	/// STUN, falls back to the main style color.
	/// </summary>
	public static Color GetResistColor(ResistType resist)
	{
		switch (resist)
		{
		case ResistType.PIERCING:
			return Utility.HexToColor(8950839);
		case ResistType.SLASHING:
			return Utility.HexToColor(6699313);
		case ResistType.FORCE:
			return Utility.HexToColor(13360124);
		case ResistType.EARTH:
			return Utility.HexToColor(4942127);
		case ResistType.FROST:
			return Utility.HexToColor(6278628);
		case ResistType.FIRE:
			return Utility.HexToColor(14640936);
		case ResistType.LIGHTNING:
			return Utility.HexToColor(5992161);
		case ResistType.DARK:
			return Utility.HexToColor(7750272);
		case ResistType.HOLY:
			return Utility.HexToColor(16768805);
		case ResistType.CRUSHING:
			return Utility.HexToColor(13016459);
		case ResistType.NECROTIC:
			return Utility.HexToColor(6284457);
		}
		return Globals.GlobalStyles.MainColor;
	}

	/// <summary>
	/// Unlisted damage types return ResistType.TOTAL, and NONE maps to ResistType.NONE. BURN shares
	/// the FIRE resist.
	/// </summary>
	public static ResistType GetResistFromDamageType(DamageType dmgType)
	{
		switch (dmgType)
		{
		case DamageType.NONE:
			return ResistType.NONE;
		case DamageType.BLEED:
			return ResistType.BLEED;
		case DamageType.BLIND:
			return ResistType.BLIND;
		case DamageType.BURN:
			return ResistType.FIRE;
		case DamageType.CHARM:
			return ResistType.BLIND;
		case DamageType.DARK:
			return ResistType.DARK;
		case DamageType.FEAR:
			return ResistType.FEAR;
		case DamageType.FIRE:
			return ResistType.FIRE;
		case DamageType.FORCE:
			return ResistType.FORCE;
		case DamageType.FREEZE:
			return ResistType.FREEZE;
		case DamageType.FROST:
			return ResistType.FROST;
		case DamageType.HOLY:
			return ResistType.HOLY;
		case DamageType.LIGHTNING:
			return ResistType.LIGHTNING;
		case DamageType.EARTH:
			return ResistType.EARTH;
		case DamageType.PIERCING:
			return ResistType.PIERCING;
		case DamageType.POISON:
			return ResistType.POISON;
		case DamageType.RESTRAIN:
			return ResistType.RESTRAIN;
		case DamageType.SILENCE:
			return ResistType.SILENCE;
		case DamageType.SLEEP:
			return ResistType.SLEEP;
		case DamageType.SPIRIT:
			return ResistType.SPIRIT;
		case DamageType.SLASHING:
			return ResistType.SLASHING;
		case DamageType.CRUSHING:
			return ResistType.CRUSHING;
		case DamageType.STUN:
			return ResistType.STUN;
		case DamageType.TAUNT:
			return ResistType.TAUNT;
		case DamageType.NECROTIC:
			return ResistType.NECROTIC;
		case DamageType.SLOW:
			return ResistType.SLOW;
		case DamageType.DECAY:
			return ResistType.DECAY;
		case DamageType.OVERSHIELD:
			return ResistType.OVERSHIELD;
		default:
			return ResistType.TOTAL;
		}
	}

	/// <summary>
	/// Random.Range with int arguments draws 0 to 99. The resist holds when the draw beats
	/// chanceToFail minus Amount: with 60 and 20 the draw must exceed 40, so 59 of 100 draws
	/// resist. resist must not be null.
	/// </summary>
	public static bool DoesHeResist(Resist resist, int chanceToFail)
	{
		return Random.Range(0, 100) > chanceToFail - resist.Amount;
	}
}
