using TMPro;
using UnityEngine;

/// <summary>
/// The label over a destination on the world map: its name, with a frame shown while the
/// destination is hovered.
/// </summary>
public class OverheadText : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI Text;

    [SerializeField]
    protected GameObject Frame;

    /// <summary>
    /// How far above the destination the label sits.
    /// </summary>
    public Vector3 Offset = new Vector3(0f, 20f, 0f);

    public TravelDestinationObj Destination { get; private set; }

    public void ShowFrame(bool visible)
    {
        if (Frame != null)
        {
            Frame.SetActive(visible);
        }
    }

    public virtual void SetText(TravelDestinationObj destination, Vector3 position)
    {
        Destination = destination;
        transform.position = position + Offset;
        Text.SetText(GetDisplayName(destination));
    }

    protected string GetDisplayName(TravelDestinationObj destination)
    {
        CityStageObject city = destination as CityStageObject;
        if (string.IsNullOrEmpty(destination.Name) && city != null && city.Data != null)
        {
            return city.Data.CityName;
        }
        return destination.Name;
    }
}
