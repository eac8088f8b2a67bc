/// <summary>
/// How a ruler is related to the ruler before them.
/// </summary>
public class PersonRelation
{
}
