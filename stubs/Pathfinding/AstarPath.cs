// Stand-in for the A* Pathfinding Project's AstarPath component: one point graph and an A* search over it.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Scan makes a node of every object under root (recursively) and links two nodes when they are
/// at most maxDistance apart (0: no limit). Objects moved out from under root are left out of the
/// next scan.
/// </summary>
public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	public Transform root;
	public float maxDistance;
	private List<PointNode> nodes = new List<PointNode>();

	private void Awake()
	{
		active = this;
	}

	public void Scan()
	{
		nodes.Clear();
		if (root != null)
		{
			AddNodes(root);
		}

		for (int i = 0; i < nodes.Count; i++)
		{
			for (int j = i + 1; j < nodes.Count; j++)
			{
				if (maxDistance <= 0f || Vector3.Distance(nodes[i].position, nodes[j].position) <= maxDistance)
				{
					nodes[i].connections.Add(nodes[j]);
					nodes[j].connections.Add(nodes[i]);
				}
			}
		}
	}

	/// <summary>The node closest to a position, or null when the graph is empty.</summary>
	private PointNode GetNearest(Vector3 position)
	{
		PointNode nearest = null;
		float best = float.MaxValue;
		foreach (PointNode node in nodes)
		{
			float d = Vector3.Distance(node.position, position);
			if (d < best)
			{
				best = d;
				nearest = node;
			}
		}
		return nearest;
	}

	/// <summary>A* from the node nearest start to the node nearest end, distances as costs.</summary>
	public Path FindPath(Vector3 start, Vector3 end)
	{
		Path p = new Path();
		p.startPoint = start;
		p.endPoint = end;

		PointNode from = GetNearest(start);
		PointNode to = GetNearest(end);
		if (from == null)
		{
			p.error = true;
			p.errorLog = "The graph has no nodes";
			return p;
		}

		Dictionary<GraphNode, float> cost = new Dictionary<GraphNode, float>();
		Dictionary<GraphNode, GraphNode> cameFrom = new Dictionary<GraphNode, GraphNode>();
		HashSet<GraphNode> closed = new HashSet<GraphNode>();
		PriorityQueue<GraphNode, float> open = new PriorityQueue<GraphNode, float>();
		cost[from] = 0f;
		open.Enqueue(from, Vector3.Distance(from.position, to.position));

		while (open.Count > 0)
		{
			GraphNode current = open.Dequeue();
			if (current == to)
			{
				for (GraphNode n = to; n != null; n = cameFrom.TryGetValue(n, out GraphNode prev) ? prev : null)
				{
					p.path.Insert(0, n);
					p.vectorPath.Insert(0, n.position);
				}
				return p;
			}
			if (!closed.Add(current))
			{
				continue;
			}

			foreach (GraphNode next in current.connections)
			{
				float g = cost[current] + Vector3.Distance(current.position, next.position);
				float known;
				if (!closed.Contains(next) && (!cost.TryGetValue(next, out known) || g < known))
				{
					cost[next] = g;
					cameFrom[next] = current;
					open.Enqueue(next, g + Vector3.Distance(next.position, to.position));
				}
			}
		}

		p.error = true;
		p.errorLog = "No path from the node nearest the start to the node nearest the end";
		return p;
	}

	private void AddNodes(Transform parent)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			nodes.Add(new PointNode(child.gameObject));
			AddNodes(child);
		}
	}
}
