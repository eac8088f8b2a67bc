/*
 * Generates a random civilian worker: sex, first name, birth date, and a skill table with one
 * entry per WorkerSkillsEnum value. The building argument, or a random building when COUNT is
 * given, selects a setup routine that rolls only that building's skills and records the building.
 * The current job is not set here; it is assigned from outside, and the hire handlers on the
 * building records reset it to NONE when a worker is replaced.
 */
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// One skill's value and ambition; a Worker holds one of these per enum index.
/// </summary>
public class SkillObject
{
    public WorkerSkillsEnum skill;
    public int value;
    public SkillAmbition ambition;
}

public class Worker
{
	private string firstName;
	public bool IsMale;

	private int mBirthDay;
	private int mBirthMonth;
	private int mBirthYear;

	private JobEnum mCurrentJob;
	private GuildBuildingsEnum mJobBuilding;

    /// <summary>
    /// Sized by WorkerSkillsEnum.Count and indexed by each enum's int value, so valid indexes run
    /// from 0 to Count − 1.
    /// </summary>
    private SkillObject[] mSkills = new SkillObject[(int)WorkerSkillsEnum.Count];

	public Worker(GuildBuildingsEnum placeOfWork)
	{
		// The integer Random.Range draws 0–99 and 50–99 counts as male, an even split.
		IsMale = Random.Range(0, 100) >= 50;

		// Every skill starts at value 0 with Low ambition; the setup routine below raises only its
		// building's skills.
		for (int i = 0; i < (int)WorkerSkillsEnum.Count; ++i)
		{
		    mSkills[i] = new SkillObject();

		    mSkills[i].skill = (WorkerSkillsEnum) i;
			mSkills[i].ambition = SkillAmbition.Low;
			mSkills[i].value = 0;
		}

		// Day is 0–59, month 0–1, and age 18–59 years, with every upper bound excluded. CurrentAge
		// hands these three parts to WorldInfo.
		mBirthDay = Random.Range(0, 60);
		mBirthMonth = Random.Range(0, 2);
		mBirthYear = WorldInfo.Instance.CurrentYear - Random.Range(18, 60);

		if (IsMale)
		{
			firstName = IronOathNameGenerator.Instance.GetHumanMaleFirstName();
		}
		else
		{
			firstName = IronOathNameGenerator.Instance.GetHumanFemaleFirstName();
		}

		// COUNT picks a random building from 0 up to, but not including, COUNT. A value the switch
		// doesn't match leaves every skill at zero and the job building at its default.
		if (placeOfWork == GuildBuildingsEnum.COUNT)
		{
			placeOfWork = (GuildBuildingsEnum)Random.Range(0, (int)GuildBuildingsEnum.COUNT);
		}

		switch (placeOfWork)
		{
			case GuildBuildingsEnum.INFIRMARY:
			{
				_SetAsDoctor();
				break;
			}
			case GuildBuildingsEnum.MARKET:
			{
				_SetAsMerchantTrader();
				break;
			}
			case GuildBuildingsEnum.STABLE:
			{
				_SetAsStableMaster();
				break;
			}
		}
	}

    public SkillAmbition Ambition { get; set; }

	/// <summary>
	/// Computed on every read from the stored birth parts, so it follows the world's current date.
	/// </summary>
	public int CurrentAge
	{
	    get
	    {
	        return WorldInfo.Instance.GetCurrentAgeFromBirthday(mBirthDay, mBirthMonth, mBirthYear);
	    }
	}

	public int GetSkillValue(WorkerSkillsEnum skill)
	{
		return mSkills[(int)skill].value;
	}

	public SkillAmbition GetSkillAmbition(WorkerSkillsEnum skill)
	{
		return mSkills[(int)skill].ambition;
	}

	/// <summary>
	/// Returns only the generated first name.
	/// </summary>
	public string FirstLastName
	{
	    get
	    {
	        return firstName;
	    }
	}

	public JobEnum CurrentJob
	{
	    get
	    {
	        return mCurrentJob;
	    }
	    set
	    {
	        mCurrentJob = value;
	    }
	}

	public GuildBuildingsEnum JobBuilding
	{
	    get
	    {
	        return mJobBuilding;
	    }
	}

	/// <summary>
	/// Each doctor skill rolls 1–49, then one of the three, chosen at random, gets +15, so the top
	/// value can reach 64.
	/// </summary>
	private void _SetAsDoctor()
	{
		WorkerSkillsEnum[] SkillsForDoctor = { WorkerSkillsEnum.Physician, WorkerSkillsEnum.Apothecary, WorkerSkillsEnum.Surgeon };

		mSkills[(int)WorkerSkillsEnum.Physician].value = Random.Range(1, 50);
		mSkills[(int)WorkerSkillsEnum.Apothecary].value = Random.Range(1, 50);
		mSkills[(int)WorkerSkillsEnum.Surgeon].value = Random.Range(1, 50);

		mSkills[(int)WorkerSkillsEnum.Physician].ambition = (SkillAmbition)Random.Range(0, (int)SkillAmbition.COUNT);
		mSkills[(int)WorkerSkillsEnum.Apothecary].ambition = (SkillAmbition)Random.Range(0, (int)SkillAmbition.COUNT);
		mSkills[(int)WorkerSkillsEnum.Surgeon].ambition = (SkillAmbition)Random.Range(0, (int)SkillAmbition.COUNT);

		mSkills[(int)SkillsForDoctor[Random.Range(0, SkillsForDoctor.Length)]].value += 15;

		mJobBuilding = GuildBuildingsEnum.INFIRMARY;
	}

	/// <summary>
	/// Merchant and trader each roll 1–49, then one of the two gets +15.
	/// </summary>
	private void _SetAsMerchantTrader()
	{
		WorkerSkillsEnum[] SkillsForMerchantTrader = { WorkerSkillsEnum.Merchant, WorkerSkillsEnum.Trader };

		mSkills[(int)WorkerSkillsEnum.Merchant].value = Random.Range(1, 50);
		mSkills[(int)WorkerSkillsEnum.Trader].value = Random.Range(1, 50);

		mSkills[(int)WorkerSkillsEnum.Merchant].ambition = (SkillAmbition)Random.Range(0, (int)SkillAmbition.COUNT);
		mSkills[(int)WorkerSkillsEnum.Trader].ambition = (SkillAmbition)Random.Range(0, (int)SkillAmbition.COUNT);

		mSkills[(int)SkillsForMerchantTrader[Random.Range(0, SkillsForMerchantTrader.Length)]].value += 15;

		mJobBuilding = GuildBuildingsEnum.MARKET;
	}

	/// <summary>
	/// The single stable skill rolls 1–49 with no bonus.
	/// </summary>
	private void _SetAsStableMaster()
	{
		mSkills[(int)WorkerSkillsEnum.StableMaster].value = Random.Range(1, 50);
		mSkills[(int)WorkerSkillsEnum.StableMaster].ambition = (SkillAmbition)Random.Range(0, (int)SkillAmbition.COUNT);

		mJobBuilding = GuildBuildingsEnum.STABLE;
	}

    public void AdvanceDay()
    {

    }
}
