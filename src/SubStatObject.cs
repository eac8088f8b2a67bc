/*
 * Computes a character's derived combat sub-stat. HP, SPD, SPIRIT, MOV, SPRINT and FOCUS keep a
 * stored value capped at MaxStat. The other sub-stats are recomputed from the character's current
 * core stats on every BaseValue read. CalculatedValue takes the base class's result and subtracts
 * injury penalties fetched from InjuriesManager for this character. Penalties are matched either
 * by effect type or by comparing the stat's enum name with the injury's Attribute string. SaveData
 * and LoadData persist the stored value and the enum after the base data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The reverse(closer to -infinity) is also true, 0 is the highest you can go and -infinity is the worst score
/// </summary>
public class SubStatObject : CharacterStatObject {
	/// <summary>
	/// Effect types passed to InjuriesManager, so only these kinds of injury reach CalculatedValue.
	/// </summary>
	private static InjuryEffectEnum[] InjuryEnumList = new InjuryEffectEnum[] {InjuryEffectEnum.SubStatPercReduction,
		InjuryEffectEnum.SubStatReduction, InjuryEffectEnum.SubStatReductionAfterRoundsOfCombat, InjuryEffectEnum.CritChanceReduced, InjuryEffectEnum.CritDamageReduced};

	public CharacterEnums.CharacterSubStats StatEnum { get; private set; }

	/// <summary>
	/// Backing value for the six settable sub-stats; the derived ones ignore it.
	/// </summary>
	private int mValue;

	public SubStatObject(int maxStat, string name, string shortName, BaseClass c, CharacterEnums.CharacterSubStats enumName) :
		base(maxStat, name, shortName, c) {
		// Of all sub-stats, only ACCURACY clears mHasMin from the base class.
		if (enumName == CharacterEnums.CharacterSubStats.ACCURACY) {
			mHasMin = false;
		}

		StatEnum = enumName;
	}

	public override int BaseValue {
		get {
			return GetValueFromCoreStats();
		}
		// Setting a derived sub-stat only logs a warning and leaves state unchanged. A stored
		// value above MaxStat is clamped: with MaxStat 100, setting 120 stores 100.
		set {
			switch (StatEnum) {
			case CharacterEnums.CharacterSubStats.HP:
			case CharacterEnums.CharacterSubStats.SPD:
			case CharacterEnums.CharacterSubStats.SPIRIT:
			case CharacterEnums.CharacterSubStats.MOV:
			case CharacterEnums.CharacterSubStats.SPRINT:
			case CharacterEnums.CharacterSubStats.FOCUS:
				mValue = Mathf.Min(MaxStat, value);
				break;
			default:
				Debug.LogWarning("We are trying to set a BaseValue of a sub stat that cant be set because it is derived from the core stats");
				break;
			}
		}
	}

	private int GetValueFromCoreStats() {
		int val;

		switch (StatEnum) {
		case CharacterEnums.CharacterSubStats.HP:
		case CharacterEnums.CharacterSubStats.SPD:
		case CharacterEnums.CharacterSubStats.SPIRIT:
		case CharacterEnums.CharacterSubStats.MOV:
		case CharacterEnums.CharacterSubStats.SPRINT:
		case CharacterEnums.CharacterSubStats.FOCUS:
			return mValue;
		case CharacterEnums.CharacterSubStats.ACCURACY:
			val = Mathf.Max(mCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.DEX), mCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.INT));

			return val;
		case CharacterEnums.CharacterSubStats.ATK:
			// Uses the core stat named by the character's weapon, times 5, so a value of 14 gives
			// 70.
			val = mCharacter.GetCurrentCoreStat(mCharacter.GetWeaponMainStat()) * 5;

			return val;
		case CharacterEnums.CharacterSubStats.CRIT_CHANCE:
			val = Mathf.Max(mCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.DEX), mCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.INT));

			return val;
		case CharacterEnums.CharacterSubStats.CRIT_DAMAGE:
			// Example: WIS 10 and STR 8 give 10, then (int)7.5 is 7, so the result is 100 + 70 =
			// 170.
			val = Mathf.Max(mCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.WIS), mCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.STR));

			val = 100 + ((int)(val * 0.75f)) * 10;

			return val;
		case CharacterEnums.CharacterSubStats.DEF:
			val = mCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.CON);

			return val;
		case CharacterEnums.CharacterSubStats.EVA:
			// Only EVA folds the stat mods into its base. With STR 12 and DEX 9 the half is 6. A
			// percent total of 0.5 adds 3 and a flat total of 2 adds 2, so the result rounds to
			// 11.
			float percAmount = StatMods.Sum(s => s.ModPercentAmount);
			float numAmount = StatMods.Sum(s => s.ModNumAmount);

			float highestCore = Mathf.Max(mCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.STR), mCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.DEX));
			highestCore *= 0.5f;

			highestCore += highestCore * percAmount;
			highestCore += numAmount;

			return Mathf.RoundToInt(highestCore);
		case CharacterEnums.CharacterSubStats.PER:
			val = mCharacter.GetCurrentCoreStat(CharacterEnums.CharacterStats.WIS);

			return val;
		default:
			Debug.LogError("Trying to get a sub stat value that isn't being calculated anywhere! This is really bad!");
			// Any sub-stat without a case returns 0 after logging an error.
			return 0;
		}
	}

	public override int CalculatedValue {
		get {
			int val = base.CalculatedValue;

			// Each returned injury is applied in turn, so several penalties can stack on one stat.
			List<InjuryEffectReasonObject> injuryResults = InjuriesManager.Instance.HandleLogic(InjuryEnumList, mCharacter);

			for (int i = 0; i < injuryResults.Count; i++) {
				switch (injuryResults[i].InjuryEffect.TypeEnum) {
				case InjuryEffectEnum.CritChanceReduced:
					if(StatEnum == CharacterEnums.CharacterSubStats.CRIT_CHANCE) {
						// Amount is a fraction scaled to points: 0.1 removes 10, and the result
						// never drops below 0.
						float realPenalty = injuryResults[i].InjuryEffect.Amount * 100;
						val = Mathf.Max(0, val - (int)realPenalty);
					}
					break;
				case InjuryEffectEnum.CritDamageReduced:
					if(StatEnum == CharacterEnums.CharacterSubStats.CRIT_DAMAGE) {
						float realPenalty = injuryResults[i].InjuryEffect.Amount * 100;
						// This penalty never takes crit damage below 100.
						val = Mathf.Max(100, val - (int)realPenalty);
					}
					break;
				case InjuryEffectEnum.SubStatReduction:
					// Matching is by exact enum name string against the injury's Attribute.
					if (StatEnum.ToString() == injuryResults[i].InjuryEffect.Attribute) {
						val -= (int)injuryResults[i].InjuryEffect.Amount;
					}
					break;
				case InjuryEffectEnum.SubStatReductionAfterRoundsOfCombat:
					if (StatEnum.ToString() == injuryResults[i].InjuryEffect.Attribute) {
						// Example: round 7 with SecondaryAmount 3 gives a floor of 2 steps. Amount
						// 2 makes 4, which TertiaryAmount 3 caps, so 3 is removed.
						float scale = mCharacter.CurrentCombatRound / injuryResults[i].InjuryEffect.SecondaryAmount;
						val -= (int)Mathf.Min(injuryResults[i].InjuryEffect.TertiaryAmount, ((int)injuryResults[i].InjuryEffect.Amount * (int)Mathf.Floor(scale)));
					}
					break;
				case InjuryEffectEnum.SubStatPercReduction:
					if (StatEnum.ToString() == injuryResults[i].InjuryEffect.Attribute) {
						// Takes a percentage of the running value, truncated: 50 with Amount 0.2
						// loses 10, leaving 40.
						float totalPenalty = val * injuryResults[i].InjuryEffect.Amount;

						val -= (int)(totalPenalty);
					}
					break;
				}
			}

			return val;
		}
	}

	public override void SaveData(ES2Writer writer) {
		base.SaveData(writer);

		// The write order must match LoadData: base data, then mValue, then StatEnum.
		writer.Write(mValue);
		writer.Write(StatEnum);
	}

	public override void LoadData(ES2Reader reader) {
		base.LoadData(reader);

		mValue = reader.Read<int>();
		StatEnum = reader.Read<CharacterEnums.CharacterSubStats>();
	}
}
