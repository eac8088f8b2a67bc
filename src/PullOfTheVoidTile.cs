/*
 * Void tile tied to a grid obstacle; binding a cell moves the obstacle onto that hex. After
 * ActivateDebuff, it reacts to every character's turn start and restrains anyone standing next to
 * the tile. It then expires on the third round start. Disabling it lifts restrain debuffs from
 * adjacent party members and clears the obstacle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

class PullOfTheVoidTile : EffectedTile
{

    public CombatGridObstacle Obstacle;
        
    public PullOfTheVoidTile()
    {

    }

    /// <summary>
    /// Unlike the base setter, this does not restore AllowsAoO on the old cell, and Obstacle must
    /// be assigned before a cell is set.
    /// </summary>
    public override Cell OurCell
    {
        get
        {
            return _ourCell;
        }
        set
        {
            EventManager.Instance.TriggerEffectTileAdded(value);
            _ourCell = value;
            Obstacle.SetHex(_ourCell as MyHexagon);
        }
    }


    public void ActivateDebuff()
    {
        AlwaysUseCallbacks = true;
        OnStartCombatTurn = _OnCharacterTurn;
        // With a value of 2, EndOfRound shuts the tile down on the third round start.
        DestroyInNumRounds = 2;
        Anim.SetTrigger("AltLoop");
    }

    public override void OnDisable()
    {
        // OurCell must be set here; restrain removal covers only living party members who are
        // adjacent right now.
        List<Cell> cells = OurCell.GetNeighbours();

        foreach(BaseClass character in PartyManager.Instance.GetCurrentAliveParty())
        {
            if (cells.Contains(character.StageObject.Cell))
            {
                character.RemoveDebuffByType(ResistType.RESTRAIN);
            }
        }
        Obstacle.SetHex(null);
        base.OnDisable();
    }

    public void _OnCharacterTurn(BaseClass character)
    {
        List<Cell> cells = OurCell.GetNeighbours();

        if (cells.Contains(character.StageObject.Cell))
        {
            character.AddDebuff(new DebuffRestrain(character, null, 2));
        }
    }

}
