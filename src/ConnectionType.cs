/// <summary>
/// Two kinds, Connection (0) and ModifyNode (1); the trailing comma is allowed.
/// </summary>
public enum ConnectionType
{
	Connection,
	ModifyNode,
}
