using System;
using UnityEngine;

public static partial class GameHost
{
}
