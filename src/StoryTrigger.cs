/// <summary>
/// Records which story trigger fired and the world day it fired, plus three untyped slots for extra
/// data.
/// </summary>
class StoryTrigger
{
    public StoryTrigger(StoryTriggerEnum id)
    {
        this.TriggerId = id;
        this.DateOccured = WorldInfo.Instance.CurrentDaySinceStartOfTime;
    }

    public StoryTriggerEnum TriggerId { get; private set; }

    public int DateOccured { get; private set; }

    public object VarA;
    public object VarB;
    public object VarC;
}
