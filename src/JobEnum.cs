using UnityEngine;

public enum JobEnum
{
	/// <summary>
	/// NONE is zero, so Count is 11 with it included: ten real jobs.
	/// </summary>
	NONE,
	Physician,
	Apothecary,
	Surgeon,
	Stablemaster,
	Armorer,
	Trader,
	Merchant,
	Weaponsmith,
	Artificer,
	OfficerTraining,
	Count//not actually a job, but used for counting total jobs
}
