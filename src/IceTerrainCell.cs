/*
 * Keeps a static registry of ice terrain cells: each adds itself to IceCells when enabled and
 * removes itself when disabled.
 */
using System.Collections.Generic;
using UnityEngine;

internal class IceTerrainCell : AvoidCell
{
    public IceTerrainCell()
    {
    }

    public override void OnEnable()
    {
        base.OnEnable();
        IceCells.Add(this);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        IceCells.Remove(this);
    }

    public static List<IceTerrainCell> IceCells = new List<IceTerrainCell>();
}
