/// <summary>
/// Four key targets: positive or negative, each primary or secondary.
/// </summary>
public enum KeyTarget
{
	PositivePrimary,
	PositiveSecondary,
	NegativePrimary,
	NegativeSecondary
}
