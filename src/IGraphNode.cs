/// <summary>
/// Graph node contract that reports an integer distance to another node.
/// </summary>
public interface IGraphNode
{
	int GetDistance(IGraphNode other);
}
