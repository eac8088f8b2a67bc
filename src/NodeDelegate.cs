/*
 * Delegate type for methods that take a Pathfinding GraphNode and return nothing.
 */
using Pathfinding;

public delegate void NodeDelegate(GraphNode node);
