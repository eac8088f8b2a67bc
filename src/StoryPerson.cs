/*
 * Describes a story character: names, pronouns that follow sex, birth day, race, culture, religion
 * and backstory entries. The constructor blanks the names and rolls a random religion and devotion
 * level. Age and birth year divide day counts by WorldInfo.DAYS_IN_YEAR. SaveData and LoadData
 * handle the same fields in the same order, ending with a count followed by each backstory
 * element.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoryPerson {
	
	private SexEnum mSex;

	private int mCurrentDay;
	private int mLastSimDay;
	private int mNextSimDay;

    public string CultureName = string.Empty;

    public List<BackstoryForPerson> BackstoryElements = new List<BackstoryForPerson>();
	public ReligionDetails Religion;

	public StoryPerson() {

        FirstName = string.Empty;
        LastName = string.Empty;
        Title = string.Empty;

        Religion = new ReligionDetails();
        Religion.ReligionName = ReligionDataManager.Instance.GetRandomReligion().Name;
        // Integer Range excludes 4, so this casts 0 to 3 to a devotion level in the enum's order.
        Religion.DevotionToReligion = (ReligiousDevotionStatus)UnityEngine.Random.Range(0, 4);
    }

    public string FirstName { get; set; }
	public string LastName { get; set; }

	/// <summary>
	/// Lower-case set for use mid-sentence; the capitalized set below is for sentence starts. The
	/// Sex setter fills both sets.
	/// </summary>
	public string pronounSingular { get; set; }
	public string pronounObjective { get; set; }
	public string pronounPossessive { get; set; }

	public string PronounSingular { get; set; }
	public string PronounObjective { get; set; }
	public string PronounPossessive { get; set; }

    public int DayBorn { get; set; }
    public string PlaceOfBirth { get; set; }
    /// <summary>
    /// Birth year on the same day scale as GetAge, rounded to the nearest year.
    /// </summary>
    public int YearBorn { get { return Mathf.RoundToInt(DayBorn / WorldInfo.DAYS_IN_YEAR); } }

    public string ReligionName { get { return Religion.ReligionName; } }

    public string FirstLastName {
		get {
			// Drops the joining space when there is no last name.
			if ( LastName != string.Empty ) {
				return FirstName + " " + LastName;
			} else {
				return FirstName;
			}
		}
	}
	public RaceEnum Race { get; set; }

	public SexEnum Sex {
		get {
			return mSex;
		}
		// Any value other than MALE, FEMALE included, gets she/her pronouns.
		set {
			mSex = value;
			if ( value == SexEnum.MALE ) {
				pronounSingular = "he";
				pronounObjective = "him";
				pronounPossessive = "his";
				PronounSingular = "He";
				PronounObjective = "Him";
				PronounPossessive = "His";
			} else {
				pronounSingular = "she";
				pronounObjective = "her";
				pronounPossessive = "her";
				PronounSingular = "She";
				PronounObjective = "Her";
				PronounPossessive = "Her";
			}
		}
	}

    public string SexString {
        get {
            // Any value other than FEMALE reads as Male, the opposite default from the Sex setter.
            return Sex == SexEnum.FEMALE ? "Female" : "Male";
        }
    }

    public string Title { get; set; }

	public int GetAge() {
		// Whole years between DayBorn and the current world day, rounded.
		return Mathf.RoundToInt((WorldInfo.Instance.CurrentDaySinceStartOfTime - DayBorn) / WorldInfo.DAYS_IN_YEAR);
	}

	public virtual void AdvanceDay() {
		// Compares the day before the increment. Once it passes mLastSimDay + mNextSimDay, the
		// marks restart from the new day with a gap of 5 to 14, because integer Range excludes 15.
		// Example: last 2 and gap 7 fire when the old day is 10.
		if(mCurrentDay++ > (mLastSimDay + mNextSimDay)) {
			mLastSimDay = mCurrentDay;
			mNextSimDay = Random.Range(5, 15);
		}
	}

    public string PlainTextOriginDescription {
        get {
            return "GET THE DESCRIPTION!";
        }
    }

    /// <summary>
    /// LoadData must read back in exactly this order.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(FirstName);
        writer.Write(LastName);
        writer.Write(PlaceOfBirth);
        writer.Write(DayBorn);
        writer.Write(Sex);
        writer.Write(Race);
        writer.Write(Title);

        writer.Write(CultureName);

        writer.Write(BackstoryElements.Count);
        for(int i = 0; i < BackstoryElements.Count; ++i) {
            BackstoryElements[i].SaveData(writer);
		}
    }

    public void LoadData(ES2Reader reader)
    {
        FirstName = reader.Read<string>();
        LastName = reader.Read<string>();
        PlaceOfBirth = reader.Read<string>();
        DayBorn = reader.Read<int>();
        // Set through the property, so the pronoun fields, which are not saved, are rebuilt here.
        Sex = reader.Read<SexEnum>();
        Race = reader.Read<RaceEnum>();
        Title = reader.Read<string>();

        CultureName = reader.Read<string>();

        int backstoryElementCount = reader.Read<int>();

        // Replaces the list rather than appending, so loading into an existing person drops the
        // old entries.
        BackstoryElements = new List<BackstoryForPerson>();
        for (int i = 0; i < backstoryElementCount; ++i)
        {
            BackstoryForPerson elem = new BackstoryForPerson();
            elem.LoadData(reader);
            BackstoryElements.Add(elem);
        }
    }
}
