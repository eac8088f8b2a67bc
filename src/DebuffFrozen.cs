/// <summary>
/// Freeze is resisted as FREEZE and marks the character unable to attack; on each processed turn it
/// shows its status text and skips that turn.
/// </summary>
public class DebuffFrozen : DebuffBase
{
    public DebuffFrozen(BaseClass character, BaseClass secondaryCharacter, int roundsTolast)
        : base(character, secondaryCharacter, roundsTolast, ResistType.FREEZE)
    {
        mResourceIcon = "frozen";
        mName = "Freeze";
        mDescription = "Frozen solid and unable to act.";
        IconClassName = "debufffrozen";
        AttackDisabled = true;
    }

    /// <summary>
    /// The character's turn is skipped on every turn the freeze lasts.
    /// </summary>
    public override bool ProcessNextTurn(BaseClass character)
    {
        // The base call's result is passed back unchanged; this override only adds the status text
        // and the skipped turn.
        bool res = base.ProcessNextTurn(character);
        AddStatusText();
        character.SkipNextCombatTurn = true;
        return res;
    }
}
