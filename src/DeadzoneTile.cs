/*
 * Deadzone tile that lasts 3 rounds and has its own tooltip text; the start-of-turn callback it
 * registers has an empty body, so no per-turn effect is applied here.
 */
using UnityEngine;

public class DeadzoneTile : EffectedTile
{
    public DeadzoneTile()
    {

    }

    public void Awake()
    {
        DestroyInNumRounds = 3;
        OnStartCombatTurn = _startCombatTurn;
        TooltipName = "Deadzone";
        TooltipDesc = "Characters are Silenced and unable to use abilities while occupying this hex. Lasts for 3 Rounds.";
    }


    void _startCombatTurn(BaseClass character)
    {
    }

}
