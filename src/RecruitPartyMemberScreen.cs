using TMPro;
using UnityEngine;

/// <summary>
/// Offers one person to the guild: their portrait, name, class, age and asked salary. Hiring adds
/// them to the roster at that salary; a person met in a scripted event (fromEvent) comes without
/// a salary to haggle over and joins at what they ask. One who has no salary yet asks the middle
/// of the realm's salary tiers (recruitmentLogic). Hired from a town's tavern, they leave the
/// city's recruits.
/// </summary>
public class RecruitPartyMemberScreen : MonoBehaviour
{
    [SerializeField]
    private TioPortraits Portrait;

    [SerializeField]
    private TextMeshProUGUI NameText;

    [SerializeField]
    private TextMeshProUGUI DetailsText;

    [SerializeField]
    private TextMeshProUGUI SalaryText;

    public BaseClass Character { get; private set; }

    public bool FromEvent { get; private set; }

    public int Salary { get; private set; }

    public void InitScreenForShow(BaseClass character, bool fromEvent)
    {
        Character = character;
        FromEvent = fromEvent;
        int[] tiers = DynamicDataManager.Instance.RecruitmentLogic.Salary;
        Salary = character.CurrentSalary > 0 ? character.CurrentSalary : tiers[tiers.Length / 2];
        if (Portrait != null)
            Portrait.SetCharacter(character);
        if (NameText != null)
            NameText.SetText(character.CharacterInfo.FirstLastName);
        if (DetailsText != null)
            DetailsText.SetText(character.ClassNameDisplay + " - Age " + character.CharacterInfo.GetAge());
        if (SalaryText != null)
            SalaryText.SetText(Salary + " " + Utility.CoinAbbrev);
    }

    public void OnHirePressed()
    {
        GuildManager.Instance.AddNewRecruit(Character, Salary);
        InTownHubScreen town = GetComponentInParent<InTownHubScreen>();
        if (town != null)
        {
            town.City.PotentialRecruits.Remove(Character);
            town.OnTavernButtonClicked();
        }
        Destroy(gameObject);
    }

    public void OnDeclinePressed()
    {
        Destroy(gameObject);
    }
}
