/// <summary>
/// The member of a house put forward for a marriage alliance.
/// </summary>
public class NextPersonToMarryOff
{
    public RulerPersonStats Stats;
}
