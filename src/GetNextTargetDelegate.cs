/*
 * Delegate mapping a computed Path and current position to target points.
 */
using Pathfinding;
using UnityEngine;

public delegate Vector3[] GetNextTargetDelegate(Path p, Vector3 currentPosition);
