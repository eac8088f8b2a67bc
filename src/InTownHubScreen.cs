using TMPro;
using UnityEngine;

/// <summary>
/// Inside a city: the town square and its places (tavern, bounty board, merchant), one shown at a
/// time. Entering the city fires its scripted-scene trigger (the tavern has no trigger countdown). The tavern lists the
/// people of the city looking for work, the bounty board the city's notices.
/// </summary>
public class InTownHubScreen : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI CityNameText;

    [SerializeField]
    private GameObject TownPanel;

    [SerializeField]
    private GameObject TavernPanel;

    [SerializeField]
    private GameObject BountyBoardPanel;

    [SerializeField]
    private GameObject MerchantPanel;

    [SerializeField]
    private TextMeshProUGUI TavernText;

    [SerializeField]
    private TextMeshProUGUI BountyBoardText;

    public string CityName { get; private set; }

    public CityDetails City
    {
        get { return RealmSimManager.Instance.GetCityDetails(CityName); }
    }

    public void EnterCity(string city)
    {
        CityName = city;
        if (CityNameText != null)
            CityNameText.SetText(city);
        OnTownButtonClicked();
        ScriptedDialogueSceneManager.Instance.TriggerScriptedScene(ScriptedDialogueSceneManager.ENTER_TOWN_HUB);
    }

    public void OnTownButtonClicked()
    {
        ShowPanel(TownPanel);
    }

    public void OnTavernButtonClicked()
    {
        ShowPanel(TavernPanel);
        if (TavernText != null && City != null)
        {
            string text = string.Empty;
            foreach (BaseClass recruit in City.PotentialRecruits)
            {
                text += recruit.CharacterInfo.FirstLastName + " - " + recruit.ClassNameDisplay + "\n";
            }
            TavernText.SetText(text);
        }
    }

    public void OnBountyButtonClicked()
    {
        ShowPanel(BountyBoardPanel);
        if (BountyBoardText != null && City != null)
        {
            string text = string.Empty;
            foreach (BountyQuest bounty in City.BountyBoardNotices)
            {
                text += bounty.Name + "\n";
            }
            BountyBoardText.SetText(text);
        }
    }

    public void OnMerchantButtonClicked()
    {
        ShowPanel(MerchantPanel);
    }

    public void OnLeaveCityPressed()
    {
        Destroy(gameObject);
    }

    private void ShowPanel(GameObject panel)
    {
        foreach (GameObject p in new[] { TownPanel, TavernPanel, BountyBoardPanel, MerchantPanel })
        {
            if (p != null)
            {
                p.SetActive(p == panel);
            }
        }
    }
}
