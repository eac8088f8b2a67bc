/// <summary>
/// Names four hex grid offset layouts, numbered zero through three in declared order.
/// </summary>
public enum HexGridType
{
	even_q,
	odd_q,
	even_r,
	odd_r
}
