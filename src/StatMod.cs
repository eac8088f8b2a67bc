/// <summary>
/// A temporary change to one stat: a flat amount and/or a factor, for a number of combat rounds.
/// A factor of 0 means none; 1.5 raises the stat by half and 0.5 halves it. The stat adds the
/// factors of all its mods as percentages, so the factor is kept as its difference from 1.
/// </summary>
public class StatMod
{
    /// <summary>
    /// Rounds until the stat drops the mod.
    /// </summary>
    public int RoundsLeft;
    public float ModNumAmount;
    public float ModPercentAmount;

    public StatMod(int roundsToLast, float numAmount, float multiplier = 0f)
    {
        RoundsLeft = roundsToLast;
        ModNumAmount = numAmount;
        ModPercentAmount = multiplier == 0f ? 0f : multiplier - 1f;
    }
}
