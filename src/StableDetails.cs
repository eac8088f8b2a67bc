/// <summary>
/// Stable record with endurance and strength levels and a single stable master slot. Any hire
/// replaces the holder and resets the previous one's job to NONE, and AdvanceDay does nothing.
/// </summary>
class StableDetails : GuildBuildingBaseDetails
	{
		public StableDetails()
		{
            EnduranceLevel = 0;
            StrengthLevel = 0;
		}

	    public int EnduranceLevel { get; set; }

	    public int StrengthLevel { get; set; }

	    public Worker StableMaster { get; set; }

	    public void AdvanceDay()
	    {
	    }

        public override void NewEmployeeHired(ref Worker worker, JobEnum job)
	    {
	        if (StableMaster != null)
	        {
	            StableMaster.CurrentJob = JobEnum.NONE;
	        }

	        StableMaster = worker;
	    }
	}
