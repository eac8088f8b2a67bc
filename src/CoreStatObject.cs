using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One of the core stats (STR, DEX, INT, CHA, CON, WIS); its value is stored, not derived. Like the
/// sub stats, the calculated value takes off what the character's injuries cost.
/// </summary>
public class CoreStatObject : CharacterStatObject
{
	private static InjuryEffectEnum[] InjuryEnumList = new InjuryEffectEnum[] {InjuryEffectEnum.CoreStatReduction,
		InjuryEffectEnum.AllCoreStatsReduction, InjuryEffectEnum.CoreStatPercReduction, InjuryEffectEnum.CoreStatReductionAfterRoundsOfCombat};

	public CharacterEnums.CharacterStats StatEnum { get; private set; }

	public CoreStatObject(int maxStat, string name, string shortName, BaseClass c, CharacterEnums.CharacterStats enumName) :
		base(maxStat, name, shortName, c)
	{
		StatEnum = enumName;
	}

	public override int CalculatedValue
	{
		get
		{
			int val = base.CalculatedValue;

			List<InjuryEffectReasonObject> injuryResults = InjuriesManager.Instance.HandleLogic(InjuryEnumList, mCharacter);
			for (int i = 0; i < injuryResults.Count; i++)
			{
				InjuryEffectJsonObject effect = injuryResults[i].InjuryEffect;
				switch (effect.TypeEnum)
				{
					case InjuryEffectEnum.AllCoreStatsReduction:
						val -= (int)effect.Amount;
						break;
					case InjuryEffectEnum.CoreStatReduction:
						// Matched by the enum's name, so the effect's Attribute spells it exactly
						// (e.g. "STR").
						if (StatEnum.ToString() == effect.Attribute)
						{
							val -= (int)effect.Amount;
						}
						break;
					case InjuryEffectEnum.CoreStatPercReduction:
						if (StatEnum.ToString() == effect.Attribute)
						{
							val -= (int)(val * effect.Amount);
						}
						break;
					case InjuryEffectEnum.CoreStatReductionAfterRoundsOfCombat:
						if (StatEnum.ToString() == effect.Attribute)
						{
							// Amount per SecondaryAmount rounds of combat, capped at TertiaryAmount.
							float scale = mCharacter.CurrentCombatRound / effect.SecondaryAmount;
							val -= (int)Mathf.Min(effect.TertiaryAmount, ((int)effect.Amount * (int)Mathf.Floor(scale)));
						}
						break;
				}
			}

			return mHasMin ? Mathf.Max(0, val) : val;
		}
	}

	public override void SaveData(ES2Writer writer)
	{
		base.SaveData(writer);
		writer.Write(StatEnum);
	}

	public override void LoadData(ES2Reader reader)
	{
		base.LoadData(reader);
		StatEnum = reader.Read<CharacterEnums.CharacterStats>();
	}
}
