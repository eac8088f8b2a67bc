/*
 * Move action. When the unit can still move, selecting it clears any queued ability and puts the
 * grid into a unit-selected state for the user's stage object. The combat state is set to
 * choose-action either way.
 */
using UnityEngine;
public class MoveSkill : PlayerSkill
{
    public MoveSkill(BaseClass c)
        : base(c)
    {


        Name = "Move";
        mResourceSkillIcon = string.Empty;
        Description = "Move to another position. You can move to any Green Hex and still act, while moving to a Grey Hex will end your turn.";
        mDefaultTargetEnemy = false;
        CanTargetEmptyCell = false;
        // Flags this as a movement ability with no damage, range or cost.
        IsMovementTypeAbility = true;

        mDamageType = DamageType.NONE;
        mDamageStrength = 0f;

        mStatEffect = -1;
        mStatEffectNumRounds = 0;
        mNumRoundsToChangeHP = 0;
        mHPChangePerRound = 0;
        mFocusCost = 0;
        mRange = 0;
        mCooldownRounds = 0;
        mResourceSkillAnimation = string.Empty;
        CanBeDisabled = false;

        mToolTipInfo.name = Name;
        mToolTipInfo.minimalDetails = true;
        CurrentSkillTypeClassification = SkillTypeClassification.MOVE;
    }

    public override bool OnSelectedOnTaskBar(BaseClass user)
    {
        base.OnSelectedOnTaskBar(user);

        if (user.StageObject.CanStillMove)
        {
            CombatEngineTIO.Instance.SetQueuedAbility(null);
            CombatEngineTIO.Instance.CellGrid.CellGridState = new CellGridStateUnitSelected(CombatEngineTIO.Instance.CellGrid, user.StageObject);
        }
        // Runs even when the unit cannot move, so the player returns to choosing an action.
        CombatEngineTIO.Instance.SetCombatState(CombatState.CHOOSE_ACTION);
        return true;
    }

}
