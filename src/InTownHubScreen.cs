using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inside a city: the town square and its places (tavern, bounty board, merchant), one shown at a
/// time. Entering the city fires its scripted-scene trigger (the tavern has no trigger countdown). The tavern lists the
/// people of the city looking for work, each a button that offers them for hire, the bounty board the city's notices, each
/// a button that takes the bounty for the guild, the merchant a store slot for each item of the city's loadout (the one
/// tagged with its culture, else "General").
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
        if (TavernPanel != null && City != null)
        {
            ListButtons(TavernPanel, "Prefabs/UI/WorldMap/TavernRecruit.prefab", City.PotentialRecruits, recruit => recruit.CharacterInfo.FirstLastName, ShowRecruit);
        }
    }

    /// <summary>
    /// Empties the panel, then puts in it a button from the prefab for each entry, showing the entry's label and calling
    /// onClick with it.
    /// </summary>
    private void ListButtons<T>(GameObject panel, string prefab, IEnumerable<T> entries, Func<T, string> label, Action<T> onClick)
    {
        foreach (Transform child in panel.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (T item in entries)
        {
            GameObject entry = Instantiate(Loader.Instance.LoadAsset(prefab), panel.transform);
            entry.GetComponent<TextMeshProUGUI>().SetText(label(item));
            entry.GetComponent<Button>().onClick.AddListener(() => onClick(item));
        }
    }

    /// <summary>
    /// Offers a recruit of the tavern for hire; hiring takes them out of the city's recruits.
    /// </summary>
    public void ShowRecruit(BaseClass recruit)
    {
        GameObject screen = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/WorldMap/RecruitPartyMemberScreen.prefab"), transform);
        screen.GetComponent<RecruitPartyMemberScreen>().InitScreenForShow(recruit, false);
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
        if (BountyBoardPanel != null && City != null)
        {
            ListButtons(BountyBoardPanel, "Prefabs/UI/WorldMap/BountyNotice.prefab", City.BountyBoardNotices, bounty => bounty.Name, bounty => GuildManager.Instance.AddActiveBounty(bounty.ID));
        }
    }

    public void OnMerchantButtonClicked()
    {
        ShowPanel(MerchantPanel);
        if (MerchantPanel != null && City != null && MerchantPanel.transform.childCount == 0)
        {
            IList<MerchantJsonObject> loadouts = DynamicDataManager.Instance.MerchantData;
            MerchantJsonObject loadout = loadouts.FirstOrDefault(m => m.Tags.Contains(City.CultureName)) ?? loadouts.First(m => m.Tags.Contains("General"));
            foreach (string itemId in loadout.Items)
            {
                GameObject slot = Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/WorldMap/StoreSlot.prefab"), MerchantPanel.transform);
                slot.GetComponent<ItemOnObject>().item = GuildManager.Instance.ItemDataBase.getItemByID(itemId);
            }
        }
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
