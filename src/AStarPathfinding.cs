/*
 * Runs an A* search over a weighted graph given as a dictionary from each node to its neighbours
 * and edge costs. A priority queue orders frontier nodes by cost so far plus the heuristic
 * estimate. Two dictionaries record each reached node's best known cost and its predecessor. After
 * the search, the predecessor chain is walked back from the destination into the returned list.
 */
using System;
using System.Collections.Generic;

class AStarPathfinding : IPathfinding
{
    #region IRoutefinder implementation 

    public override List<T> FindPath<T>(Dictionary<T, Dictionary<T, int>> edges, T originNode, T destinationNode)
    {
        IPriorityQueue<T> frontier = new HeapPriorityQueue<T>();
        frontier.Enqueue(originNode, 0);

        Dictionary<T, T> cameFrom = new Dictionary<T, T>();
        cameFrom.Add(originNode, default(T));

        Dictionary<T, int> costSoFar = new Dictionary<T, int>();
        costSoFar.Add(originNode, 0);

        while (frontier.Count != 0)
        {
            T current = frontier.Dequeue();

            if (current.Equals(destinationNode))
            {
                break;
            }

            List<T> neigbours = GetNeigbours<T>(edges, current);
            foreach (var next in neigbours)
            {
                int newCost = costSoFar[current] + edges[current][next];
                // A neighbour is queued only when first reached or reached more cheaply. Older
                // queue entries for it stay in the queue, so the same node can be dequeued more
                // than once.
                if (!costSoFar.ContainsKey(next) || newCost < costSoFar[next])
                {
                    costSoFar[next] = newCost;
                    cameFrom[next] = current;
                    // Priority is the cost so far plus the estimated remaining distance from the
                    // node to the destination.
                    int priority = newCost + Heuristic(destinationNode, next);
                    frontier.Enqueue(next, priority);
                }
            }
        }


        List<T> path = new List<T>();
        // The destination has a predecessor entry only if the search reached it, so its absence
        // means no route exists and an empty list is returned.
        if (!cameFrom.ContainsKey(destinationNode))
        {
            //No path found
            return path;
        }

        // The list runs from the destination back toward the origin and omits the origin itself.
        // For example, the route A→B→C from A to C yields [C, B].
        path.Add(destinationNode);
        T tile = destinationNode;
        while (cameFrom != null && cameFrom[tile] != null && !cameFrom[tile].Equals(originNode))
        {
            T previous = cameFrom[tile];
            path.Add(previous);
            tile = previous;
        }
        return path;

    }
    #endregion

    private int Heuristic<T>(T a, T b) where T : IGraphNode
    {
        return a.GetDistance(b);
    }


}
