using System;
using UnityEngine;

public static partial class GameHost
{
	static void CodexParts(string where)
	{
	}
}
