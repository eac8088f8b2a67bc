using System.Collections.Generic;

/*
*This implementation of the greedy best first search algorithm uses the HEURISTIC as its main way of computing its cost
*It GREEDILY chooses the best solution locally without looking at the bigger picture, thus not necessarily choosing the most 
*optimal solution
*/
internal class GreedyBestFirstSearch : IPathfinding
{
    /// <summary>
    /// Same result shape as the Dijkstra search: destination first, origin left out, empty if
    /// unreachable. Edge weights are ignored.
    /// </summary>
    public override List<T> FindPath<T>(Dictionary<T, Dictionary<T, int>> edges, T originNode, T destinationNode)
    {
        IPriorityQueue<T> queue = new HeapPriorityQueue<T>();
        queue.Enqueue(originNode, 0);
        Dictionary<T, T> path = new Dictionary<T, T>();
        path.Add(originNode, default);

        while (queue.Count != 0)
        {
            T current = queue.Dequeue();
            if (current.Equals(destinationNode))
            {
                break;
            }
            List<T> neighbours = GetNeigbours(edges, current);
            foreach (T item in neighbours)
            {
                // A node gets its parent only when first seen. A cheaper route found later is
                // never recorded, and no node is queued twice.
                if (!path.ContainsKey(item))
                {
                    path.Add(item, current);
                    queue.Enqueue(item, Heuristic(destinationNode, item));
                }
            }
        }


        List<T> finalPath = new List<T>();
        if (!path.ContainsKey(destinationNode))
            return finalPath;

        finalPath.Add(destinationNode);

        T node = destinationNode;
        while (!node.Equals(originNode) && !path[node].Equals(originNode))
        {
            T nextNode = path[node];
            finalPath.Add(nextNode);
            node = nextNode;
        }
        return finalPath;

    }

    /// <summary>
    /// Distance from the destination is the only priority, so nodes nearer the goal are always
    /// tried first.
    /// </summary>
    private int Heuristic<T>(T a, T b) where T : IGraphNode
    {
        return a.GetDistance(b);
    }
}
