using UnityEngine;

/// <summary>
/// The town UI of the current scene, shown over it while the party is in a town.
/// </summary>
public class TownUI : MonoBehaviour
{
    private static TownUI _instance;

    public static TownUI Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<TownUI>();
            }
            return _instance;
        }
    }

    public CityDetails CurrentCity { get; private set; }

    public void InitTown(CityDetails city)
    {
        CurrentCity = city;
        gameObject.SetActive(true);
        TownScreen screen = GetComponentInChildren<TownScreen>(true);
        if (screen != null)
        {
            screen.SetCityId(city.CityName);
            screen.ShowHide(true);
        }
    }
}
