/*
 * Runs one kingdom's daily simulation and the religious pressure its ruling house puts on each
 * county. AdvanceDay advances every county, and every tenth day it starts DoReligionUpdate as a
 * coroutine through SystemsManager. That update spreads its work over frames and changes ruler and
 * population faith. It reads Capital.Ruler through Liege, so Capital must be set before the first
 * day runs. AreBordersOpenWithNeighbor decides open borders from the reputation between the two
 * capitals' ruling houses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Kingdom
{
    #region fields

    public CityDetails Capital;

    /// <summary>
    /// The cities that belong to this kingdom. Both the daily advance and the religion pass walk
    /// this list in order.
    /// </summary>
    public List<CityDetails> counties = new List<CityDetails>();
    /// <summary>
    /// Other kingdoms next to this one. RulerPerson.RunSimLogic searches these, plus the ruler's
    /// own kingdom, for marriage partners.
    /// </summary>
    public List<Kingdom> Neighbors = new List<Kingdom>();
    public string Name;
    public string IdName;
    public bool BordersOpen = true;
    public bool IsVisible;

    /// <summary>
    /// This starts at 0, so the first AdvanceDay call always runs the religion logic and then
    /// schedules the next run.
    /// </summary>
    private int NextDayToDoPolicyLogic;

    #endregion fields

    #region properties

    /// <summary>
    /// The ruling house of the capital city. A null Capital throws here.
    /// </summary>
    public SimRulingHouse Liege
    {
        get
        {
            return Capital.Ruler;
        }
    }

    #endregion properties

    #region functions

    public void AdvanceDay()
    {
        for (int i = 0; i < counties.Count; i++)
        {
            counties[i].AdvanceDay();
        }

        if (WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextDayToDoPolicyLogic)
        {
            // The next run is scheduled 10 days ahead. For example, a run on day 100 blocks
            // further runs until day 110.
            NextDayToDoPolicyLogic = WorldInfo.Instance.CurrentDaySinceStartOfTime + 10;
            ReligionStats liegeReligion = ReligionDataManager.Instance.ReligionsDictionary[Capital.Ruler.Data.Religion];
            // The religion pass runs as a coroutine, so its effects land in later frames and not
            // inside this AdvanceDay call.
            SystemsManager.Instance.StartChildCoroutine(DoReligionUpdate());
        }
    }
    private IEnumerator DoReligionUpdate()
    {
        // The first yield defers all religion changes until at least the next frame after
        // scheduling.
        yield return null;

        // There are two modes. When the liege forces religion, both each county ruler and each
        // county's people drift toward the liege's faith. Otherwise, each county's people drift
        // toward their own county ruler's faith.
        if (Liege.Data.ForcesReligionOnOwnPeople)
        {
            for (int i = 0; i < counties.Count; i++)
            {
                ReligionStats r = ReligionDataManager.Instance.ReligionsDictionary[counties[i].MajorReligion.ReligionName];

                //if the ruler has to convert we check if he has to force convert
                if (counties[i].Ruler.PersonInCharge.Religion.ReligionName != Liege.PersonInCharge.Religion.ReligionName)
                {
                    if (counties[i].Ruler.Data.ForcesReligionOnOwnPeople)
                    {
                    }


                    float devotionChange = Liege.PersonInCharge.Religion.SupportForReligion * RealmSimManager.Instance.Variables.Data.ReligionChangeOverTimeThroughForce[(int)Liege.PersonInCharge.Religion.DevotionToReligion] * 2;
                    counties[i].Ruler.PersonInCharge.Religion.SupportForReligion -= devotionChange;

                    // Conversion happens only once support goes strictly below zero. The support
                    // is then reset to the configured post-conversion value and the liege's faith
                    // is adopted.
                    if (counties[i].Ruler.PersonInCharge.Religion.SupportForReligion < 0)
                    {
                        counties[i].Ruler.PersonInCharge.Religion.SupportForReligion = RealmSimManager.Instance.Variables.Data.ReligionSupportAfterConversion;
                        counties[i].Ruler.PersonInCharge.Religion.ReligionName = Liege.PersonInCharge.Religion.ReligionName;
                    }
                }

                //now we check if the people should force convert
                if (counties[i].MajorReligion.ReligionName != Liege.Data.Religion)
                {
                    // The same pressure without the doubling. It is taken from the county's major
                    // religion support each time this pass finds it differs from the liege's
                    // religion.
                    float devotionChange = Liege.PersonInCharge.Religion.SupportForReligion * RealmSimManager.Instance.Variables.Data.ReligionChangeOverTimeThroughForce[(int)Liege.PersonInCharge.Religion.DevotionToReligion];
                    counties[i].MajorReligion.SupportForReligion -= devotionChange;

                    if (counties[i].MajorReligion.SupportForReligion < 0)
                    {
                        counties[i].MajorReligion.SupportForReligion = RealmSimManager.Instance.Variables.Data.ReligionSupportAfterConversion;
                        counties[i].MajorReligion.ReligionName = Liege.PersonInCharge.Religion.ReligionName;
                    }
                }

                // This yields once per county, so a kingdom with N counties spreads this branch
                // over N frames.
                yield return null;
            }
        }
        else
        {
            for (int i = 0; i < counties.Count; i++)
            {
                //if the ruler has to convert we check if he has to force convert
                if (counties[i].MajorReligion.ReligionName != counties[i].Ruler.PersonInCharge.Religion.ReligionName)
                {
                    ReligionStats r = ReligionDataManager.Instance.ReligionsDictionary[counties[i].MajorReligion.ReligionName];
                    // Here the pressure uses the county ruler's support, and the force table is
                    // indexed by the population's own devotion level rather than the ruler's.
                    float devotionChange = counties[i].Ruler.PersonInCharge.Religion.SupportForReligion * RealmSimManager.Instance.Variables.Data.ReligionChangeOverTimeThroughForce[(int)counties[i].MajorReligion.DevotionToReligion];
                    counties[i].MajorReligion.SupportForReligion -= devotionChange;

                    if (counties[i].MajorReligion.SupportForReligion < 0)
                    {
                        counties[i].MajorReligion.SupportForReligion = RealmSimManager.Instance.Variables.Data.ReligionSupportAfterConversion;
                        counties[i].MajorReligion.ReligionName = counties[i].Ruler.PersonInCharge.Religion.ReligionName;
                    }
                    // This yield sits inside the mismatch check, so counties that already share
                    // their ruler's faith do not take a frame.
                    yield return null;
                }
            }
        }
    }

    public bool AreBordersOpenWithNeighbor(Kingdom k)
    {
        // The reputation is looked up with this kingdom's capital ruler as the first house and the
        // neighbor's capital ruler as the second.
        var rep = SimHouseDataManager.Instance.GetReputationDataOfTwoHouses(Capital.Ruler, k.Capital.Ruler);

        // Borders count as open only at friendly relations or better.
        return rep.GetRelationshipStatus() >= HouseRelationship.FRIENDLY;
    }
    #endregion functions
}
