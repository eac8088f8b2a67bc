/// <summary>
/// Records a major world event with its start day and an end day fixed at construction from its
/// kind. IsActive compares both against the current world day.
/// </summary>
class MajorWorldEvent
{
    public MajorWorldEvent(MajorWorldEventEnum id)
    {
        this.EventId = id;
        this.DateOccured = WorldInfo.Instance.CurrentDaySinceStartOfTime;

        // A drought lasts 240 days and a plague 360. Any other kind logs an error but still gets
        // 360, so it always has an end.
        switch (this.EventId)
        {
            case MajorWorldEventEnum.Drought:
                this.DateEnded = this.DateOccured + 240;
                break;
            case MajorWorldEventEnum.Plague:
                this.DateEnded = this.DateOccured + 360;
                break;
            default:
                this.DateEnded = this.DateOccured + 360;
                UnityEngine.Debug.LogError("MajorWorldEvent " + id.ToString() + " needs a length of time set");
                break;
        }
    }

    public MajorWorldEventEnum EventId { get; private set; }

    public int DateOccured { get; private set; }

    public int DateEnded { get; private set; }

    public bool IsActive
    {
        get
        {
            // The interval is half-open: an event starting on day 100 with length 240 is active
            // through day 339 and inactive on day 340.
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
