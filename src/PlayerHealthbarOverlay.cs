/*
 * Spawns floating status, damage and crit texts above a character's head. AddStatusText packs its
 * arguments into a StatusTextObject, and _ShowText at once moves the overlay to the head's screen
 * position, or hides it through alpha when the character has no stage object. It then picks a
 * prefab by effect type and configures the spawned StatusText. mLastTextShown and
 * mCurrentAnimLength record when the last text started and how long it runs, and
 * ForceAdvanceToNextStatusText zeroes that start time.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatusTextObject
{
    public float mLife;
    public float mSpeed;
    public string mText;
    public StatusEffectType mType;
    public ResistType mResistType;
    /// <summary>
    /// A value of -1 means the next text waits for the full life of this one.
    /// </summary>
    public float mContinueToNextTime = -1;
}

public class PlayerHealthbarOverlay : MonoBehaviour
{
    private BaseClass mCharacter;
    private RectTransform mBuffs;
    private RectTransform mDebuffs;
    private float mLastTextShown = 0;
    private List<string> mBuffsList = new List<string>();
    private float mCurrentAnimLength = 1.5f;
    private float mContinueEarlyTime = -1;

    private void Start()
    {
        mBuffs = transform.Find("Container/Buffs").GetComponent<RectTransform>();
        mDebuffs = transform.Find("Container/Debuffs").GetComponent<RectTransform>();
    }

    public void SetCharacter(BaseClass character)
    {
        mCharacter = character;
    }

    public BaseClass GetCharacter()
    {
        return mCharacter;
    }

    public void AddStatusText(string text, StatusEffectType type, ResistType resistType)
    {
        // Default speed 10 and life 2.
        AddStatusText(text, 10f, 2f, type, resistType);
    }

    public void AddStatusText(string text, float speed, float life, StatusEffectType type, ResistType resistType)
    {
        var obj = new StatusTextObject();
        obj.mSpeed = speed;
        obj.mLife = life;
        obj.mText = text;
        obj.mType = type;
        obj.mResistType = resistType;

        _ShowText(obj);
    }

    public void ForceAdvanceToNextStatusText()
    {
        mLastTextShown = 0;
    }

    public void _ShowText(StatusTextObject statusObj)
    {
        if (mCharacter != null && mCharacter.StageObject.GetStageObject() != null)
        {
            transform.position = Utility.GetScreenPositionFromWorldPosition(mCharacter.StageObject.GetHeadOfCharacterWorldPos());
            GetComponent<CanvasGroup>().alpha = 1;
        }
        else
        {
            GetComponent<CanvasGroup>().alpha = 0;
        }

        string prefabLocation = string.Empty;
        // Positive, negative and normal effects share one prefab; a type with no case leaves the
        // path empty.
        switch (statusObj.mType)
        {
            case StatusEffectType.POSITIVE:
            case StatusEffectType.NEGATIVE:
            case StatusEffectType.NORMAL:
                {
                    prefabLocation = StatusText.STATUS_TEXT_PREFAB;
                    break;
                }
            case StatusEffectType.DMG_TXT:
                {
                    prefabLocation = StatusText.COMBAT_DMG_TEXT_PREFAB;
                    break;
                }
            case StatusEffectType.CRIT:
                {
                    prefabLocation = StatusText.CRIT_TXT_PREFAB;
                    break;
                }
        }

        var go = Instantiate(Loader.Instance.LoadAsset(prefabLocation), Vector3.zero, Quaternion.identity);
        // The "_noPause" suffix is appended to every spawned text's name.
        go.name = go.name + "_noPause";
        go.transform.SetParent(transform.Find("Container"), false);

        // The crit offset is set on the root, before the possible switch to a child below.
        if (statusObj.mType == StatusEffectType.CRIT)
        {
            go.GetComponent<StatusText>().mStartYOffset = -50;
        }

        bool IsCombatText = false;
        // When the root has no StatusText, the component sits on the first child, and that child
        // becomes the object configured from here on.
        if (go.GetComponent<StatusText>() == null)
        {
            IsCombatText = true;
            go = go.transform.GetChild(0).gameObject;
        }

        var prefix = string.Empty;
        // A resist type adds a sprite tag before the text and sets the offset to 50, replacing the
        // crit's -50 when both apply to the same object.
        if (statusObj.mResistType != ResistType.NONE)
        {
            prefix = "<sprite name=\"" + Resist.LargeIconPrefab[(int)statusObj.mResistType] + "\"/>";
            go.GetComponent<StatusText>().mStartYOffset = 50;
        }

        // The text is set only when a child named Text exists.
        if (go.transform.Find("Text") != null)
            go.GetComponent<StatusText>().SetText(prefix + statusObj.mText);

        var statusText = go.GetComponent<StatusText>();
        statusText.transform.localPosition = new Vector3(0, statusText.mStartYOffset, 0);
        statusText.SetHealthbar(this);

        statusText.mType = statusObj.mType;
        statusText.mSpeed = statusObj.mSpeed;
        statusText.mLife = statusObj.mLife;
        // With a life of 2 and mContinueToNextTime at -1 the length is 2; any other value
        // overrides it.
        mCurrentAnimLength = statusObj.mContinueToNextTime == -1 ? statusText.mLife : statusObj.mContinueToNextTime;
        mLastTextShown = Time.time;
    }
}
