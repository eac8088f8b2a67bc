/*
 * Tall-grass tile that never expires by round count. It binds itself to the first hex its trigger
 * collider touches and turns off attacks of opportunity there. It applies an accuracy stat mod to
 * whoever enters and removes it on exit.
 */
using UnityEngine;

class GrassTile : EffectedTile
{
    BaseClass CharacterOnTile;
    StatMod AccMod;
    public GrassTile()
    {

    }
    public void Awake()
    {
        DestroyInNumRounds = -1;
        OnEnterCell = _enterCell;
        OnExitCell = _exitCell;
        TooltipName = "Tall Grass";
        TooltipDesc = "Lowers your Accuracy but increases Evasion. Moving through tall grass allows you to avoid all Attacks of Opportunity.";
     }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<MyHexagon>() != null)
        {
            OurCell = collision.gameObject.GetComponent<MyHexagon>();
            OurCell.AllowsAoO = false;
            transform.position = OurCell.transform.position;
            // Disabling the collider keeps the tile bound to the first hex it touched.
            GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    public override void OnDisable()
    {
        // Restores attacks of opportunity on the cell before the base class unsubscribes.
        if (OurCell != null)
            OurCell.AllowsAoO = true;
        base.OnDisable();
    }

    void _enterCell(BaseClass character)
    {
        CharacterOnTile = character;
        if (CharacterOnTile != null)
        {
            // The mod instance is stored so that _exitCell removes exactly this one.
            AccMod = new StatMod(99, 0, 0.85f);
            CharacterOnTile.AddSubStatMod(CharacterEnums.CharacterSubStats.ACCURACY, AccMod);
        }
    }

    void _exitCell(BaseClass character)
    {
        if (CharacterOnTile != null)
        {
            CharacterOnTile.RemoveSubStatMod(CharacterEnums.CharacterSubStats.ACCURACY, AccMod);
        }
        // Only one occupant is tracked; it is cleared after each exit.
        CharacterOnTile = null;
    }
}
