
/// <summary>
/// Tracks rank and uses, starting at rank 1 with 4 of 4 uses. UseSkill decrements without a floor,
/// and SetMaxUses also refills the current uses.
/// </summary>
public class SkillUpgradeData
{
    public int Rank
    {
        get; set;
    }
    public int MaxUses = 4;
    public int CurrentUsesRemaining = 4;

    public SkillUpgradeData()
    {
        Rank = 1;
    }

    public void ResetUses()
    {
        CurrentUsesRemaining = MaxUses;
    }

    public void UseSkill()
    {
        CurrentUsesRemaining--;
    }

    public void SetMaxUses(int numUses)
    {
        this.MaxUses = numUses;
        this.ResetUses();
    }
}
