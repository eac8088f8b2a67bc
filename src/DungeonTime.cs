using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The expedition clock of a dungeon run, shown as a meter of time pips. Moving between tiles,
/// scouting, combat rounds and timed event choices add pips. The run is split into MAX_TIERS
/// tiers of PIPS_PER_TIER pips; each time the clock reaches the next tier, the time modifier the
/// quest rolled for that tier comes in: a popup announces it and its icon then moves onto the
/// meter. Input waits while pips animate in or the popup is up.
/// </summary>
public class DungeonTime : MonoBehaviour
{
    /// <summary>
    /// Number of time modifier tiers in a run.
    /// </summary>
    public static int MAX_TIERS = 3;

    /// <summary>
    /// Pips in one tier; the run's full length is MAX_TIERS tiers (51 pips).
    /// </summary>
    public static int PIPS_PER_TIER = 17;

    /// <summary>
    /// Pips each kind of action costs per unit (per tile moved or scouted, per combat round).
    /// </summary>
    private static readonly Dictionary<TimeActionEnum, int> TimeCostPerAction = new Dictionary<TimeActionEnum, int>
    {
        { TimeActionEnum.MoveTile, 1 },
        { TimeActionEnum.Scouting, 1 },
        { TimeActionEnum.Combat, 1 },
    };

    [SerializeField]
    private GameObject Visuals;

    [SerializeField]
    private Transform PipsContainer;

    [SerializeField]
    private Transform TimeModIconContainer;

    [SerializeField]
    private GameObject NewTimeModPopPrefab;

    public GameObject TimePipPrefab;

    /// <summary>
    /// The popup announcing a new time modifier while it is up; the popup clears it when it closes.
    /// </summary>
    public NewTimeModPop TimeModPopup;

    public int CurrentTime { get; private set; }

    /// <summary>
    /// The time modifiers that have come in during this run, in order.
    /// </summary>
    public List<TimePartyModEnum> ActiveTimeMods = new List<TimePartyModEnum>();

    private int mPipsShown;
    private bool mAnimatingPips;
    private int mTiersReached;

    /// <summary>
    /// The time, in pips, that a cost of the given amount takes.
    /// </summary>
    public static int GetTimeByAmount(int amount)
    {
        return amount;
    }

    public void AdvanceTime(TimeActionEnum action)
    {
        AdvanceTime(action, 1f);
    }

    public void AdvanceTime(TimeActionEnum action, float amount)
    {
        AdvanceTimeByAmount(Mathf.RoundToInt(TimeCostPerAction[action] * amount));
    }

    public void AdvanceTimeByAmount(int amount)
    {
        if (amount <= 0)
        {
            return;
        }

        CurrentTime += GetTimeByAmount(amount);
        if (!mAnimatingPips)
        {
            StartCoroutine(AnimatePips());
        }
    }

    public bool IsBlockingInput()
    {
        return mAnimatingPips || TimeModPopup != null;
    }

    public void SetVisible(bool visible)
    {
        if (Visuals != null)
        {
            Visuals.SetActive(visible);
        }
    }

    /// <summary>
    /// Takes the icon from the closing popup onto the meter and marks the modifier active.
    /// </summary>
    public void AnimateInNewTimeMod(Transform icon, TimePartyModEnum mod)
    {
        if (!ActiveTimeMods.Contains(mod))
        {
            ActiveTimeMods.Add(mod);
        }

        if (TimeModIconContainer != null)
        {
            icon.SetParent(TimeModIconContainer, false);
            icon.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Adds one pip at a time up to CurrentTime; on reaching a tier, shows that tier's modifier
    /// and waits for its popup to close before going on.
    /// </summary>
    private IEnumerator AnimatePips()
    {
        mAnimatingPips = true;
        while (mPipsShown < CurrentTime)
        {
            ++mPipsShown;
            if (TimePipPrefab != null && PipsContainer != null)
            {
                GameObject pip = Instantiate(TimePipPrefab, PipsContainer);
                pip.transform.localPosition = new Vector3(8 * (mPipsShown - 1), 0, 0);
            }

            if (mTiersReached < MAX_TIERS && mPipsShown >= (mTiersReached + 1) * PIPS_PER_TIER)
            {
                ShowNewTimeMod(mTiersReached++);
                while (TimeModPopup != null)
                {
                    yield return null;
                }
            }

            yield return new WaitForSeconds(.15f);
        }
        mAnimatingPips = false;
    }

    private void ShowNewTimeMod(int tier)
    {
        CachedQuest quest = QuestEngine.Instance.CurrentlyActiveQuest;
        if (quest == null || tier >= quest.DungeonTimeMods.Count)
        {
            return;
        }

        TimePartyModEnum mod = quest.DungeonTimeMods[tier];
        TimePartyModifier modifier;
        if (NewTimeModPopPrefab == null || !DynamicDataManager.Instance.DungeonTimePartyMods.TryGetValue(mod, out modifier))
        {
            ActiveTimeMods.Add(mod);
            return;
        }

        GameObject popup = Instantiate(NewTimeModPopPrefab, GameObject.FindGameObjectWithTag("Canvas").transform);
        TimeModPopup = popup.GetComponent<NewTimeModPop>();
        TimeModPopup.SetTimeMod(modifier, this);
    }
}
