/*
 * Behaves as NullbeastPrime, with NullbeastType overridden to return 2.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class NullbeastDisrupter : NullbeastPrime
{
	public NullbeastDisrupter() : base()
	{
	}

	protected override int NullbeastType
	{
		get
		{
			return 2;
		}
	}
}
