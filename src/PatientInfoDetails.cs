/*
 * Plain records that pair a patient with a list of injuries, each holding its body part and days
 * left to heal.
 */
using System.Collections.Generic;

public class InjuryDetail
{
    public int mDaysLeftToHeal;
    public BodyPartLocationEnum mBodyPart;
}

internal class PatientInfoDetails
{
    public BaseClass mPatient;
    public List<InjuryDetail> mInjuries = new List<InjuryDetail>();
}
