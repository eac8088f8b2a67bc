using UnityEngine;

/// <summary>
/// Count is 2 here; it must stay last to match the event total.
/// </summary>
public enum MajorWorldEventEnum
{
	Drought,
	Plague,
	Count //count is not an actual world event, just used for counting total world events for the world story
}
