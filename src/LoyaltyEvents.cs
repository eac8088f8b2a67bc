/*
 * Six loyalty event kinds, from QuestComplete to Recruited, numbered in declared order.
 */
using UnityEngine;

public enum LoyaltyEvents
{
	QuestComplete,
	QuestFailed,
	NotPayingEmployees,
	ContractUpdated,
	UniqueScriptedEvent,
	Recruited
}
