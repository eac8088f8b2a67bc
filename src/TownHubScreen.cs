using TMPro;
using UnityEngine;

/// <summary>
/// Shown when the party arrives at a city on the world map: the city's name and its ruling house,
/// with the choice to enter the city or to stay on the map.
/// </summary>
public class TownHubScreen : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI CityNameText;

    [SerializeField]
    private TextMeshProUGUI RulerText;

    public string CityId { get; private set; }

    public void SetCityId(string city)
    {
        CityId = city;
        CityDetails details = RealmSimManager.Instance.GetCityDetails(city);
        if (CityNameText != null)
            CityNameText.SetText(city);
        if (RulerText != null)
            RulerText.SetText(details != null && details.Ruler != null ? details.Ruler.HouseName : string.Empty);
    }

    public void OnEnterCityPressed()
    {
        GameObject.FindGameObjectWithTag("WorldMapCanvas").GetComponent<WorldMapCanvasUi>().EnterCity(CityId);
    }

    public void OnLeavePressed()
    {
        Destroy(gameObject);
    }
}
