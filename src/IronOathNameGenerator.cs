/// <summary>
/// Supplies character names through one lazily created shared instance. The four getter methods
/// take no input and return fixed string literals, so every call gives the same result. The male
/// and female variants return identical first names and identical last names. Alongside them sits a
/// static array of male first names, which is a class member and so can be read without going
/// through Instance.
/// </summary>
public class IronOathNameGenerator
{
    /// <summary>
    /// Backing field for Instance; it stays null until Instance is first read, and from then on
    /// holds the one object that Instance hands out.
    /// </summary>
    private static IronOathNameGenerator _instance;

    /// <summary>
    /// Checks for null and constructs on the first read; later reads skip construction and return
    /// the cached object.
    /// </summary>
    public static IronOathNameGenerator Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IronOathNameGenerator();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns the same literal on every call; the result depends on no state, input or randomness.
    /// </summary>
    public string GetHumanMaleFirstName()
    {
        return "Gita";
    }

    /// <summary>
    /// Returns a constant last name, the same on every call.
    /// </summary>
    public string GetHumanMaleLastName()
    {
        return "Rhea";
    }

    /// <summary>
    /// The female getters return exactly the strings the male getters return, so choosing a gender
    /// never changes the name produced.
    /// </summary>
    public string GetHumanFemaleFirstName()
    {
        return "Gita";
    }

    public string GetHumanFemaleLastName()
    {
        return "Rhea";
    }

    /// <summary>
    /// Public, non-readonly static array, built once when the class is first used. Any code can
    /// reassign it or change an entry, and every reader then sees that change. Indexing must use 0
    /// to Length - 1. Near-identical spellings such as Sidney and Sydney, or Frederick and
    /// Frederic, are separate entries.
    /// </summary>
    public static string[] MaleFirstName = {"William",
          "John",
          "George",
          "Thomas",
          "James",
          "Arthur",
          "Frederick",
          "Charles",
          "Albert",
          "Robert",
          "Joseph",
          "Alfred",
          "Henry",
          "Ernest",
          "Harry",
          "Harold",
          "Edward",
          "Walter",
          "Frank",
          "Herbert",
          "Richard",
          "Reginald",
          "Percy",
          "Leonard",
          "Samuel",
          "David",
          "Sidney",
          "Francis",
          "Stanley",
          "Fred",
          "Cecil",
          "Horace",
          "Cyril",
          "Wilfred",
          "Sydney",
          "Leslie",
          "Norman",
          "Edwin",
          "Victor",
          "Benjamin",
          "Tom",
          "Hector",
          "Jack",
          "Alexander",
          "Edgar",
          "Bertie",
          "Eric",
          "Philip",
          "Clifford",
          "Redvers",
          "Baden",
          "Bernard",
          "Daniel",
          "Donald",
          "Ralph",
          "Archibald",
          "Stephen",
          "Willie",
          "Peter",
          "Christopher",
          "Hugh",
          "Lewis",
          "Douglas",
          "Gilbert",
          "Ronald",
          "Isaac",
          "Hubert",
          "Maurice",
          "Clarence",
          "Lawrence",
          "Michael",
          "Edmund",
          "Patrick",
          "Percival",
          "Andrew",
          "Matthew",
          "Evan",
          "Wilfrid",
          "Bertram",
          "Louis",
          "Arnold",
          "Kenneth",
          "Gordon",
          "Ivor",
          "Gerald",
          "Abraham",
          "Geoffrey",
          "Owen",
          "Raymond",
          "Oliver",
          "Claude",
          "Alan",
          "Mark",
          "Jesse",
          "Reuben",
          "Roland",
          "Lionel",
          "Alec",
          "Charlie",
          "Howard",
          "Sam",
          "Morris",
          "Vincent",
          "Dennis",
          "Laurence",
          "Martin",
          "Joe",
          "Allan",
          "Jacob",
          "Roberts",
          "Rowland",
          "Wallace",
          "Bert",
          "Anthony",
          "Oswald",
          "Frederic",
          "Archie",
          "Roy",
          "Trevor",
          "Colin",
          "Clement",
          "Jonathan",
          "Joshua",
          "Enoch",
          "Leo",
          "Basil",
          "Ellis",
          "Denis",
          "Eli",
          "Allen",
          "Aubrey",
          "Solomon",
          "Ben",
          "Israel",
          "Cornelius",
          "Nicholas",
          "Nathan",
          "Hyman",
          "Augustus",
          "Vernon",
          "Griffith",
          "Gwilym",
          "Josiah",
          "Noel",
          "Austin",
          "Simon",
          "Jim",
          "Rupert",
          "Roger",
          "Godfrey",
          "Llewellyn",
          "Timothy",
          "Winston",
          "Amos",
          "Elijah",
          "Idris",
          "Adam",
          "Aaron",
          "Lancelot",
          "Morgan",
          "Nathaniel",
          "Moses",
          "Claud",
          "Dudley",
          "Levi",
          "Stuart",
          "Cuthbert",
          "Paul",
          "Brinley",
          "Guy",
          "Emlyn",
          "Nelson",
          "Dick",
          "Montague",
          "Theodore",
          "Harris",
          "Charley",
          "Russell",
          "Job",
          "Ian",
          "Luke",
          "Emmanuel",
          "Jeremiah",
          "Ambrose",
          "Herman",
          "Carl",
          "Emrys",
          "Vivian",
          "Dan",
          "Elias",
          "Myer",
          "Valentine",
          "Felix",
          "Rees",
          "Harvey",
          "Granville",
          "Malcolm",
          "Ephraim",
          "Oscar",
          "Duncan",
          "Wilson"
  };
}
