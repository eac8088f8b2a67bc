/// <summary>
/// Which character was just injured and where.
/// </summary>
public class RecentInjuryStatus
{
	public BaseClass Character;
	public BodyPartLocationEnum Part;
}
