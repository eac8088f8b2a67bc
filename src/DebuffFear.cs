using System.Collections.Generic;

/// <summary>
/// The character flees one cell from its foes as the fear takes hold, and cowers through its
/// next turn.
/// </summary>
public class DebuffFear : DebuffBase
{
    /// <summary>
    /// Without a length the fear takes the character's next turn.
    /// </summary>
    public DebuffFear(BaseClass character, BaseClass secondaryCharacter)
        : this(character, secondaryCharacter, 1)
    {
    }

    public DebuffFear(BaseClass character, BaseClass secondaryCharacter, int roundsTolast)
        : base(character, secondaryCharacter, roundsTolast, ResistType.FEAR)
    {
        mResourceIcon = "feared";
        mName = "Fear";
        mDescription = "Flees from enemies and is unable to act.";
        IconClassName = "debufffear";
        AttackDisabled = true;

        // The flight gives no attacks of opportunity. A character with no free cell around it
        // stays where it is.
        Unit unit = character.StageObject.CharacterUnit;
        Cell fleeTo = unit.Cell.GetNeighbourFarthestFromEnemy(character.IsGoodGuy);
        if (fleeTo != null && !fleeTo.IsTaken && fleeTo.ValidHexInCombat)
        {
            unit.Move(fleeTo, new List<Cell> { fleeTo }, false);
        }
    }

    public override bool ProcessNextTurn(BaseClass character)
    {
        bool res = base.ProcessNextTurn(character);
        AddStatusText();
        character.SkipNextCombatTurn = true;
        return res;
    }
}
