/*
 * Infirmary record with one physician, one apothecary and one surgeon slot, plus a patient list. A
 * hire is routed by the worker's current job to the matching slot, and the previous holder's job
 * is reset to NONE. Each day, every patient's first injury counts down. At zero, that injury is
 * removed from the character and the list, and a patient with no injuries left returns to the
 * party and leaves the list.
 */
using System.Collections.Generic;

class HospitalDetails : GuildBuildingBaseDetails
{
    private Worker mPhysician;
    private Worker mApothecary;
    private Worker mSurgeon;

    private List<PatientInfoDetails> mPatients = new List<PatientInfoDetails>();

    public HospitalDetails()
    {
        PatientCareLevel = 0;
        ResearchLevel = 0;
        ExpertiseLevel = 0;
    }

    public Worker Physician
    {
        get { return mPhysician; }
    }

    public Worker Apothecary
    {
        get { return mApothecary; }
    }

    public Worker Surgeon
    {
        get { return mSurgeon; }
    }

    public int PatientCareLevel { get; set; }

    public int ResearchLevel { get; set; }

    public int ExpertiseLevel { get; set; }

    /// <summary>
    /// Dispatches on worker.CurrentJob, not on the job argument; a worker with any other job is
    /// ignored.
    /// </summary>
    public override void NewEmployeeHired(ref Worker worker, JobEnum job)
    {
        if (worker.CurrentJob == JobEnum.Physician)
        {
            HirePhysician(ref worker);
        }
        else if (worker.CurrentJob == JobEnum.Apothecary)
        {
            HireApothecary(ref worker);
        }
        else if (worker.CurrentJob == JobEnum.Surgeon)
        {
            HireSurgeon(ref worker);
        }
    }

    public IList<PatientInfoDetails> GetPatientDetails()
    {
        // Read-only wrapper over the live list: callers can't add or remove patients but do see
        // later changes.
        return mPatients.AsReadOnly();
    }

    /// <summary>
    /// Returns a new record linked to the character; it is not added to mPatients here.
    /// </summary>
    public PatientInfoDetails AddNewPatient(BaseClass newPatient)
    {
        PatientInfoDetails patient = new PatientInfoDetails();
        patient.mPatient = newPatient;

        foreach(var inj in newPatient.GetInjuries(false))
        {
        }

        return patient;
    }

    /// <summary>
    /// Replacing a physician sets the previous one's job to NONE before storing the new worker.
    /// </summary>
    public void HirePhysician(ref Worker worker)
    {
        if (mPhysician != null)
        {
            mPhysician.CurrentJob = JobEnum.NONE;
        }

        mPhysician = worker;
    }

    public void HireApothecary(ref Worker worker)
    {
        if (mApothecary != null)
        {
            mApothecary.CurrentJob = JobEnum.NONE;
        }

        mApothecary = worker;
    }

    public void HireSurgeon(ref Worker worker)
    {
        if (mSurgeon != null)
        {
            mSurgeon.CurrentJob = JobEnum.NONE;
        }

        mSurgeon = worker;
    }

    public void AdvanceDay()
    {
        for(int i = 0; i < mPatients.Count; ++i)
        {
            // Only the first injury in each patient's list heals at a time, so injuries are
            // treated in list order.
            mPatients[i].mInjuries[0].mDaysLeftToHeal--;

            // For example, an injury with 3 days left clears on the third call.
            if(mPatients[i].mInjuries[0].mDaysLeftToHeal == 0)
            {
                mPatients[i].mPatient.RemoveInjury(mPatients[i].mInjuries[0].mBodyPart);
                mPatients[i].mInjuries.RemoveAt(0);

                if(mPatients[i].mInjuries.Count == 0)
                {
                    mPatients[i].mPatient.CurrentLocation = PlayerLocation.PARTY;
                    // The i-- after RemoveAt keeps the index on the patient that shifted into this
                    // slot, so none is skipped.
                    mPatients.RemoveAt(i--);
                }
            }
        }
    }
}
