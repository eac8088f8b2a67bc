using UnityEngine;

/// <summary>
/// Count is 4 here, after four events; new events go before it.
/// </summary>
public enum MinorWorldEventEnum
{
	BlightedAttack,
	VoidBreach,
	BanditRaid,
	Flood,
	Count //count is not an actual world event, just used for counting total world events for the world story
}
