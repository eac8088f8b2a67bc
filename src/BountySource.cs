/// <summary>
/// Five bounty origins; OTHER, the last, has the value 4.
/// </summary>
public enum BountySource
{
	INDIVIDUAL,
	REALM,
	RELIGION,
	MERCHANT,
	OTHER
}
