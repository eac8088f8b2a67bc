/*
 * Builds a random backstory for each new friendly character from templates loaded from
 * backstories.json. StoryBuilderEngine parses each JSON entry into a BackstoryObject template and
 * groups the templates by category. CreateNewCharacter then draws one template per category in a
 * fixed order (origin, family, childhood, young adult) through GetBackstoryElement, whose weighted
 * roll lets earlier picks satisfy later prerequisites. Each pick becomes a BackstoryForPerson: its
 * bracketed tokens are replaced with the person's details and its traits are given to the
 * character. BackstoryForPerson is the per-person record that SaveData and LoadData write and read
 * in one matching order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TMPro;
using Newtonsoft.Json;


/// <summary>
/// Per-character snapshot of one chosen template: one dialogue line plus its own copies of the
/// template's quest ids and traits, so later changes to the template's lists do not reach it.
/// </summary>
public class BackstoryForPerson
{
	public string Id;
	public BackstoryCategoryEnum Category;
	public string Text;
    public List<string> LoyaltyQuestIds = new List<string>();
    public CharacterGoalEnum Goal = CharacterGoalEnum.None;
    public List<CharacterTrait> Traits = new List<CharacterTrait>();

    public BackstoryForPerson(BackstoryObject obj)
	{
        this.Id = obj.Id;
        this.Category = obj.Category;
        // GetTextForPerson consumes a line from the template's pool, so people given the same
        // template get different lines until the pool is spent.
        this.Text = obj.GetTextForPerson();
        this.LoyaltyQuestIds = new List<string>(obj.LoyaltyQuestIds);
        this.Goal = obj.Goal;
        this.Traits = new List<CharacterTrait>(obj.Traits);
    }

    /// <summary>
    /// Parameterless form, filled in by LoadData after creation.
    /// </summary>
    public BackstoryForPerson()
    {
        
    }

    public string GetDisplayText()
    {
        return Text;
    }
    /// <summary>
    /// The order of fields here is the save format: Id, Category, Text, then the quest id count and
    /// ids, then Goal, then the trait count and traits. LoadData reads in exactly this order, so a
    /// change to one must be matched in the other or stored data will be misread.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write<string>(Id);
        writer.Write<BackstoryCategoryEnum>(Category);
        writer.Write<string>(Text);

        writer.Write(LoyaltyQuestIds.Count);
        foreach(var obj in LoyaltyQuestIds)
        {
            writer.Write<string>(obj);
        }
        writer.Write<CharacterGoalEnum>(Goal);

        writer.Write(Traits.Count);
        foreach(var obj in Traits)
        {
            writer.Write<CharacterTrait>(obj);
        }
    }

    public void LoadData(ES2Reader reader)
    {
        Id = reader.Read<string>();
        Category = reader.Read<BackstoryCategoryEnum>();
        Text = reader.Read<string>();

        // The count written ahead of each list says how many entries follow; for example, a stored
        // 2 means the next two strings are quest ids and Goal comes after them.
        int numLoyaltyQuestIds = reader.Read<int>();
        LoyaltyQuestIds = new List<string>();
        for(int i = 0; i < numLoyaltyQuestIds; i++)
        {
            LoyaltyQuestIds.Add(reader.Read<string>());
        }
        Goal = reader.Read<CharacterGoalEnum>();

        int numTraits = reader.Read<int>();
        Traits = new List<CharacterTrait>();
        for(int i = 0; i < numTraits; i++)
        {
            Traits.Add(reader.Read<CharacterTrait>());
        }
    }
}
/// <summary>
/// Template for one backstory event, built from its JSON form. Besides its data, it carries the
/// state of the weighted draw in GetBackstoryElement (probabilityRangeFrom, probabilityRangeTo,
/// ProbabilityOffset) and the state of its line rotation (DialogueText, UsedDialogueText). This
/// state persists from one character to the next.
/// </summary>
public class BackstoryObject
{
    public string Id;
    public BackstoryCategoryEnum Category;
    public float ProbabilityWeight;
    public int DaysUntilRepeatable;
    /// <summary>
    /// IsUsable compares the current day against this value, and a template is a candidate only
    /// while the current day is later than it.
    /// </summary>
    public int NextDayUsable;
    public float probabilityRangeFrom;
    public float probabilityRangeTo;
    /// <summary>
    /// Grows by one percent of ProbabilityWeight each time the template survives the prerequisite
    /// filter of a draw, and resets to zero when it wins, so templates that keep losing slowly gain
    /// weight.
    /// </summary>
    public float ProbabilityOffset;
    public List<string> StoryPrereq = new List<string>();
    public List<BackstoryPrerequisiteEnum> OtherPreReq = new List<BackstoryPrerequisiteEnum>();
    public List<string> DialogueText = new List<string>();
    public List<string> LoyaltyQuestIds = new List<string>();
    public CharacterGoalEnum Goal = CharacterGoalEnum.None;
    public List<CharacterTrait> Traits = new List<CharacterTrait>();
    /// <summary>
    /// Lines already handed out; GetTextForPerson swaps this list back in once DialogueText is
    /// empty.
    /// </summary>
    public List<string> UsedDialogueText = new List<string>();

    /// <summary>
    /// Set by the DuringWar check in GetBackstoryElement to the house name of the other side of the
    /// war, then used when "[houseNameOfOppositionArmy]" is replaced. It lives on the shared
    /// template, so it holds the value from the most recent matching draw.
    /// </summary>
    public string TempWarOppositionSide = string.Empty;

    public BackstoryObject(BackstoryJsonObject o)
    {
        this.Id = o.Id;
        this.Category = Utility.GetEnumFromString<BackstoryCategoryEnum>(o.Category);
        this.StoryPrereq = new List<string>(o.StoryPrereq);
        for(int i = 0; i < o.OtherPrereq.Length; i++)
        {
            OtherPreReq.Add(Utility.GetEnumFromString<BackstoryPrerequisiteEnum>(o.OtherPrereq[i]));
        }
        for(int i = 0; i < o.Traits.Length; i++)
        {
            Traits.Add(Utility.GetEnumFromString<CharacterTrait>(o.Traits[i]));
        }
        this.DialogueText = new List<string>(o.Text);
        for(int i = 0; i < DialogueText.Count; i++)
        {
            // Pronoun tokens that start a sentence, either after ". " or at the very start of a
            // line, get a capital P so that CreateNewCharacter replaces them with the capitalised
            // pronoun forms.
            DialogueText[i] = DialogueText[i].Replace(". [pronoun", ". [Pronoun");
            if (DialogueText[i].Substring(0, 8) == "[pronoun")
            {
                // Example: "[pronounSingular] ran" loses the "p" at index 1 and gets "P" in its
                // place, becoming "[PronounSingular] ran".
                DialogueText[i] = DialogueText[i].Remove(1, 1);
                DialogueText[i] = DialogueText[i].Insert(1, "P");
            }
        }
        this.ProbabilityWeight = o.ProbabilityWeight;
        this.DaysUntilRepeatable = o.DaysUntilRepeatable;
        this.LoyaltyQuestIds = new List<string>(o.LoyaltyQuest);
        // An empty Goal string in the JSON keeps the default CharacterGoalEnum.None.
        if(o.Goal != string.Empty)
        {
            this.Goal = Utility.GetEnumFromString<CharacterGoalEnum>(o.Goal);
        }
    }

    public bool IsUsable { get { return WorldInfo.Instance.CurrentDaySinceStartOfTime > NextDayUsable; } }

    /// <summary>
    /// Hands out lines without repeats: a random line is moved from DialogueText to
    /// UsedDialogueText and returned. With three lines, three calls return each line once. The
    /// fourth call finds DialogueText empty, takes the used list back as the pool and starts a
    /// fresh used list.
    /// </summary>
    public string GetTextForPerson()
    {
        if(DialogueText.Count == 0)
        {
            DialogueText = UsedDialogueText;
            UsedDialogueText = new List<string>();
        }
        int index = UnityEngine.Random.Range(0, DialogueText.Count);
        string text = DialogueText[index];
        DialogueText.RemoveAt(index);
        UsedDialogueText.Add(text);
        return text;
    }
}
public class StoryBuilderEngine
{
    /// <summary>
    /// Every parsed template; Elements holds the same objects grouped by category.
    /// </summary>
    List<BackstoryObject> BackstoryElements = new List<BackstoryObject>();
	Dictionary<BackstoryCategoryEnum, List<BackstoryObject>> Elements = new Dictionary<BackstoryCategoryEnum, List<BackstoryObject>>();

	public StoryBuilderEngine()
	{
        Debug.Log("SystemsManager.Instance.BASE_FOLDER = " + SystemsManager.Instance.BASE_FOLDER);

        List<string> jsonData = DynamicDataManager.Instance.GetDataFromFiles(SystemsManager.Instance.BASE_FOLDER + "WorldSim/Characters/backstories.json");
        // Creates a list for each enum value from 0 to 4 up front, so Elements[backstory.Category]
        // finds a list for those categories.
        for (int i = 0; i < 5; i++)
            Elements.Add((BackstoryCategoryEnum)i, new List<BackstoryObject>());

        for (int i = 0; i < jsonData.Count; i++)
        {
            // Each entry is parsed on its own, so a bad entry is logged and skipped while the rest
            // still load.
            try
            {
                BackstoryJsonObject jsonObject = JsonConvert.DeserializeObject<BackstoryJsonObject>(jsonData[i]);
                if (jsonObject != null)
                {
                    BackstoryObject backstory = new BackstoryObject(jsonObject);
                    BackstoryElements.Add(backstory);
                    Elements[backstory.Category].Add(backstory);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Couldn't parse the backstories.json file");
            }
        }
	}

    /// <summary>
    /// This is the main function to call and start creating a new character - will pass back their name, birthday, 
    /// birthplace, gender, and all the major backstory events in their life along side the correct language lines.
    /// </summary>
    public StoryPerson CreateNewCharacter(BaseClass character)
    {
        StoryPerson person = new StoryPerson();

        // Characters that are not good guys get an empty StoryPerson with no backstory and no
        // added traits.
        if (character.IsGoodGuy == false)
            return person;

        // Integer Random.Range excludes its upper bound, so the age is 18 to 34 whole years of
        // DAYS_IN_YEAR days plus -120 to 119 days. DayBorn must be set before the childhood draw,
        // which uses it for the war check.
        person.DayBorn = WorldInfo.Instance.CurrentDaySinceStartOfTime - (UnityEngine.Random.Range(18, 35) * WorldInfo.DAYS_IN_YEAR + UnityEngine.Random.Range(-120, 120));

        List<BackstoryObject> characterBackstory = new List<BackstoryObject>();
        // Origin is drawn first, with an empty history. Its Id picks the birth city, and
        // PlaceOfBirth must exist before the childhood draw matches it against the war city lists.
        characterBackstory.Add(GetBackstoryElement(BackstoryCategoryEnum.Origin, characterBackstory, person)); //birthplace

        person.PlaceOfBirth = RealmSimManager.Instance.GetRandomOriginCity(characterBackstory[0].Id);

        person.Sex = UnityEngine.Random.Range(0, 2) == 1 ? SexEnum.Male : SexEnum.Female;
        if (person.Sex == SexEnum.Male)
        {
            person.FirstName = IronOathNameGenerator.Instance.GetHumanMaleFirstName();
            person.LastName = IronOathNameGenerator.Instance.GetHumanMaleLastName();
        }
        else
        {
            person.FirstName = IronOathNameGenerator.Instance.GetHumanFemaleFirstName();
            person.LastName = IronOathNameGenerator.Instance.GetHumanFemaleLastName();
        }

        // Order matters here: each call sees the templates already in characterBackstory, so a
        // later category's StoryPrereq can only be met by an earlier pick.
        characterBackstory.Add(GetBackstoryElement(BackstoryCategoryEnum.Family, characterBackstory, person)); //family
        characterBackstory.Add(GetBackstoryElement(BackstoryCategoryEnum.ChildhoodEvent, characterBackstory, person)); //childhood story
        characterBackstory.Add(GetBackstoryElement(BackstoryCategoryEnum.YoungAdultEvent, characterBackstory, person)); //young adult story

        List<BackstoryForPerson> bsForPersons = new List<BackstoryForPerson>();
        CityDetails birthCity = RealmSimManager.Instance.CitiesDictionary[person.PlaceOfBirth];
        for (int i = 0; i < characterBackstory.Count; i++)
        {
            BackstoryForPerson bsForPerson = new BackstoryForPerson(characterBackstory[i]);
            // Replacement is case-sensitive, which is why the BackstoryObject constructor
            // capitalised sentence-initial pronoun tokens. For example, "[PronounSingular] left
            // home" gets the PronounSingular form.
            bsForPerson.Text = bsForPerson.Text.Replace("[pronounSingular]", person.pronounSingular);
            bsForPerson.Text = bsForPerson.Text.Replace("[pronounObjective]", person.pronounObjective);
            bsForPerson.Text = bsForPerson.Text.Replace("[pronounPossessive]", person.pronounPossessive);
            bsForPerson.Text = bsForPerson.Text.Replace("[PronounSingular]", person.PronounSingular);
            bsForPerson.Text = bsForPerson.Text.Replace("[PronounObjective]", person.PronounObjective);
            bsForPerson.Text = bsForPerson.Text.Replace("[PronounPossessive]", person.PronounPossessive);
            bsForPerson.Text = bsForPerson.Text.Replace("[fullName]", person.FirstLastName);
            bsForPerson.Text = bsForPerson.Text.Replace("[firstName]", person.FirstName);
            bsForPerson.Text = bsForPerson.Text.Replace("[lastName]", person.LastName);
            bsForPerson.Text = bsForPerson.Text.Replace("[birthTown]", person.PlaceOfBirth);
            bsForPerson.Text = bsForPerson.Text.Replace("[birthYear]", person.YearBorn.ToString());
            bsForPerson.Text = bsForPerson.Text.Replace("[className]", character.ClassNameDisplay);
            bsForPerson.Text = bsForPerson.Text.Replace("[houseNameOfOppositionArmy]", characterBackstory[i].TempWarOppositionSide);

            bsForPersons.Add(bsForPerson);

            if (character != null)
            {
                // Each chosen template's traits are added to the character along with its text.
                for(int j = 0; j < bsForPerson.Traits.Count; j++)
                {
                    character.AddTrait(bsForPerson.Traits[j]);
                }
            }
        }
        

        // Random.Range(0,100) gives 0 to 99, so "<= 85" succeeds 86 times in 100. That makes
        // Honorable 86%; otherwise Harsh is added on a 51% roll (about 7% overall). Ambitious,
        // Greedy and Optimist below are each an independent 31% roll.
        if(UnityEngine.Random.Range(0,100) <= 85)
        {
            character.AddTrait(CharacterTrait.Honorable);
        }
        else
        {
            if (UnityEngine.Random.Range(0, 100) <= 50)
            {
                character.AddTrait(CharacterTrait.Harsh);
            }
        }
        if(UnityEngine.Random.Range(0,100) <= 30)
        {
            character.AddTrait(CharacterTrait.Ambitious);
        }
        if (UnityEngine.Random.Range(0, 100) <= 30)
        {
            character.AddTrait(CharacterTrait.Greedy);
        }
        if (UnityEngine.Random.Range(0, 100) <= 30)
        {
            character.AddTrait(CharacterTrait.Optimist);
        }
        

        person.BackstoryElements = bsForPersons;

        return person;
    }

    /// <summary>
    /// Makes a weighted pick of one usable template from a category. Candidates are filtered by
    /// IsUsable, then by StoryPrereq (at least one listed Id must already be in
    /// characterBackstory), then by OtherPreReq (at least one prerequisite must hold). Each
    /// survivor gets the next slice of a running total, sized ProbabilityWeight plus
    /// ProbabilityOffset. Example: weights 10 and 30 with zero offsets give slices 0–10 and 10–40,
    /// and a roll of 25 picks the second. The method changes the survivors' ranges, offsets and
    /// TempWarOppositionSide.
    /// </summary>
    private BackstoryObject GetBackstoryElement(BackstoryCategoryEnum category, List<BackstoryObject> characterBackstory, StoryPerson person)
    {
        List<BackstoryObject> elements = Elements[category].FindAll(f => f.IsUsable);

        float randomRange = 0, startVal = 0;

        for (int i = 0; i < elements.Count; i++)
        {
            BackstoryObject element = elements[i];

            if (element.StoryPrereq.Count > 0)
            {
                bool validOption = false;
                foreach (string storyReq in element.StoryPrereq)
                {
                    if (characterBackstory.Find(e => e.Id == storyReq) != null)
                    {
                        validOption = true;
                        break;
                    }
                }
                if (validOption == false)
                {
                    // Decrementing i after RemoveAt makes the next pass look at the element that
                    // slid into this index.
                    elements.RemoveAt(i--);
                    continue;
                }
            }
            if(element.OtherPreReq.Count > 0)
            {
                bool validOption = false;
                for(int j = 0; j < element.OtherPreReq.Count; j++)
                {
                    BackstoryPrerequisiteEnum prereq = element.OtherPreReq[j];
                    switch (prereq)
                    {
                        case BackstoryPrerequisiteEnum.DuringWar:
                            {
                                // DuringWar is checked only for childhood events; in any other
                                // category it counts as met.
                                if (category != BackstoryCategoryEnum.ChildhoodEvent)
                                {
                                    validOption = true;
                                    break;
                                }
                                int birthday = person.DayBorn;
                                // The window runs from DayBorn to DayBorn + 360*4 days. A war
                                // qualifies only if it started before birth and ended after the
                                // end of that window.
                                int year = person.DayBorn + 360 * 4;

                                for (int k = 0; k < RealmSimManager.Instance.PreviousWars.Count; k++)
                                {
                                    WarObject war = RealmSimManager.Instance.PreviousWars[k];
                                    if (birthday > war.StartDayOfWar && year < war.EndDayOfWar)
                                    {
                                        // The birth city's side sets the opposition: a character
                                        // born on the attacker side faces the defender's house,
                                        // and the reverse. A qualifying war that lists the birth
                                        // city on neither side does not meet the prerequisite.
                                        if (war.AttackerSideCities.Find(c => c.CityName == person.PlaceOfBirth) != null)
                                        {
                                            element.TempWarOppositionSide = war.Defender.HouseName;
                                            validOption = true;
                                            break;
                                        }
                                        else if (war.DefenderSideCities.Find(c => c.CityName == person.PlaceOfBirth) != null)
                                        {
                                            element.TempWarOppositionSide = war.Attacker.HouseName;
                                            validOption = true;
                                            break;
                                        }
                                    }
                                }
                                break;
                            }
                        default:
                            // Any other prerequisite value counts as met here.
                            validOption = true;
                            break;
                    }
                }
                if(validOption == false)
                {
                    elements.RemoveAt(i--);
                    continue;
                }
            }

            element.probabilityRangeFrom = startVal;
            startVal = startVal + element.ProbabilityWeight + element.ProbabilityOffset;
            element.probabilityRangeTo = startVal;

            // Every surviving candidate gains 1% of its weight for later draws; for example,
            // weight 30 adds 0.3. The winner's offset is reset to 0 below, so only the losers keep
            // the gain.
            element.ProbabilityOffset += element.ProbabilityWeight * 0.01f;
        }

        randomRange = startVal;

        // Float Random.Range can return either end of the range, and the check below uses strict
        // comparisons, so a roll landing exactly on a slice edge matches no slice and reaches the
        // fallback.
        float roll = UnityEngine.Random.Range (0, randomRange);
        foreach (BackstoryObject element in elements) 
		{
			if (roll > element.probabilityRangeFrom && roll < element.probabilityRangeTo) {
                
                element.ProbabilityOffset = 0;

                return element;
			}
		}
		Debug.LogError ("Couldn't find a backstory element so returning the first one in the list");
		// Falls back to the first filtered candidate, without resetting its offset.
		return elements [0];
	}
}
