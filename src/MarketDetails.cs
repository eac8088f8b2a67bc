/// <summary>
/// Market record with four level counters. A hire releases the worker marked in WorkerToReplace by
/// setting its job to NONE and clearing the mark; the new worker isn't stored, and AdvanceDay does
/// nothing.
/// </summary>
class MarketDetails : GuildBuildingBaseDetails
{
    public MarketDetails()
    {
        ConnectionsLevel = 0;
        HagglingLevel = 0;
        ProfiteeringLevel = 0;
        MerchantsLevel = 0;
    }

    public Worker WorkerToReplace {get; set; }

    public int ConnectionsLevel { get; set; }

    public int HagglingLevel { get; set; }

    public int ProfiteeringLevel { get; set; }

    public int MerchantsLevel { get; set; }
    

    public void AdvanceDay()
    {
    }

    public override void NewEmployeeHired(ref Worker worker, JobEnum job)
    {
        if (WorkerToReplace != null)
        {
            WorkerToReplace.CurrentJob = JobEnum.NONE;
            WorkerToReplace = null;
        }
    }
}
