/*
 * Fills the finances tab from GuildManager's latest monthly report. Each section pairs a titles
 * box with a values box whose lines match by position. One salary row is created per roster
 * member.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class GuildMonthlyReportFinances : MonoBehaviour
{
    public TextMeshProUGUI IncomeTitles;
    public TextMeshProUGUI IncomeValues;
    public TextMeshProUGUI ExpensesTitles;
    public TextMeshProUGUI ExpensesValues;
    public TextMeshProUGUI TotalsTitles;
    public TextMeshProUGUI TotalsValues;
    public TextMeshProUGUI TotalGold;
    public TextMeshProUGUI ProfitGold;
    public TextMeshProUGUI SalariesHeader;
    public TextMeshProUGUI IncomeHeader;
    public TextMeshProUGUI ExpensesHeader;
    public RectTransform SalaryListTransform;
    public GameObject SalaryItemPrefab;

    /// <summary>
    /// Sets the localized headers, then fills the panel; Unity calls Awake once, when the object
    /// first becomes active.
    /// </summary>
    public void Awake()
    {
        SalariesHeader.SetText(ScriptLocalization.tio_Salaries);
        IncomeHeader.SetText(ScriptLocalization.tio_Income);
        ExpensesHeader.SetText(ScriptLocalization.tio_Expenses);
        UpdateFinances();
    }

    /// <summary>
    /// Does nothing when there is no report yet, leaving the texts as authored. Each values string
    /// must keep the line order of its titles string, so a line added to one needs the other too.
    /// </summary>
    public void UpdateFinances()
    {
        GuildMonthlyReportData latestMonthlyReport = GuildManager.Instance.GetLatestMonthlyReport();
        if (latestMonthlyReport != null)
        {
            int baseIncome = latestMonthlyReport.BaseIncome;
            int missionIncome = latestMonthlyReport.MissionIncome;
            int goldLooted = latestMonthlyReport.GoldLooted;
            int goldStolen = latestMonthlyReport.GoldStolen;
            int soldItemsGold = latestMonthlyReport.SoldItemsGold;
            IncomeTitles.SetText("Base Income:\nMission Rewards:\nLooted:\nStolen:\nSold Items:\nMiscellaneous:");
            IncomeValues.SetText(string.Empty + baseIncome + '\n' + missionIncome + '\n' + goldLooted + '\n' + goldStolen + '\n' + soldItemsGold + '\n' + latestMonthlyReport.MiscIncome);
            int salaryCosts = latestMonthlyReport.SalaryCosts;
            int bonusCosts = latestMonthlyReport.SalaryBonusCosts;
            int councilCosts = latestMonthlyReport.CouncilCosts;
            int itemsPurchasedCosts = latestMonthlyReport.GoldSpentOnItems;
            int infirmaryCosts = latestMonthlyReport.InfirmaryCosts;
            int travelCosts = latestMonthlyReport.TravelCosts;
            int miscCosts = latestMonthlyReport.MiscExpenses;
            ExpensesTitles.SetText("Salaries:\nSigning Bonuses:\nCouncil Salaries:\nItems Purchased:\nInfirmary Bills:\nTravel:\nMiscellaneous:");
            ExpensesValues.SetText(string.Empty + salaryCosts + '\n' + bonusCosts + '\n' + councilCosts + '\n' + itemsPurchasedCosts + '\n' + infirmaryCosts + '\n' + travelCosts + '\n' + miscCosts);
            // Shows the gold snapshot taken when the report was generated, not the guild's current
            // gold.
            TotalGold.SetText(latestMonthlyReport.TotalGold.ToString());
            ProfitGold.SetText(latestMonthlyReport.Profit.ToString());
            TotalsTitles.SetText("Monthly Income:\nMonthly Expenses:\nNet:");
            // Net repeats Profit, which ProfitGold also shows.
            TotalsValues.SetText(string.Empty + latestMonthlyReport.TotalGoldIncome + '\n' + latestMonthlyReport.TotalGoldExpenses + '\n' + latestMonthlyReport.Profit);
            // The prefab needs children named Name and Salary carrying TextMeshProUGUI, or Find
            // returns null. Rows are appended under SalaryListTransform.
            foreach (BaseClass baseClass in GuildManager.Instance.GetRoster())
            {
                GameObject child = Object.Instantiate(SalaryItemPrefab, Vector3.zero, Quaternion.identity);
                child.transform.Find("Name").GetComponent<TextMeshProUGUI>().SetText(baseClass.CharacterInfo.FirstLastName);
                child.transform.Find("Salary").GetComponent<TextMeshProUGUI>().SetText(baseClass.CurrentSalary.ToString());
                child.transform.SetParent(SalaryListTransform);
            }
        }
    }
}
