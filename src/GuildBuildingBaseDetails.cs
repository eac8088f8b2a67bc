/*
 * Base record for a guild building's level, durability and type. Each instance subscribes to the
 * hire event when constructed, and subclasses override the hire handler.
 */
using UnityEngine;

public class GuildBuildingBaseDetails
{
    public int mCurLevel;
    public float mCurDurability = 1.0f;
    public float mMaxDurability = 1.0f;
    public int mMaxLevel = 1;
    public GuildBuildingsType mType;

    public GuildBuildingBaseDetails()
    {
        EventManager.Instance.OnNewEmployeeHired += NewEmployeeHired;
    }

    public EfficiencyEnum GetCurrentEfficiency()
    {
        return EfficiencyEnum.NORMAL;
    }

    public virtual void NewEmployeeHired(ref Worker worker, JobEnum job)
    {

    }
}
