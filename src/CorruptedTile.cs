/*
 * Corruption tile that lasts 3 rounds; at the start of its occupant's turn it shows "-10 Spirit"
 * and lowers that character's spirit by 10.
 */
using UnityEngine;

internal class CorruptedTile : EffectedTile
{
    public CorruptedTile()
    {

    }

    public void Awake()
    {
        DestroyInNumRounds = 3;
        OnStartCombatTurn = _startCombatTurn;
        TooltipName = "Corruption";
        TooltipDesc = "Inflicts 10 Spirit Damage to the occupant on their turn. Lasts for 3 Rounds.";
    }


    void _startCombatTurn(BaseClass character)
    {
        character.AddStatusText("-10 Spirit");
        character.ModifySpirit(-10);
    }

}
