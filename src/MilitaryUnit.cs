/// <summary>
/// One company of a city's army. Each unit stands for Amount soldiers and costs Amount wealth to
/// raise; its strength scales how much it counts in battle.
/// </summary>
public class MilitaryUnit
{
    /// <summary>
    /// Soldiers (and wealth to raise them) per unit.
    /// </summary>
    public static float Amount = 100f;

    public float Strength;

    /// <summary>
    /// The city that raised the unit.
    /// </summary>
    public string CityName;
}
