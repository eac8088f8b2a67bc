/*
 * Applies a fear debuff to the unit on the targeted cell and ends the skill once that unit
 * finishes moving. If the target blocks or dodges, completion is instead requested by name after
 * one second. An empty cell does nothing.
 */
using UnityEngine;

public class AbilityRisenGeneralTerror : BaseSkill
{
    public AbilityRisenGeneralTerror(BaseClass c)
        : base(c)
    {
        Name = "Terror";
        mResourceSkillIcon = string.Empty;

        Description = " ";

        mFocusCost = FocusCostAmount[1];
        mResourceSkillAnimation = "Attack1";
        ExtraRowsEffected = 0;
        ExtraColsEffected = 0;
        CurrentSkillTypeClassification = SkillTypeClassification.SPELL_DMG;

        mRange = 2;
        StatXP = CharacterEnums.CharacterStats.INT;

        mToolTipInfo.name = Name;

    }

    protected override void DealDamage(float attackStrength)
    {
        Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted);
        if (unit != null)
        {
            BaseClass enemy = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(mLastCellTargetted).CharacterClass;
            if (!CheckForBlockOrDodge(enemy))
            {
                // The handler is subscribed before the debuff is added, so a move started while
                // the debuff is applied is still caught.
                unit.UnitFinishedMoving += OnFinishedMoving;

                DebuffFear df = new DebuffFear(enemy, mLastUser);
                enemy.AddDebuff(df);
            }
            else
            {
                // Unity's Invoke calls a method named CheckIfDone on the SystemsManager object
                // after one second, not this skill's own method.
                SystemsManager.Instance.Invoke("CheckIfDone", 1f);
            }
        }
    }

    void OnFinishedMoving(object sender, System.EventArgs e)
    {
        ((Unit)sender).UnitFinishedMoving -= OnFinishedMoving;
        CheckIfDone();
    }

    public override void DoSkill(BaseClass user, Cell cell, bool costsSpirit, float attackStrength)
    {
        base.DoSkill(user, cell, costsSpirit, attackStrength);
        SystemsManager.Instance.DelaySkillCall(this, "DoAnimation", 0.1f);
    }

    public override void OnPlayAudio()
    {
		FModSounds.Instance.PlayOneShot(FModEvents.Count, mLastUser.StageObject.transform.position);
    }
}
