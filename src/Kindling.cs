/*
 * Kindling options; IncreaseIntensityBy5, with value zero, is the only member.
 */
using UnityEngine;

public enum Kindling
{
	IncreaseIntensityBy5,
}
