/*
 * Holds person data and a PopulationManager singleton that creates ruling-house members, tracks
 * them in all, alive and dead dictionaries, and loads ruler traits from JSON.
 * CreateNewMemberOfHouse clamps the age and has CreateRulerPerson build the person and register it
 * in AllPeople and AlivePeople. It then lists the person under its house in RoyalPeople and merges
 * the parents' land claims. PersonData.AdvanceDay calls KillPerson once the current day passes
 * Deathday; that moves the person from AlivePeople to DeadPeople, while AllPeople keeps them.
 * Awake loads ruler traits from file before filling the fixed character trait lists.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Pathfinding;

public enum Personality { Diligent, Honorable, Treacherous, SelfPreserving}
public enum Stances { Pious, Normal, Lazy, Apostate}  //Religion determines which stances are allowed, and how each Stance is defined

public enum Traits { Ambitious, Content, Vengeful, Selfish, Submissive, Misogynist, Stubborn, Courageous, Scorned, Rash, Humble, Cautious, Opinionated, Miserly}


public class PersonData
{
    /// <summary>
    /// A new id per instance; every person dictionary in PopulationManager is keyed by it.
    /// </summary>
    public ShortGuid UniqueId = Guid.NewGuid();

    public bool IsAlive = true;
    /// <summary>
    /// -1 marks no place in the line of succession; nothing here assigns another value.
    /// </summary>
    public int OrderInLineOfSuccession = -1;
    public List<ShortGuid> ChildrenIds = new List<ShortGuid>();
    public string CultureName = string.Empty;

    public string FirstName;
    public string LastName;

    public string Nickname;

    /// <summary>
    /// Both are day numbers on the WorldInfo.CurrentDaySinceStartOfTime scale; CreateRulerPerson
    /// sets both.
    /// </summary>
    public int Birthday;
    public int Deathday;

    public FamilyData Family;

    private PersonData _spouse;
    /// <summary>
    /// Every assignment, even of the same spouse, marks the owning house's non-aggression pact list
    /// dirty, so Family and that house's entry in SimHouseDataManager must exist before a spouse is
    /// set.
    /// </summary>
    public PersonData Spouse
    {
        get
        {
            return _spouse;
        }
        set
        {
            SimHouseDataManager.Instance.Houses[Family.FamilyHouseId].NonAggressionPactListDirty = true;
            _spouse = value;
        } 
    }

    public bool ChildrensNameTaken;

    public SexEnum Sex;

    public ReligionDetails Religion;
    public string ReligionName { get { return Religion.ReligionName; } }

    /// <summary>
    /// Countdowns drawn at construction; Random.Range with int bounds excludes the maximum, giving
    /// 120 to 239 and 30 to 59 days.
    /// </summary>
    private int NextCheckForBabyInNumDays;
    private int NextCheckForSpouseInNumDays;

    public PersonData()
    {
        NextCheckForBabyInNumDays = UnityEngine.Random.Range(120, 240);

        NextCheckForSpouseInNumDays = UnityEngine.Random.Range(30, 60);
    }

    public virtual void SetReligion(ReligionDetails r)
    {
        Religion = r;
    }

    /// <summary>
    /// Returns a fixed 30 regardless of Birthday; GetChanceToBePregnant reads the age from
    /// WorldInfo instead.
    /// </summary>
    public int NumYearsOld
    {
        get
        {
            return 30;
        }
    }

    /// <summary>
    /// The test is strictly greater, so the person lives through Deathday and dies the next day;
    /// later calls change nothing because KillPerson checks IsAlive.
    /// </summary>
    public void AdvanceDay()
    {
        if (WorldInfo.Instance.CurrentDaySinceStartOfTime > Deathday)
        {
            PopulationManager.Instance.KillPerson(UniqueId);
        }
    }

    /// <summary>
    /// Ages 16 to 39 map to table entries 0 to 23, and each existing child lowers the chance by one
    /// point: age 20 reads entry 4, which is 30, and with two children returns 28. Other ages
    /// return 0, and with enough children the result can drop below 0.
    /// </summary>
    float GetChanceToBePregnant()
    {
        int age = WorldInfo.Instance.GetCurrentAgeFromBirthday(Birthday);
        if (age > 15 && age < (15 + pregnancyChance.Length))
        {
            return pregnancyChance[age - 16] - ChildrenIds.Count;
        }
        return 0;
    }

    //these represent the percent chance at that age to be pregnant any given year. 
    private static float[] pregnancyChance = new float[] { 5, 12, 14, 20, 30, 35, 35, 35, 30, 25, 25, 25, 22, 19, 15, 12, 11, 9, 7, 6, 5, 4, 3, 2, 1 };
}

public enum RulerAttribute { Charm, Diplomacy, Intrique, Martial, Stewardship, Learning, Command, Governance, Warfare, Scheming, Devotion, Total }

/// <summary>
/// Parent ids are ShortGuid.Empty when unknown, which CreateNewMemberOfHouse and CreateRulerPerson
/// test for.
/// </summary>
public class FamilyData
{
    public ShortGuid FamilyHouseId;
    public ShortGuid Mother;
    public ShortGuid Father;

    public SexEnum GenderHeirPreference;
}

public class RelationAward
{
    public string Person;
    public string FamilyName;
    public string RelationReason;
}

public class PopulationManager : MonoBehaviour
{
    static PopulationManager _instance;
    /// <summary>
    /// Maps a house id to the ids of the members created through CreateNewMemberOfHouse, in
    /// creation order.
    /// </summary>
    public Dictionary<ShortGuid, List<ShortGuid>> RoyalPeople = new Dictionary<ShortGuid, List<ShortGuid>>();

    /// <summary>
    /// AllPeople keeps everyone created; AlivePeople and DeadPeople split them by IsAlive and are
    /// changed only through CreateRulerPerson and KillPerson.
    /// </summary>
    public Dictionary<ShortGuid, PersonData> AllPeople = new Dictionary<ShortGuid, PersonData>();
    public Dictionary<ShortGuid, PersonData> AlivePeople = new Dictionary<ShortGuid, PersonData>();
    public Dictionary<ShortGuid, PersonData> DeadPeople = new Dictionary<ShortGuid, PersonData>();
    public Dictionary<RulerTraitsEnum, RulerTraits> Traits = new Dictionary<RulerTraitsEnum, RulerTraits>();

    private Dictionary<RulerTraitCategory, List<RulerTraits>> _TraitsByCategory = new Dictionary<RulerTraitCategory, List<RulerTraits>>();
    private Dictionary<CharacterTraitCategory, List<CharacterTrait>> _CharacterTraitByCategory = new Dictionary<CharacterTraitCategory, List<CharacterTrait>>();

    /// <summary>
    /// Found lazily in the scene; if none exists, the Global prefab is instantiated and its
    /// PopulationManager used, except during shutdown, when null is returned.
    /// ReligionDataManager.Instance instantiates the same prefab.
    /// </summary>
    public static PopulationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PopulationManager)) as PopulationManager;

                //if not, set one up
                if (_instance == null)
                {
                    if (StateManager.Instance.CurrentGameState != GameState.ShuttingDown)
                    {
                        GameObject SceneManagerObj = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/CodeObjects/Global.prefab", BundleEnum.Global), Vector3.zero, Quaternion.identity);
                        _instance = SceneManagerObj.GetComponent<PopulationManager>();
                    }
                }
            }
            return _instance;
        }

    }

    public IDictionary<RulerTraitCategory, List<RulerTraits>> TraitsByCategory
    {
        get
        {
            return _TraitsByCategory;
        }
    }

    public IDictionary<CharacterTraitCategory, List<CharacterTrait>> CharacterTraitByCategory
    {
        get
        {
            return _CharacterTraitByCategory;
        }
    }

    public void Awake()
    {
        // Ruler traits are loaded first; the character trait lists below are fixed in code and
        // replace any list already stored for their category.
        GetTraitsFromFile();

        _CharacterTraitByCategory[CharacterTraitCategory.Personality] = new List<CharacterTrait>();
        _CharacterTraitByCategory[CharacterTraitCategory.Personality].AddRange(new CharacterTrait[] {
            CharacterTrait.Treacherous,
            CharacterTrait.Honorable,
            CharacterTrait.SelfPreserving,
            CharacterTrait.Submissive,
            CharacterTrait.OpenMinded,
            CharacterTrait.Stubborn,
            CharacterTrait.Cautious,
            CharacterTrait.Rash,
            CharacterTrait.Ambitious,
            CharacterTrait.Content,
            CharacterTrait.Thrifty,
            CharacterTrait.Extravagant,
            CharacterTrait.Greedy,
            CharacterTrait.Skeptic,
            CharacterTrait.Optimist,
            CharacterTrait.Harsh,
            CharacterTrait.Merciful,
            CharacterTrait.Charismatic,
            CharacterTrait.Repulsive,
            CharacterTrait.Proud,
            CharacterTrait.Modest,
            CharacterTrait.Insane
        });


        _CharacterTraitByCategory[CharacterTraitCategory.Development] = new List<CharacterTrait>();
        _CharacterTraitByCategory[CharacterTraitCategory.Development].AddRange(new CharacterTrait[] {
            CharacterTrait.Opportunist,
            CharacterTrait.EscapeArtist,
            CharacterTrait.Juggernaut,
            CharacterTrait.Vigilant,
            CharacterTrait.LightFooted,
            CharacterTrait.GuardianAngel,
            CharacterTrait.SecondWind,
            CharacterTrait.FitnessFreak,
            CharacterTrait.Romantic,
            CharacterTrait.Alert,
            CharacterTrait.Swift
        });

    }

    public RulerPerson CreateNewMemberOfHouse(SimRulingHouse house, string firstName, string lastName, SexEnum sex, ShortGuid father, ShortGuid mother, int yearsOld)
    {
        // Age is clamped to 0 to 80, so -5 becomes 0 and 95 becomes 80.
        yearsOld = Mathf.Max(0, yearsOld);
        yearsOld = Mathf.Min(yearsOld, 80);

        if(!RoyalPeople.ContainsKey(house.UNIQUE_ID))
        {
            RoyalPeople[house.UNIQUE_ID] = new List<ShortGuid>();
        }


        // Names are 'FName' and 'LName' followed by a random number from 0 to 49999, the sex is
        // MALE, and the birthday lies yearsOld whole years back: a 30-year-old created on day D is
        // born on D - 30 * DAYS_IN_YEAR.
        RulerPerson ruler = CreateRulerPerson(
            "FName" + UnityEngine.Random.Range(0, 50000),
            "LName" + UnityEngine.Random.Range(0, 50000),
            SexEnum.MALE,
            WorldInfo.Instance.CurrentDaySinceStartOfTime - (WorldInfo.DAYS_IN_YEAR * yearsOld),
            house.UNIQUE_ID,
            father,
            mother
        );

        RoyalPeople[house.UNIQUE_ID].Add(ruler.UniqueId);

        // Claims are inherited only when both parents are known, and both must be RulerPerson
        // entries in AllPeople. The father's claims are listed first and a claim for an area
        // already held is skipped, so for a shared area the father's claim is kept.
        if(father != ShortGuid.Empty && mother != ShortGuid.Empty)
        {
            List<SimClaimToLand> parentalClaims = new List<SimClaimToLand>((AllPeople[father] as RulerPerson).Claims);
            parentalClaims.AddRange(new List<SimClaimToLand>((AllPeople[mother] as RulerPerson).Claims));

            for(int i = 0; i < parentalClaims.Count; i++)
            {
                if(ruler.Claims.Find(c => c.ClaimedArea == parentalClaims[i].ClaimedArea) == null)
                {
                    ruler.Claims.Add(parentalClaims[i]);

                }
            }

        }

        return ruler;
    }



    RulerPerson CreateRulerPerson(string firstName, string lastName, SexEnum sex, int birthday, ShortGuid familyId, ShortGuid father, ShortGuid mother)
    {
        RulerPerson ruler = new RulerPerson();

        ruler.FirstName = firstName;
        ruler.LastName = lastName;

        ruler.Birthday = birthday;
        // Lifespan is 45 to 79 whole years, plus 0 to DAYS_IN_YEAR - 1 extra days, counted from
        // the birthday.
        ruler.Deathday = birthday + (WorldInfo.DAYS_IN_YEAR * UnityEngine.Random.Range(45, 80)) + UnityEngine.Random.Range(0, WorldInfo.DAYS_IN_YEAR);

        ruler.Sex = sex;
        ReligionDetails reli = new ReligionDetails();
        // Devotion is a random int from 0 to 3 cast to ReligiousDevotionStatus; support for the
        // religion is a float from 0.7 to 1.
        reli.DevotionToReligion = (ReligiousDevotionStatus)UnityEngine.Random.Range(0, 4);
        reli.SupportForReligion = UnityEngine.Random.Range(.7f, 1f);
        // A known father passes on his religion name; without one, a random loaded religion is
        // chosen, so ReligionDataManager must have its religions loaded by then.
        if (father != ShortGuid.Empty)
        {
            RulerPerson dad = AllPeople[father] as RulerPerson;
            reli.ReligionName = dad.ReligionName;
        }
        else
        {
            reli.ReligionName = ReligionDataManager.Instance.GetRandomReligion().Name;
        }
            ruler.HouseId = familyId;
        ruler.SetReligion(reli);
       

        ruler.Family = new FamilyData();
        ruler.Family.FamilyHouseId = familyId;
        ruler.Family.Father = father;
        ruler.Family.Mother = mother;
        // Registered before the death-day check, so the person is listed as alive in either case.
        AllPeople[ruler.UniqueId] = ruler;
        AlivePeople[ruler.UniqueId] = ruler;

        // A person whose rolled death day has already passed, such as an 80-year-old with a
        // 60-year lifespan, gets a new death day 10 to 119 days from today.
        if(ruler.Deathday <= WorldInfo.Instance.CurrentDaySinceStartOfTime)
        {
            ruler.Deathday = WorldInfo.Instance.CurrentDaySinceStartOfTime + UnityEngine.Random.Range(10, 120);
        }
        return ruler;
    }

    public void KillPerson(ShortGuid guid)
    {
        // The guid must be in AllPeople or the lookup throws; a dead person stays in AllPeople,
        // and repeated calls do nothing.
        PersonData pd = AllPeople[guid];
        if (pd.IsAlive)
        {
            pd.IsAlive = false;
            AlivePeople.Remove(guid);
            DeadPeople[guid] = pd;

        }
    }


    /// <summary>
    /// Reads DATA_FOLDER + WorldSim/traits.json whole and cuts it into top-level objects by brace
    /// depth before deserializing each: for '[{a}, {b}]' the '[' and ',' are dropped at depth 0,
    /// giving '{a}' and ' {b}', because a space at depth 0 stays in the buffer.
    /// </summary>
    public void GetTraitsFromFile()
    {
        int depth = 0;
        string fileName = "WorldSim/traits.json";

        TextReader tr = new StreamReader(SystemsManager.Instance.DATA_FOLDER + fileName);
        string field = tr.ReadToEnd();

        List<string> objects = new List<string>();
        StringBuilder sb = new StringBuilder();
        foreach (char c in field)
        {
            if (c == '{')
            {
                depth++;
            }
            else if (c == '}')
            {
                depth--;
            }
            sb.Append(c);

            if (depth == 0 && c != ' ')
            {
                if (c == '}')
                {
                    objects.Add(sb.ToString());
                }
                sb = new StringBuilder();
            }
        }


        // Only these four categories get lists; a trait with another category is stored in Traits,
        // then fails at the Add below, and the catch logs it.
        _TraitsByCategory[RulerTraitCategory.Abilities] = new List<RulerTraits>();
        _TraitsByCategory[RulerTraitCategory.Health] = new List<RulerTraits>();
        _TraitsByCategory[RulerTraitCategory.Personality] = new List<RulerTraits>();
        _TraitsByCategory[RulerTraitCategory.Other] = new List<RulerTraits>();

        foreach (string o in objects)
        {
            RulerTraits trait = JsonConvert.DeserializeObject<RulerTraits>(o);

            if (trait != null)
            {
                try
                {

                    // Spaces and dashes are stripped before the enum lookup, so a name
                    // 'Iron-Willed Ruler' looks up IronWilledRuler.
                    string removeSpacesAndDashes = trait.Name.Replace(" ", string.Empty).Replace("-", string.Empty);
                    trait.Type = Utility.GetEnumFromString<RulerTraitsEnum>(removeSpacesAndDashes);
                    trait.CategoryEnum = Utility.GetEnumFromString<RulerTraitCategory>(trait.Category);

                    for (int i = 0; i < trait.ConflictingTraits.Length; i++)
                    {
                        trait.ConflictingTraitEnums.Add(Utility.GetEnumFromString<RulerTraitsEnum>(trait.ConflictingTraits[i]));
                    }

                    // Each effect is 'Attribute:value', so 'Martial:2' splits into type Martial
                    // and value 2; a malformed entry throws and the catch logs it.
                    for (int i = 0; i < trait.AttributeEffect.Length; i++)
                    {
                        AttributeMod attMod = new AttributeMod();
                        string[] split = trait.AttributeEffect[i].Split(':');
                        attMod.Type = Utility.GetEnumFromString<RulerAttribute>(split[0]);
                        attMod.Value = int.Parse(split[1]);
                        attMod.From = new OpinionModifier(null);
                    }

                    // Traits keeps the last trait of a given type, while the category list keeps
                    // every one.
                    Traits[trait.Type] = trait;
                    _TraitsByCategory[trait.CategoryEnum].Add(trait);
                }
                catch (Exception e)
                {
                    Debug.Log("Couldnt parse a trait so things probably won't work correctly. " + e.Message);
                }
            }
        }
    }

}
