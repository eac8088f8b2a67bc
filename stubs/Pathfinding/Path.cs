// Stand-in for the A* Pathfinding Project's Pathfinding.Path (the result of a search from one point to another).
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	/// <summary>
	/// The nodes from the one nearest the start to the one nearest the end, and their positions.
	/// error is set when no such route exists.
	/// </summary>
	public class Path
	{
		public Vector3 startPoint;
		public Vector3 endPoint;
		public List<GraphNode> path = new List<GraphNode>();
		public List<Vector3> vectorPath = new List<Vector3>();
		public bool error;
		public string errorLog = string.Empty;
	}
}
