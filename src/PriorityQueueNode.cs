using System;

/// <summary>
/// An item with its priority, as held by HeapPriorityQueue. A lower priority compares smaller
/// and so leaves the queue first.
/// </summary>
internal class PriorityQueueNode<T> : IComparable<PriorityQueueNode<T>>
{
    public T Item { get; private set; }
    public int Priority { get; private set; }

    public PriorityQueueNode(T item, int priority)
    {
        Item = item;
        Priority = priority;
    }

    public int CompareTo(PriorityQueueNode<T> other)
    {
        return Priority.CompareTo(other.Priority);
    }
}
