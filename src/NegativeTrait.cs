/*
 * Negative traits; COUNT follows the last trait, so its value is three.
 */
using UnityEngine;

public enum NegativeTrait
{	
	FEARFUL,
	CRYBABY,
	BROKEN,
	COUNT
}
