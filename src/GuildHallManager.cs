/*
 * Owns the guild's three building records and its civilian workers. The constructor creates the
 * infirmary, market and stable at level 0 with max level 3, keeping both typed references and a
 * list for lookup by type. Awake then adds six workers for each building. Doctor efficiency is
 * read from the first civilian holding a given medical job, and the daily tick goes only to the
 * infirmary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class GuildHallManager
{
    private HospitalDetails mInfirmaryDetails;
    private MarketDetails mMarketDetails;
    private StableDetails mStableDetails;

    /// <summary>
    /// Holds every building so GetBuildingDetails can search by type. The entries are the same
    /// objects as the three typed fields.
    /// </summary>
    private List<GuildBuildingBaseDetails> mGuildBuildings = new List<GuildBuildingBaseDetails>();
    private List<Worker> mCivilians = new List<Worker>();
    private List<Worker> mDeadCivilians = new List<Worker>();

    public GuildHallManager()
    {
        mInfirmaryDetails = new HospitalDetails();
        mInfirmaryDetails.mType = GuildBuildingsType.GUILD_INFIRMARY;
        mInfirmaryDetails.mCurLevel = 0;
        mInfirmaryDetails.mMaxLevel = 3;
        mGuildBuildings.Add(mInfirmaryDetails);

        mMarketDetails = new MarketDetails();
        mMarketDetails.mType = GuildBuildingsType.GUILD_MARKET;
        mMarketDetails.mCurLevel = 0;
        mMarketDetails.mMaxLevel = 3;
        mGuildBuildings.Add(mMarketDetails);

        mStableDetails = new StableDetails();
        mStableDetails.mType = GuildBuildingsType.GUILD_STABLES;
        mStableDetails.mCurLevel = 0;
        mStableDetails.mMaxLevel = 3;
        mGuildBuildings.Add(mStableDetails);
    }

    public void Awake()
    {
        // Creates eighteen workers, six per building. The constructor argument decides which
        // skills each one rolls.
        for (int i = 0; i < 6; ++i)
        {
            mCivilians.Add(new Worker(GuildBuildingsEnum.INFIRMARY));
        }

        for (int i = 0; i < 6; ++i)
        {
            mCivilians.Add(new Worker(GuildBuildingsEnum.MARKET));
        }

        for (int i = 0; i < 6; ++i)
        {
            mCivilians.Add(new Worker(GuildBuildingsEnum.STABLE));
        }
    }

    /// <summary>
    /// Uses only the first civilian whose job matches. Efficiency is that skill divided by 100, so
    /// skill 42 gives 0.42. No matching worker, or a job other than the three medical ones, gives
    /// 0.
    /// </summary>
    public float GetDoctorEfficiency(JobEnum type)
    {
        float eff = 0.0f;

        var doctors = GetCiviliansOfJobType(type);

        Worker doc = doctors.Count > 0 ? doctors[0] : null;
        if (doc == null)
        {
            eff = 0.0f;
        }
        else
        {
            switch (type)
            {
                case JobEnum.Physician:
                    eff = doc.GetSkillValue(WorkerSkillsEnum.Physician) * 0.01f;
                    break;
                case JobEnum.Apothecary:
                    eff = doc.GetSkillValue(WorkerSkillsEnum.Apothecary) * 0.01f;
                    break;
                case JobEnum.Surgeon:
                    eff = doc.GetSkillValue(WorkerSkillsEnum.Surgeon) * 0.01f;
                    break;
                default:
                    Debug.Log("We have an injury and tried to find the right doctor for it but we couldn't find one.");
                    break;
            }
        }

        return eff;
    }

    public WorkerSkillsEnum GetRequiredDoctorForInjury(BodyPartLocationEnum injuryType)
    {
        // Returns Physician whenever an infirmary record exists, whatever the injury location;
        // Count is returned only when none is found.
        var infirm = (HospitalDetails) mGuildBuildings.Find(h => h.mType == GuildBuildingsType.GUILD_INFIRMARY);
        if (infirm != null)
            return WorkerSkillsEnum.Physician;

        return WorkerSkillsEnum.Count;
    }

    public List<Worker> GetCiviliansOfJobType(JobEnum jobType)
    {
        // FindAll builds a new list, so callers can change it without affecting the roster.
        return mCivilians.FindAll(c => c.CurrentJob == jobType);
    }

    public List<Worker> GetCivilians()
    {
        // Returns the live list, so changes made by callers alter the roster itself.
        return mCivilians;
    }

    public GuildBuildingBaseDetails GetBuildingDetails(GuildBuildingsType type)
    {
        return mGuildBuildings.Find(d => d.mType == type);
    }

    /// <summary>
    /// Moves the worker from the living roster to the dead list.
    /// </summary>
    public void CivilianDied(Worker worker)
    {
        mCivilians.Remove(worker);
        mDeadCivilians.Add(worker);
    }

    public void AddPatientToInfirmary()
    {

    }
    
    public void AdvanceDay()
    {
        // Only the infirmary is advanced here.
        mInfirmaryDetails.AdvanceDay();
    }
}
