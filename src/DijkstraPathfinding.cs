/*
 * Computes a least-cost route through a weighted adjacency map by Dijkstra's method, taking the
 * cheapest queued node from HeapPriorityQueue and recording the best known cost and predecessor of
 * each node.
 */
using System.Collections.Generic;

internal class DijkstraPathfinding : IPathfinding
{

    public override List<T> FindPath<T>(Dictionary<T, Dictionary<T, int>> edges, T originNode, T destinationNode)
    {
        IPriorityQueue<T> queue = new HeapPriorityQueue<T>();
        queue.Enqueue(originNode, 0);
        Dictionary<T, T> path = new Dictionary<T, T>();
        path.Add(originNode, default);
        Dictionary<T, int> cost = new Dictionary<T, int>();
        cost.Add(originNode, 0);

        while (queue.Count != 0)
        {
            T current = queue.Dequeue();
            List<T> neighbours = GetNeigbours(edges, current);
            foreach (T item in neighbours)
            {
                int costSofar = cost[current] + edges[current][item];
                if (!cost.ContainsKey(item) || costSofar < cost[item])
                {
                    cost[item] = costSofar;
                    path[item] = current;
                    // A node is queued again whenever its cost improves; older, costlier entries
                    // still come out later and relax again from cost[current].
                    queue.Enqueue(item, costSofar);
                }
            }
            if (current.Equals(destinationNode))
            {
                break;
            }
        }

        List<T> finalPath = new List<T>();
        if (!path.ContainsKey(destinationNode))
            return finalPath;

        finalPath.Add(destinationNode);

        T node = destinationNode;
        // The result runs destination first and stops before the origin; an unreachable
        // destination yields an empty list, and an origin equal to the destination yields just
        // that node.
        while (!node.Equals(originNode) && !path[node].Equals(originNode))
        {
            T nextNode = path[node];
            finalPath.Add(nextNode);
            node = nextNode;
        }
        return finalPath;
    }
}
