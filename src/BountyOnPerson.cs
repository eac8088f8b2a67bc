/// <summary>
/// Reward amount tied to one character named in a bounty.
/// </summary>
public class BountyOnPerson
{
    public BaseClass Character;
    public int Amount;
}
