/// <summary>
/// Four importance levels numbered zero to three, LOW through TOP, in declared order.
/// </summary>
public enum HistoricalImportance
{
	LOW,
	MEDIUM,
	HIGH,
	TOP
}
