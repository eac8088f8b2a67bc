
/// <summary>
/// A skill that counts its uses: DoSkill spends one use from UpgradeData before running the base
/// skill, and CanUseSkill is false only when exactly zero uses remain.
/// </summary>
public class PlayerSkill : BaseSkill
{
    public SkillUpgradeData UpgradeData = new SkillUpgradeData();

    public PlayerSkill(BaseClass bc) : base(bc)
    {
        this.UpgradeData = new SkillUpgradeData();
    }

    public int UsesRemaining => this.UpgradeData.CurrentUsesRemaining;

    public bool CanUseSkill => this.UpgradeData.CurrentUsesRemaining != 0;

    public override void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
    {
        this.UpgradeData.UseSkill();
        base.DoSkill(user, cell, costsFocus, attackStrength);
    }
}
