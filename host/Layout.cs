using System;
using UnityEngine;

public static partial class GameHost
{
	static void LayoutParts(string where)
	{
	}
}
