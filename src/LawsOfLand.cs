/*
 * Holds one realm's laws: tax and levy levels, succession rules, religion enforcement and
 * embargoed cities. The tax, levy and succession values have protected setters, so outside code
 * changes them through the Set methods. Each of those methods stores the new value and then fires
 * the matching EventManager event, passing the house that made the change.
 */
using System.Collections.Generic;

public class LawsOfLand
{
    public SimSizeEnum VassalTaxes { get; protected set; }

    public SimSizeEnum CivilianTaxes { get; protected set; }

    public SimSizeEnum PersonalLevies { get; protected set; }

    public SimSizeEnum VassalLevies { get; protected set; }

    public HouseSuccessionRules SuccessionLaw { get; protected set; }

    /// <summary>
    /// Plain public fields like this one and OfficialReligion change without raising any event.
    /// </summary>
    public bool EnforceReligion;

    public List<CityDetails> CitiesWithEmbargo = new List<CityDetails>();

    public string OfficialReligion = string.Empty;

    public LawsOfLand()
    {
    }

    public void SetVassalTaxes(SimSizeEnum taxes, SimRulingHouse h)
    {
        VassalTaxes = taxes;
        EventManager.Instance.TriggerVassalTaxesChanged(taxes, h);
    }

    public void SetCivilianTaxes(SimSizeEnum taxes, SimRulingHouse h)
    {
        CivilianTaxes = taxes;
        EventManager.Instance.TriggerCivilianTaxesChanged(taxes, h);
    }

    public void SetVassalLevies(SimSizeEnum levies, SimRulingHouse h)
    {
        VassalLevies = levies;
        EventManager.Instance.TriggerVassalLeviesChanged(levies, h);
    }

    public void SetPersonalLevies(SimSizeEnum levies, SimRulingHouse h)
    {
        PersonalLevies = levies;
        EventManager.Instance.TriggerPersonalLeviesChanged(levies, h);
    }

    public void SetHouseSuccessionLaw(HouseSuccessionRules rules, SimRulingHouse h)
    {
        SuccessionLaw = rules;
        EventManager.Instance.TriggerHouseSuccessionLawChanged(rules, h);
    }
}
