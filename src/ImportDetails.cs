/*
 * Plain data for a kingdom's resources and the import requests that cities make for them;
 * ResourceDetails works out how much stock lies above its minimum and can be traded.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;


public class ImportDetails
{
    public string CityId;
    public float AmountRequesting;
    public ResourceId ResourceId;
    public CityDetails CityMakingRequest;
}
public class ResourceDetails
{
    private static float SELLABLE_BUFFER = 0;

    public ResourceId Resource;
    public float CurAmount;  //current amount the kingdom has
    public float MinRequired;
    public float GeneratedAmount; //amount being created each day
   

    public float TotalNeeded;
    public List<ImportDetails> Imports;


    public ResourceDetails(ResourceId resource, float amount, float min, float generated, float totalNeeded, List<ImportDetails> imports)
    {
        this.Resource = resource;
        this.CurAmount = amount;
        this.MinRequired = min;
        this.GeneratedAmount = generated;


        this.Imports = imports;

        this.TotalNeeded = totalNeeded;

    }


    /// <summary>
    /// Current amount minus the minimum minus SELLABLE_BUFFER (0), floored at 0: holding 50 with 30
    /// required gives 20, while holding 20 gives 0.
    /// </summary>
    public float AmountAvailableForTrade
    {
        get
        {
            float result =  CurAmount - MinRequired - SELLABLE_BUFFER;
            if (result <= 0)
            {
                return 0;
            }
            else
            {
                return result;
            }
        }
    }
}
