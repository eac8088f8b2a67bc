/*
 * Registers itself as an I2 Localization parameter source while it is enabled, and answers PARAM1
 * to PARAM3 from GlobalLocParams.
 */
using UnityEngine;
using System;
using I2.Loc;


public class RegisterGlobalParameters : MonoBehaviour, ILocalizationParamsManager
{
    public void OnEnable()
    {
        // The Contains check stops repeated enables from adding duplicates; LocalizeAll then
        // refreshes the text so it picks up this source.
        if (!LocalizationManager.ParamManagers.Contains(this))
        {
            LocalizationManager.ParamManagers.Add(this);
            LocalizationManager.LocalizeAll(true);
        }
    }

    public void OnDisable()
    {
        LocalizationManager.ParamManagers.Remove(this);
    }

    public virtual string GetParameterValue(string ParamName)
    {
        // Each read consumes its slot: if PARAM1 holds "5", the first call returns "5" and the
        // next returns an empty string. Unrecognized names return null.
        string finalString = null;
        if (ParamName == "PARAM1")
        {
            finalString = GlobalLocParams.PARAM1;
            GlobalLocParams.PARAM1 = string.Empty;
        }
        else if (ParamName == "PARAM2")
        {
            finalString = GlobalLocParams.PARAM2;
            GlobalLocParams.PARAM2 = string.Empty;
        }
        else if (ParamName == "PARAM3")
        {
            finalString = GlobalLocParams.PARAM3;
            GlobalLocParams.PARAM3 = string.Empty;
        }

        return finalString;
    }
}
