using UnityEngine;


public class DebuffTaunt : DebuffBase
{
    protected int mChanceToMissTurn;

    public DebuffTaunt(BaseClass character, BaseClass secondaryCharacter, int roundsTolast)
        : base(character, secondaryCharacter, roundsTolast, ResistType.TAUNT)
    {
        mResourceIcon = "taunted";
        mName = Resist.Name[(int)ResistType.TAUNT];
        mDescription = "Taunted units are forced to attack the source of the taunt, so long as they remain in range. They can not perform Attacks of Opportunity on others.";
        ConditionEffectOnPlayerToLoadLoc = "Prefabs/Combat/SpriteEffects/ConditionEffects/tauntFX.prefab";
        IconClassName = "debufftaunt";

        // Make sure we remove the taunt if out of range of the taunter

        EventManager.Instance.OnEnterCombatCellEvent += OnEnterCombatCell;
        AttackDisabled = true;
    }

    public override void Shutdown() {
        EventManager.Instance.OnEnterCombatCellEvent -= OnEnterCombatCell;
        base.Shutdown();
    }

    /// <summary>
    /// The turn is skipped, and the default attack is forced onto the taunter before the base tick
    /// runs.
    /// </summary>
    public override bool ProcessNextTurn( BaseClass character ) {
        character.SkipNextCombatTurn = true;
        AddStatusText();
        CombatEngineTIO.Instance.ForceAbilityUseOnTarget(character.GetDefaultAttack(), mSecondaryCharacter, 0.0f );
        return base.ProcessNextTurn(character);
    }

    /// <summary>
    /// Only moves by the taunted character or by the taunter are checked. The taunt stays only if
    /// the other one is on a cell next to the cell just entered. Otherwise it is removed.
    /// </summary>
    void OnEnterCombatCell(Cell c, BaseClass character) {
        if (character == Character || character == SecondaryCharacter)
        {
            var otherPlayer = character == Character ? SecondaryCharacter : Character;
            var neighborsOfMovedCell = c.GetNeighbours();
            bool shouldRemoveDebuff = true;
            // If one of our two taunters is positioned adjacent to our
            // other moved character, no need to remove the debuff (since
            // anybody around them will have aggro and be considered in-range)
            for (int i = 0; i < neighborsOfMovedCell.Count; ++i)
            {
                if (otherPlayer.StageObject.Cell == neighborsOfMovedCell[i])
                {
                    shouldRemoveDebuff = false;
                }
            }
            if ( shouldRemoveDebuff )
            {
                Character.RemoveDebuffByType(ResistType.TAUNT);
            }
        }
    }
}
