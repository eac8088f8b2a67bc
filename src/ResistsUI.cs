/*
 * Holds inspector-assigned legacy UI Text fields, one for each damage and status type.
 * UpdateTextfields reads the currently active character from PartyManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResistsUI : MonoBehaviour
{
  public Text mStrikingValue;
  public Text mPiercingValue;
  public Text mHolyValue;
  public Text mDarkValue;
  public Text mNatureValue;
  public Text mLightningValue;
  public Text mFireValue;
  public Text mFrostValue;
  public Text mForceValue;
  public Text mBleedValue;
  public Text mPoisonValue;
  public Text mCharmValue;
  public Text mStunValue;
  public Text mSleepValue;
  public Text mFreezeValue;
  public Text mBurnValue;
  public Text mSilenceValue;
  public Text mBlindValue;
  public Text mRestrainValue;
  public Text mFearValue;

  public void UpdateTextfields()
  {
    BaseClass character = PartyManager.Instance.GetCurrentlyActiveCharacter();
  }
}
