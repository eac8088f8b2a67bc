/*
 * Copies the active party character's details into a set of UI text fields on each UpdateData
 * call. Descriptive fields are upper-cased with the invariant culture, core and sub stats show
 * their base values, and loyalty gets an explicit plus sign when it is not negative. The character
 * is fetched again on every call, so the panel shows whichever character is active at that moment.
 */
using System;
using UnityEngine;

using UnityEngine.UI;


public class CharacterInformationUI : MonoBehaviour
{
	
	public Text			mClassValue;
	public Text			mAgeValue;
	public Text			mRaceValue;
	public Text			mGenderValue;
	public Text			mLevelValue;
	public Text			mRankValue;
	public Text			mDamageTypeValue;
	public Text			mStrValue;
	public Text			mDexValue;
	public Text			mConValue;
	public Text			mChaValue;
	public Text			mWisValue;
	public Text			mIntValue;
	public Text			mHealthValue;
	public Text			mSpiritValue;
	public Text			mAttackPowerValue;
	public Text			mPerceptionValue;
	public Text			mSpeedValue;
	public Text			mDefenseValue;
	public Text			mAccuracyValue;
	public Text			mCritValue;
	public Text			mTemperValue;
	public Text			mLoyaltyValue;
	public Text			mAlignmentValue;
	public void UpdateData()
	{
		BaseClass character = PartyManager.Instance.GetCurrentlyActiveCharacter();

		// ToUpperInvariant produces the same capitals whatever the player's culture setting is.
		mClassValue.text = character.ClassName.ToUpperInvariant();
		mAgeValue.text = character.CharacterInfo.GetAge().ToString().ToUpperInvariant();
		mRaceValue.text = character.CharacterInfo.Race.ToString().ToUpperInvariant();
		mGenderValue.text = character.CharacterInfo.SexString.ToUpperInvariant();
		mLevelValue.text = character.CurrentCharacterLevel.ToString().ToUpperInvariant();
		mRankValue.text = character.Rank.RankLabel.ToUpperInvariant();
		// Stat numbers skip upper-casing because digits have no case.
		mStrValue.text = character.GetCoreStat( CharacterEnums.CharacterStats.STR ).BaseValue.ToString();
		mDexValue.text = character.GetCoreStat( CharacterEnums.CharacterStats.DEX ).BaseValue.ToString();
		mConValue.text = character.GetCoreStat( CharacterEnums.CharacterStats.CON ).BaseValue.ToString();
		mChaValue.text = character.GetCoreStat( CharacterEnums.CharacterStats.CHA ).BaseValue.ToString();
		mWisValue.text = character.GetCoreStat( CharacterEnums.CharacterStats.WIS ).BaseValue.ToString();
		mIntValue.text = character.GetCoreStat( CharacterEnums.CharacterStats.INT ).BaseValue.ToString();
		mHealthValue.text = character.GetSubStat( CharacterEnums.CharacterSubStats.HP ).BaseValue.ToString();
		mSpiritValue.text = character.GetSubStat( CharacterEnums.CharacterSubStats.SPIRIT ).BaseValue.ToString();
		mAttackPowerValue.text = character.GetSubStat( CharacterEnums.CharacterSubStats.ATK ).BaseValue.ToString();
		mPerceptionValue.text = character.GetSubStat( CharacterEnums.CharacterSubStats.PER ).BaseValue.ToString();
		mSpeedValue.text = character.GetSubStat( CharacterEnums.CharacterSubStats.SPD ).BaseValue.ToString();
		mDefenseValue.text = character.GetSubStat( CharacterEnums.CharacterSubStats.DEF ).BaseValue.ToString();
		mAccuracyValue.text = character.GetSubStat( CharacterEnums.CharacterSubStats.ACCURACY ).BaseValue.ToString();
		mTemperValue.text = character.GetTempermentString();
		// Zero and positive loyalty get a leading plus, e.g. 5 shows +5 and 0 shows +0; negative
		// values keep their own minus, e.g. -3.
		mLoyaltyValue.text = character.Loyalty >= 0 ? "+" + character.Loyalty.ToString() : character.Loyalty.ToString();
		

	}
}
