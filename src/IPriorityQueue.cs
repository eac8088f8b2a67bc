/// <summary>
/// Queue contract keyed by integer priority, exposing count, enqueue and dequeue.
/// </summary>
public interface IPriorityQueue<T>
{
	int Count { get; }
	void Enqueue(T item, int priority);
	T Dequeue();
}
