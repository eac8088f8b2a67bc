/*
 * Checks that a newly constructed BattleEncounter has battleEnabled set.
 */
using Xunit;

public class FirstFilesTests
{
    [Fact]
    public void NewEncounterFightsUnlessTurnedOff()
    {
        Assert.True(new BattleEncounter().battleEnabled);
    }
}
