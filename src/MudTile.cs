/*
 * Mud tile that never expires by round count. It binds to the first hex its trigger touches and
 * leaves attacks of opportunity allowed there. At the start of each of its occupant's turns, it
 * gives that character a new DebuffSlow.
 */
using UnityEngine;

class MudTile : EffectedTile
{

    public MudTile()
    {

    }
    public void Awake()
    {
        DestroyInNumRounds = -1;
        OnStartCombatTurn = _startCombatTurn;
        TooltipName = "Mud";
        TooltipDesc = "Inflicts Slow on occupants, lowering their Speed.";
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<MyHexagon>() != null)
        {
            OurCell = collision.gameObject.GetComponent<MyHexagon>();
            OurCell.AllowsAoO = true;
            transform.position = OurCell.transform.position;
            // Disabling the collider stops later overlaps from rebinding the tile.
            GetComponent<BoxCollider2D>().enabled = false;

        }
    }

    void _startCombatTurn(BaseClass character)
    {
        DebuffSlow slow = new DebuffSlow(character, null, 1);
        character.AddDebuff(slow);
    }

}
