using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Popup for a council task on one guild member: the player picks a member of the roster and then,
/// by Styling, a trait category for the battlemaster to teach or one of the member's personality
/// traits to remove. Confirming sends the member and the pick (the category or trait as an int)
/// through EventManager's character-info confirmation and closes the popup.
/// </summary>
public class CharacterInfoPop : MonoBehaviour
{
    public CharacterInfoPopStyle Styling;

    [SerializeField]
    private TextMeshProUGUI CharacterText;

    [SerializeField]
    private TextMeshProUGUI OptionText;

    private IList<BaseClass> mRoster = new List<BaseClass>();
    private int mCharacterIndex;
    private List<int> mOptions = new List<int>();
    private int mOptionIndex;

    public BaseClass SelectedCharacter
    {
        get { return mCharacterIndex < mRoster.Count ? mRoster[mCharacterIndex] : null; }
    }

    public void Init()
    {
        mRoster = GuildManager.Instance.GetRoster(false);
        mCharacterIndex = 0;
        UpdateOptions();
    }

    public void OnNextCharacter()
    {
        if (mRoster.Count > 0)
        {
            mCharacterIndex = (mCharacterIndex + 1) % mRoster.Count;
            UpdateOptions();
        }
    }

    public void OnNextOption()
    {
        if (mOptions.Count > 0)
        {
            mOptionIndex = (mOptionIndex + 1) % mOptions.Count;
            UpdateTexts();
        }
    }

    public void OnConfirm()
    {
        if (SelectedCharacter != null && mOptions.Count > 0)
        {
            EventManager.Instance.TriggerCharacterInfoConfirmation(SelectedCharacter, mOptions[mOptionIndex]);
        }
        Destroy(gameObject);
    }

    public void OnCancel()
    {
        Destroy(gameObject);
    }

    private void UpdateOptions()
    {
        mOptions.Clear();
        mOptionIndex = 0;
        switch (Styling)
        {
            case CharacterInfoPopStyle.SelectTraitCategory:
                foreach (CharacterTraitCategory category in Enum.GetValues(typeof(CharacterTraitCategory)))
                {
                    mOptions.Add((int)category);
                }
                break;
            case CharacterInfoPopStyle.RemoveTrait:
                if (SelectedCharacter != null)
                {
                    foreach (CharacterTrait trait in SelectedCharacter.GetPersonalityTraits())
                    {
                        mOptions.Add((int)trait);
                    }
                }
                break;
        }
        UpdateTexts();
    }

    private void UpdateTexts()
    {
        if (CharacterText != null)
        {
            CharacterText.SetText(SelectedCharacter == null ? string.Empty : SelectedCharacter.CharacterInfo.FirstLastName);
        }
        if (OptionText != null)
        {
            string option = string.Empty;
            if (mOptions.Count > 0)
            {
                option = Styling == CharacterInfoPopStyle.SelectTraitCategory
                    ? ((CharacterTraitCategory)mOptions[mOptionIndex]).ToString()
                    : ((CharacterTrait)mOptions[mOptionIndex]).ToString();
            }
            OptionText.SetText(option);
        }
    }
}
