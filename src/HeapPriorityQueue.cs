/*
 * Stores items in a binary min-heap laid out in a list, where index i has parent (i - 1) / 2 and
 * children 2i + 1 and 2i + 2, ordered by PriorityQueueNode's CompareTo.
 */
using System.Collections.Generic;

internal class HeapPriorityQueue<T> : IPriorityQueue<T>
{
    private List<PriorityQueueNode<T>> _queue;

    public HeapPriorityQueue()
    {
        _queue = new List<PriorityQueueNode<T>>();
    }

    public int Count => _queue.Count;

    public void Enqueue(T item, int priority)
    {
        _queue.Add(new PriorityQueueNode<T>(item, priority));
        int i = _queue.Count - 1;
        // Sift up: a new item at index 4 is compared with index 1, then index 0, swapping only
        // while it is strictly smaller.
        while (i > 0)
        {
            int j = (i - 1) / 2;
            if (_queue[i].CompareTo(_queue[j]) >= 0)
            {
                break;
            }
            PriorityQueueNode<T> temp = _queue[i];
            _queue[i] = _queue[j];
            _queue[j] = temp;
            i = j;
        }
    }

    public T Dequeue()
    {
        // The last item replaces the root and sifts down toward its smaller child; on an empty
        // queue the list indexer throws.
        int count = _queue.Count - 1;
        PriorityQueueNode<T> result = _queue[0];
        _queue[0] = _queue[count];
        _queue.RemoveAt(count);
        count--;
        int i = 0;
        while (true)
        {
            int j = i * 2 + 1;
            if (j > count)
            {
                break;
            }
            int k = j + 1;
            if (k <= count && _queue[k].CompareTo(_queue[j]) < 0)
            {
                j = k;
            }
            if (_queue[i].CompareTo(_queue[j]) <= 0)
            {
                break;
            }
            PriorityQueueNode<T> temp = _queue[i];
            _queue[i] = _queue[j];
            _queue[j] = temp;
            i = j;
        }
        return result.Item;
    }
}
