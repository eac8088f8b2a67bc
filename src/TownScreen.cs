using TMPro;
using UnityEngine;

/// <summary>
/// The town screen of a city on the world map canvas: shows the city's name, size and ruler, and
/// is shown and hidden by the canvas.
/// </summary>
public class TownScreen : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI CityNameText;

    [SerializeField]
    private TextMeshProUGUI DetailsText;

    public string CityId { get; private set; }

    public void SetCityId(string city)
    {
        CityId = city;
        CityDetails details = RealmSimManager.Instance.GetCityDetails(city);
        if (CityNameText != null)
            CityNameText.SetText(city);
        if (DetailsText != null && details != null)
            DetailsText.SetText(details.Size + (details.Ruler != null ? " - " + details.Ruler.HouseName : string.Empty));
    }

    public void ShowHide(bool visible)
    {
        gameObject.SetActive(visible);
    }
}
