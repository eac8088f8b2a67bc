/// <summary>
/// Tracks one resource's current amount against a maximum and raises OnValueChanged with the old
/// and new values whenever the amount is set, added or removed. Changes can be absolute or
/// percentages of ResourceMax; additions are capped at ResourceMax and removals floored at zero.
/// ResourceMinNeededPercent and DesiredPercent are fractions that set the thresholds for the need
/// level and for tradeable, desired and minimum amounts. Once DaysRunningLow passes 60 while no
/// raid day is set, a raid day is scheduled 120 days ahead.
/// </summary>
public class ResourceTracker
{
    public delegate void OnValueChangedCallback(ResourceId id, float old, float newVal);
    public event OnValueChangedCallback OnValueChanged;

    public string ResourceName;
    public float ResourceMax;
    /// <summary>
    /// Starts at -1; the ResourceCur setter does not clamp, so any value can be stored through it.
    /// </summary>
    private float CurrentAmount = -1;

    public ResourceId ResourceId;
    public float DesiredPercent = 0.75f;
    public float ResourceMinNeededPercent = 0.10f;

    private int _daysRunningLow = 0;
    public CityDetails RaidTarget;

    public ResourceTracker() { }

    public float ResourceCur
    {
        get { return CurrentAmount; }
        set
        {
            float old = CurrentAmount;
            CurrentAmount = value;
            if(OnValueChanged != null)
                OnValueChanged(ResourceId, old, value);
        }
    }

    public float CurPercent
    {
        // Returns a 0 to 100 scale, for example 30 of 200 gives 15; a ResourceMax of zero yields
        // infinity or NaN.
        get { return ResourceCur / ResourceMax * 100; }
    }

    public void RemovePercent(float amount)
    {
        // amount is in percentage points: with ResourceMax 200, removing 10 takes away 20.
        float amountFromPercent = ResourceMax / 100 * amount;
        RemoveResource(amountFromPercent);
    }

    public void AddPercent(float amount)
    {
        float amountFromValue = ResourceMax / 100 * amount;
        AddResource(amountFromValue);
    }

    public int NextDayOfRaid
    {
        get;
        set;
    }

    public int DaysRunningLow
    {
        get { return _daysRunningLow; }
        set
        {
            _daysRunningLow = value;
            // A raid is scheduled only when NextDayOfRaid is 0, and the low-day counter restarts.
            if(NextDayOfRaid == 0 && _daysRunningLow > 60)
            {
                _daysRunningLow = 0;
                NextDayOfRaid = WorldInfo.Instance.CurrentDaySinceStartOfTime + 120;
            }
        }
    }

    public NeedDesireEnum HowBadlyDoWeNeedThis()
    {
        // With ResourceMinNeededPercent 0.10: up to 10% is NEED_IMMEDIATELY, up to 25%
        // RUNNING_LOW, up to 75% (DesiredPercent) CONTENT, and anything above is PLENTIFUL.
        if (CurPercent <= ResourceMinNeededPercent * 100)
            return NeedDesireEnum.NEED_IMMEDIATELY;
        if (CurPercent <= ResourceMinNeededPercent * 2.5f * 100)
            return NeedDesireEnum.RUNNING_LOW;
        if (CurPercent <= DesiredPercent * 100)
            return NeedDesireEnum.CONTENT;
        else
            return NeedDesireEnum.PLENTIFUL;
    }

    public float GetTradeableAmount(float priceMulti)
    {
        float desired = DesiredPercent;
        // Offer more of the resource if the cost multi is high
        if (priceMulti >= 4)
            desired = .5f;
        else if (priceMulti >= 3)
            desired = .6f;
        else if(priceMulti >= 2)
            desired = .65f;

        // Surplus above the retained fraction: max 100, current 80 and multiplier 1 keep 75 and
        // give 5.
        float amount = ResourceCur - ResourceMax * desired;
        // Any positive surplus is raised to at least 5, so a surplus of 1 still returns 5; a
        // deficit returns 0.
        float min = amount > 0 ? 5 : 0;
        return UnityEngine.Mathf.Max(min, amount);
    }

    public float GetAmountDesired()
    {
        // Positive when below the desired level, negative when above it.
        return ResourceMax * DesiredPercent - ResourceCur;
    }

    public float GetMinAmountNeeded()
    {
        return ResourceMax * ResourceMinNeededPercent - ResourceCur;
    }

    /// <summary>
    /// The backing field is set directly, so listeners get the change once here.
    /// </summary>
    public bool AddResource(float amount)
    {
        var old = ResourceCur;
        // Capped at ResourceMax, so the method returns true once the resource is full.
        CurrentAmount = UnityEngine.Mathf.Min(ResourceMax, ResourceCur + amount);
        if (OnValueChanged != null)
            OnValueChanged(ResourceId, old, ResourceCur);
        return ResourceMax == ResourceCur;
    }

    public bool RemoveResource(float amount)
    {
        var old = ResourceCur;
        // Floored at zero; the method returns true when the resource is empty.
        CurrentAmount = UnityEngine.Mathf.Max(0, ResourceCur - amount);
        if (OnValueChanged != null)
            OnValueChanged(ResourceId, old, ResourceCur);
        return ResourceCur == 0;
    }
}
