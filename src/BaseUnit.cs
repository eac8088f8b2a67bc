using UnityEngine;

/// <summary>
/// Unit of a fighter on the combat grid. The cells carry the turn and range marks; the unit
/// itself shows a red outline while an enemy can be hit by the selected skill and turns to face
/// whoever it fights.
/// </summary>
public class BaseUnit : Unit
{
    private bool mOutlined = false;

    public override void Awake()
    {
        base.Awake();
    }

    public override void MarkAsAttacking(Unit other)
    {
        CharacterClass.StageObject.SetFacing(other.transform.position.x > transform.position.x);
    }

    public override void MarkAsDefending(Unit other)
    {
        CharacterClass.StageObject.SetFacing(other.transform.position.x > transform.position.x);
    }

    public override void MarkAsDestroyed()
    {
        RemoveOutline();
        CharacterClass.StageObject.HideTurnIndicator();
    }

    public override void MarkAsFinished()
    {
        CharacterClass.StageObject.HideTurnIndicator();
    }

    /// <summary>
    /// The side's own units carry no mark of their own; their cells show the turn.
    /// </summary>
    public override void MarkAsFriendly()
    {
        RemoveOutline();
    }

    public override void MarkAsReachableEnemy()
    {
        CharacterClass.StageObject.ShowOutline(true, Color.red, false);
        mOutlined = true;
    }

    /// <summary>
    /// The selected unit is shown by the current-turn mark of its cell.
    /// </summary>
    public override void MarkAsSelected()
    {
        RemoveOutline();
    }

    public override void UnMark()
    {
        RemoveOutline();
    }

    private void RemoveOutline()
    {
        if (mOutlined)
        {
            CharacterClass.StageObject.ShowOutline(false);
            mOutlined = false;
        }
    }
}
