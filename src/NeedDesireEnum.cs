/*
 * Four supply levels, numbered zero to three, from NEED_IMMEDIATELY to PLENTIFUL.
 */
using UnityEngine;

public enum NeedDesireEnum
{
	NEED_IMMEDIATELY,
	RUNNING_LOW,
	CONTENT,
	PLENTIFUL
}
