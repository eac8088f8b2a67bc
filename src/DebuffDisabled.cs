/// <summary>
/// Stun: the character cannot act while it lasts.
/// </summary>
public class DebuffDisabled : DebuffBase
{
    /// <summary>
    /// Without a length the stun takes the character's next turn.
    /// </summary>
    public DebuffDisabled(BaseClass character, BaseClass secondaryCharacter)
        : this(character, secondaryCharacter, 1)
    {
    }

    public DebuffDisabled(BaseClass character, BaseClass secondaryCharacter, int roundsTolast)
        : base(character, secondaryCharacter, roundsTolast, ResistType.STUN)
    {
        mResourceIcon = "stunned";
        mName = "Stun";
        mDescription = "Unable to act.";
        IconClassName = "debuffstun";
        AttackDisabled = true;
    }

    public override bool ProcessNextTurn(BaseClass character)
    {
        bool res = base.ProcessNextTurn(character);
        AddStatusText();
        character.SkipNextCombatTurn = true;
        return res;
    }
}
