/*
 * Four injury states numbered zero to three, from ACTIVE through FINISHED_HEALING.
 */
using UnityEngine;

public enum InjuryStatus
{
	ACTIVE,
	IS_BEING_TREATED,
	GETTING_WORSE,
	FINISHED_HEALING
}
