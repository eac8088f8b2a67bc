/// <summary>
/// Records a minor world event that lasts 120 days from its creation day. IsActive compares the
/// current world day against that window.
/// </summary>
class MinorWorldEvent
{
    public MinorWorldEvent(MinorWorldEventEnum id)
    {
        this.EventId = id;
        this.DateOccured = WorldInfo.Instance.CurrentDaySinceStartOfTime;


        // All four listed kinds share 120 days. Unlisted kinds log an error and receive the same
        // length anyway.
        switch (this.EventId)
        {
            case MinorWorldEventEnum.BlightedAttack:
            case MinorWorldEventEnum.VoidBreach:
            case MinorWorldEventEnum.BanditRaid:
            case MinorWorldEventEnum.Flood:
                this.DateEnded = this.DateOccured + 120;
                break;
            default:
                this.DateEnded = this.DateOccured + 120;
                UnityEngine.Debug.LogError("MinorWorldEvent " + id.ToString() + " needs a length of time set");
                break;
        }

    }

    public MinorWorldEventEnum EventId { get; private set; }

    public int DateOccured { get; private set; }

    public int DateEnded { get; private set; }

    public bool IsActive
    {
        get
        {
            // The end day is excluded: starting on day 10, the event is active through day 129.
            return WorldInfo.Instance.CurrentDaySinceStartOfTime >= this.DateOccured && WorldInfo.Instance.CurrentDaySinceStartOfTime < this.DateEnded;
        }
    }

    public object VarA;
    public object VarB;
    public object VarC;

    public void AdvanceDay()
    {
    }
}
