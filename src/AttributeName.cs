/// <summary>
/// Names of item attributes (ItemAttribute.attributeName) that the code looks up.
/// </summary>
public static class AttributeName
{
	/// <summary>
	/// A store item's price.
	/// </summary>
	public const string COST = "Cost";
}
