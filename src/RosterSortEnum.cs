/// <summary>
/// Orders of the roster lists, in the order the sort button cycles through them; Total is the number of orders.
/// </summary>
public enum RosterSortEnum
{
    Available,
    CostHigh,
    CostLow,
    Age,
    Level,
    Loyalty,
    Total
}
