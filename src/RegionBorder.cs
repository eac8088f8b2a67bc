using UnityEngine;

/// <summary>
/// The border drawn around a city's region on the world map; it shows which house controls the
/// region.
/// </summary>
public class RegionBorder : MonoBehaviour
{
    public SimRulingHouse ControllingHouse { get; private set; }

    public void SetHouseControl(SimRulingHouse house)
    {
        ControllingHouse = house;
    }
}
