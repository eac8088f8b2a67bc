using System.Collections.Generic;

/// <summary>
/// Base of the path finders. Despite the I- prefix it is an abstract class: each search
/// overrides FindPath, and the neighbour lookup over the edge map is shared here.
/// </summary>
public abstract class IPathfinding
{
    /// <summary>
    /// Finds a path from originNode to destinationNode over edges, where edges[a][b] is the cost
    /// of stepping from a to b. The nodes must measure distances to each other, which the
    /// heuristics of the searches use.
    /// </summary>
    public abstract List<T> FindPath<T>(Dictionary<T, Dictionary<T, int>> edges, T originNode, T destinationNode) where T : IGraphNode;

    /// <summary>
    /// The nodes reachable in one step from node. A node missing from the edge map has none.
    /// </summary>
    protected List<T> GetNeigbours<T>(Dictionary<T, Dictionary<T, int>> edges, T node) where T : IGraphNode
    {
        if (!edges.ContainsKey(node))
        {
            return new List<T>();
        }
        return new List<T>(edges[node].Keys);
    }
}
