/*
 * Names four succession rules for a house, numbered zero to three in declared order.
 */
using UnityEngine;

public enum HouseSuccessionRules
{
	Primogeniture,
	AbsolutePrimogeniture,
	Elective,
	Appointed
}
