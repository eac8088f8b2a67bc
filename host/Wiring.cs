using System;
using UnityEngine;

public static partial class GameHost
{
	static void WiringParts(string where)
	{
	}
}
