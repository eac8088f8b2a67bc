using CharacterEnums;

public class DebuffBlind : DebuffBase
{
    /// <summary>
    /// Accuracy is halved while blind; kept so the same modifier is removed again.
    /// </summary>
    StatMod statMod;

    public DebuffBlind(BaseClass character, BaseClass secondaryCharacter, int roundsTolast)
        : base(character, secondaryCharacter, roundsTolast, ResistType.BLIND)
    {
        mResourceIcon = "blinded";
        mName = "Blind";
        mDescription = "Accuracy is reduced by 50%.";
        IconClassName = "debuffblind";

        // One round longer than the debuff, like Slow, so the cut lasts through the final round.
        statMod = new StatMod(roundsTolast + 1, 0, 0.5f);
        character.AddSubStatMod(CharacterSubStats.ACCURACY, statMod);
    }

    public override void Shutdown()
    {
        mCharacter.RemoveSubStatMod(CharacterSubStats.ACCURACY, statMod);
        base.Shutdown();
    }
}
