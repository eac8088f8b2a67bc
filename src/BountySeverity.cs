/// <summary>
/// Four bounty levels numbered 0 to 3, from LIGHT up to SEVERE.
/// </summary>
public enum BountySeverity
{
	LIGHT,
	MEDIUM,
	HIGH,
	SEVERE
}
