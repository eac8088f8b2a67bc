/*
 * Poison lowers a character's CON through a stat modifier, which in turn lowers maximum Health.
 * The modifier starts at -1 and is replaced on each turn tick with a stronger one, capped at -3.
 * Max HP is recalculated and the player stats UI refreshed after each change. The modifier is
 * removed at end of turn once the base reports the debuff finished, and on Shutdown.
 */
using UnityEngine;
using System.Collections.Generic;
using CharacterEnums;

public class DebuffPoison : DebuffBase
{
    StatMod statMod;

    public DebuffPoison( BaseClass character, BaseClass secondaryCharacter, int roundsToLast )
        : base(character, secondaryCharacter, roundsToLast, ResistType.POISON)
    {
        mResourceIcon = "poisoned";
        mName = "Poison";
        mDescription = "This character is poisoned, reducing maximum Health.";
        // The starting penalty is -1 CON, and it is applied at once so max HP drops as soon as the
        // debuff is created.
        statMod = new StatMod(roundsToLast, -1);
        character.GetCoreStat(CharacterStats.CON).StatMods.Add(statMod);
        character.RecalculateMaxHP();

        CombatEngineTIO.Instance.UpdatePlayerStatsUI(mCharacter);
    }

    public override void Shutdown()
    {
        if (statMod != null)
        {
            var con = mCharacter.GetCoreStat(CharacterStats.CON);
            con.StatMods.Remove(statMod);
        }

        base.Shutdown();
    }

    public override bool ProcessNextTurn(BaseClass character)
    {
        var res = base.ProcessNextTurn(character);

        AddStatusText();

        var con = character.GetCoreStat(CharacterStats.CON);
        // The old modifier is removed before the new one is added, so penalties never stack.
        con.StatMods.Remove(statMod);
        // The magnitude is min(3, mCurrentRound + 1): round 0 gives -1, round 1 gives -2, and
        // round 2 or later stays at -3.
        statMod = new StatMod(mRoundsToLast, Mathf.Min(3, (mCurrentRound + 1)) * -1);
        con.StatMods.Add(statMod);
        character.RecalculateMaxHP();

        CombatEngineTIO.Instance.UpdatePlayerStatsUI(mCharacter);

        return res;
    }

    public override bool ProcessEndOfTurn() {
        var res = base.ProcessEndOfTurn();

        if (res) {
            var con = mCharacter.GetCoreStat(CharacterStats.CON);
            con.StatMods.Remove(statMod);
            mCharacter.RecalculateMaxHP();

            CombatEngineTIO.Instance.UpdatePlayerStatsUI(mCharacter);
        }

        return res;
    }

}
