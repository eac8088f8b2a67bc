// Stand-in for the A* Pathfinding Project's graph nodes (Pathfinding.GraphNode, Pathfinding.PointNode).
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	/// <summary>A node of a graph: where it is and the nodes it links to.</summary>
	public class GraphNode
	{
		public Vector3 position;
		public List<GraphNode> connections = new List<GraphNode>();
	}

	/// <summary>A point graph node, made from one node object of the scene.</summary>
	public class PointNode : GraphNode
	{
		public GameObject gameObject;

		public PointNode(GameObject gameObject)
		{
			this.gameObject = gameObject;
			position = gameObject.transform.position;
		}
	}
}
