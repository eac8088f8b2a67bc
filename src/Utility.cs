/*
 * Static helpers shared across the game: rich-text sprite tags and placeholder substitution for
 * dialogue and event text, date and level formatting, colour and texture conversion, RectTransform
 * and screen-space maths, list shuffling, a greedy grid walk, unit factories and CanvasGroup fade
 * coroutines. Most helpers keep no state of their own. The exceptions are the shared RNG used by
 * the unseeded Shuffle and the seeded generator that Shuffle(seed) replaces on every call. Several
 * methods also read game singletons such as WorldInfo, PartyManager, ConversationManager and
 * CameraAnimManager, so those must exist before the methods are called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Utility
{
    public static bool DEBUG_VERSION = true;

    /// <summary>
    /// Single shared generator behind the unseeded Shuffle, so successive shuffles continue one
    /// random sequence.
    /// </summary>
    public static System.Random RNG = new System.Random();

    /// <summary>
    /// TextMeshPro rich-text sprite tags spliced into UI strings; ReplaceTags substitutes
    /// CoinAbbrev for the [CoinName] token.
    /// </summary>
    public static string CoinAbbrev = "<sprite name=\"coin\">";
    public static string LoyaltyIcon = "<sprite name=\"loyalty\">";
    public static string UpIcon = "<sprite name=\"increase\">";
    public static string DownIcon = "<sprite name=\"decrease\">";
    public static string RenownIcon = "<sprite name=\"renown\">";
    public static string CompanyPerksIcon = "<sprite name=\"companyPerks\">";
    public static string ReputationIcon = "<sprite name=\"reputation\">";
    public static string CheckMarkIcon = "<sprite name=\"checkMark\">";
    public static string TimeCostIcon = "<sprite name=\"timeCost\">";
    public static string RosterIcon = "<sprite name=\"rosterSize\">";
    public static string CheckMarkCircleIcon = "<sprite name=\"checkCircle\">";
    public static string Dateicon = "<sprite name=\"dateIcon\">";
    public static string LocationIcon = "<sprite name=\"locationIcon\">";

    /// <summary>
    /// Clamped to the range 1..1080 so callers never divide by zero and never see more than 1080; a
    /// 2160-pixel-tall display reports 1080.
    /// </summary>
    public static int ScreenHeight { get { return Mathf.Min(1080, Mathf.Max(1, Screen.height)); } }
    public static int ScreenWidth { get { return Mathf.Min(1920, Mathf.Max(1, Screen.width)); } }

    /// <summary>
    /// Extension lookup that returns the fallback instead of throwing when the key is missing, e.g.
    /// counts.GetValue(key, 5) gives 5 for an absent key.
    /// </summary>
    public static TV GetValue<TK, TV>(this IDictionary<TK, TV> dict, TK key, TV defaultValue = default(TV))
    {
        return dict.TryGetValue(key, out TV value) ? value : defaultValue;
    }

    /// <summary>
    /// Alpha is dropped. Each channel is clamped and truncated by ToByte, so (1, 0.5, 0) becomes
    /// #FF7F00 because 0.5 × 255 = 127.5 truncates to 127.
    /// </summary>
    public static string ColorToHex(Color c)
    {
        return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
    }

    /// <summary>
    /// Each coordinate is centred on zero and lies within half the size either way; a size of (4,
    /// 2) gives x in [-2, 2] and y in [-1, 1], with z fixed at 0.
    /// </summary>
    public static Vector3 RandomPointInBox(Vector2 size)
    {
        return new Vector3(
            (UnityEngine.Random.value - 0.5f) * size.x,
            (UnityEngine.Random.value - 0.5f) * size.y,
            0f
        );
    }

    /// <summary>
    /// Zero counts as an increase. Values are rounded, and a negative number is shown as its
    /// rounded magnitude in red, so 3.6 gives the increase sprite with 4 and -2.4 gives the
    /// decrease sprite with a red 2.
    /// </summary>
    public static string PositiveOrNegativeArrowsWithText(float number)
    {
        string text = string.Empty;

        if (number >= 0f)
        {
            text = "(" + "<sprite name=\"increase\">" + Mathf.Round(number) + ")";
        }
        else
        {
            text = "(" + "<sprite name=\"decrease\">" + "<color=#cc0000>" + Mathf.Round(-number) + "</color>" + ")";
        }

        return text;
    }

    static byte ToByte(float f)
    {
        // Clamping keeps out-of-range colour components from wrapping when cast. The cast then
        // truncates rather than rounds.
        f = Mathf.Clamp01(f);
        return (byte)(f * 255);
    }

    public static T GetEnumFromString<T>(string text)
    {
        // The parse ignores case, so "fire" matches an enum member named FIRE; a name matching no
        // member makes Enum.Parse throw.
        return (T)Enum.Parse(typeof(T), text, true);
    }

    /// <summary>
    /// Creates a new icon object at the origin and swaps its first child Image sprite for the large
    /// status icon indexed by the resist type's integer value. The returned component belongs to
    /// that new instance, so the caller must parent or destroy it.
    /// </summary>
    public static UiElementWithTooltip GetDebuffIconImage(ResistType type)
    {
        GameObject iconImg =
            UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/Buffs/BuffIcon/BuffIcon.prefab"), Vector3.zero, Quaternion.identity);

        Image img = iconImg.GetComponentInChildren<Image>();
        img.sprite =
            Loader.Instance.LoadSpriteAsset(BuffBase.RESOURCE_STATUS_FOLDER + Resist.LargeIconPrefab[(int)type] + ".png", BundleEnum.UiArt);
        return iconImg.GetComponent<UiElementWithTooltip>();
    }

    /// <summary>
    /// Replaces placeholders of the form {npcName:id} with the matching global NPC's name, e.g.
    /// "Ask {npcName:guard}" becomes "Ask " followed by that NPC's name. The braces and their
    /// contents are always removed, so an unknown id or another prefix simply disappears from the
    /// text.
    /// </summary>
    public static string InsertNpcNames(string text)
    {
        while (true)
        {
            // Each pass handles the first '{' and the first '}'. The loop ends when either brace
            // is no longer found, so an unclosed '{' is left in place.
            int indexOfStart = text.IndexOf('{');
            if (indexOfStart != -1)
            {
                int indexOfEnd = text.IndexOf('}');

                if (indexOfEnd == -1)
                {
                    break;
                }

                string subStringForAdjusting = text.Substring(indexOfStart + 1, indexOfEnd - indexOfStart - 1);
                text = text.Remove(indexOfStart, indexOfEnd - indexOfStart + 1);

                string[] split = subStringForAdjusting.Split(':');

                if (split[0] == "npcName")
                {
                    EventNpcData data = ScriptedDialogueSceneManager.Instance.GetGlobalNpc(split[1]);
                    if (data != null)
                    {
                        text = text.Insert(indexOfStart, data.Name);
                    }
                }
            }
            else
            {
                break;
            }
        }
        return text;
    }

    /// <summary>
    /// Splits a file into top-level brace-delimited chunks by tracking nesting depth. A chunk is
    /// emitted whenever depth is zero after a non-space character, so "{a}\n{b}" yields "{a}", "\n"
    /// and "{b}". A space at depth zero is kept and becomes the start of the next chunk.
    /// </summary>
    public static List<string> GetDataFromFiles(string file)
    {
        int openBracketCount = 0;
        string json = new StreamReader(file).ReadToEnd();
        List<string> jsonObjects = new List<string>();
        StringBuilder data = new StringBuilder();
        foreach (char k in json)
        {
            if (k == '{')
            {
                openBracketCount++;
            }
            else if (k == '}')
            {
                openBracketCount--;
            }
            data.Append(k);
            if (openBracketCount == 0 && k != ' ')
            {
                jsonObjects.Add(data.ToString());
                data = new StringBuilder();
            }
        }
        return jsonObjects;
    }

    /// <summary>
    /// Sets the left inset while keeping the bottom, through offsetMin, which stores left and
    /// bottom as positive distances from the anchors.
    /// </summary>
    public static void RectSetLeft(this RectTransform rt, float left)
    {
        rt.offsetMin = new Vector2(left, rt.offsetMin.y);
    }

    /// <summary>
    /// offsetMax stores right and top as negative offsets, so the value is negated; passing 10
    /// pulls the right edge 10 units inward.
    /// </summary>
    public static void RectSetRight(this RectTransform rt, float right)
    {
        rt.offsetMax = new Vector2(-right, rt.offsetMax.y);
    }

    public static void RectSetTop(this RectTransform rt, float top)
    {
        // Negated for the same reason as RectSetRight: a positive top value moves the top edge
        // down.
        rt.offsetMax = new Vector2(rt.offsetMax.x, -top);
    }

    public static void RectSetBottom(this RectTransform rt, float bottom)
    {
        rt.offsetMin = new Vector2(rt.offsetMin.x, bottom);
    }

    /// <summary>
    /// Reads a packed 0xRRGGBB integer and ignores any bits above the red byte; 0xFF8000 gives (1,
    /// about 0.502, 0) with alpha 1.
    /// </summary>
    public static Color HexToColor(int hex)
    {
        float red = ((hex >> 16) & 0xFF) / 255.0f;
        float green = ((hex >> 8) & 0xFF) / 255.0f;
        float blue = (hex & 0xFF) / 255.0f;

        return new Color(red, green, blue);
    }

    /// <summary>
    /// Returns a CPU-readable copy of a texture that may not be readable. The texture is drawn into
    /// a temporary render texture, and its pixels are read back while that render texture is
    /// active. The previous active target is restored and the temporary one released.
    /// </summary>
    public static Texture2D DuplicateTexture(Texture2D source)
    {
        RenderTexture renderTex = RenderTexture.GetTemporary(
            source.width,
            source.height,
            0,
            RenderTextureFormat.Default,
            RenderTextureReadWrite.Linear);

        Graphics.Blit(source, renderTex);
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTex;
        Texture2D readableText = new Texture2D(source.width, source.height);
        readableText.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
        readableText.Apply();
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(renderTex);
        return readableText;
    }

    /// <summary>
    /// Plain text replacement of three fixed tokens; both party-name variants below call this
    /// first.
    /// </summary>
    public static string ReplaceTags(string text)
    {
        text = text.Replace("[CurrentYear]", WorldInfo.Instance.CurrentYear.ToString());
        text = text.Replace("[CoinName]", CoinAbbrev);
        text = text.Replace("[tempName]", TIO.Quests.QuestAndDialogueLoader.TempName);
        return text;
    }

    /// <summary>
    /// Expands "[FNameP#]", where # is a single digit indexing the current party. "[FNameP1] waves"
    /// becomes the second member's first name followed by " waves". The loop repeats until no token
    /// remains. An index beyond the party size deletes the token with nothing inserted.
    /// </summary>
    public static string ReplaceTagsInStringForScriptedEvents(string text)
    {
        text = ReplaceTags(text);
        string[] tags = new string[1] { "[FNameP" };
        string[] replacements = new string[1] { "[FNameP#]" };
        bool done = false;

        while (!done)
        {
            done = true;
            for (int i = 0; i < tags.Length; i++)
            {
                int start = text.IndexOf(tags[i]);
                if (start != -1)
                {
                    done = false;
                    if (i == 0)
                    {
                        // The character right after the "[FNameP" prefix must be a digit, or
                        // int.Parse throws. Only one digit is read, so indexes 0–9 are possible.
                        int characterToReplace = int.Parse(text[start + tags[i].Length].ToString());

                        IList<BaseClass> party = PartyManager.Instance.GetCurrentParty();
                        if (characterToReplace < party.Count)
                        {
                            BaseClass characterReplaceWith = party[characterToReplace];

                            // Removes exactly the length of "[FNameP#]", nine characters, so the
                            // token must be a single digit followed directly by ']'.
                            text = text.Remove(start, replacements[i].Length);
                            text = text.Insert(start, characterReplaceWith.CharacterInfo.FirstName);
                        }
                        else
                        {
                            text = text.Remove(start, replacements[i].Length);
                        }
                    }
                }
                else
                {
                    break;
                }
            }
        }

        return text;
    }

    /// <summary>
    /// Fisher–Yates shuffle with a generator rebuilt from the seed on each call. The same seed and
    /// list length always produce the same permutation, and the shared RepeatableQuestNumGen field
    /// is overwritten as a side effect.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list, int seed)
    {
        RepeatableQuestNumGen = new System.Random(seed);
        int n = list.Count;
        while (n > 1)
        {
            n--;
            // k is drawn from 0..n inclusive, so an element can stay in place and every
            // permutation is reachable.
            int k = RepeatableQuestNumGen.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    private static System.Random RepeatableQuestNumGen = new System.Random();

    /// <summary>
    /// Same token expansion as the scripted-event variant, but the party member is chosen according
    /// to the current dialogue's party requirement.
    /// </summary>
    public static string ReplaceTagsInStringForDialogue(string text)
    {
        text = ReplaceTags(text);
        string[] tags = new string[1] { "[FNameP" };
        string[] replacements = new string[1] { "[FNameP#]" };
        bool done = false;

        while (!done)
        {
            done = true;
            for (int i = 0; i < tags.Length; i++)
            {
                int start = text.IndexOf(tags[i]);
                if (start != -1)
                {
                    done = false;
                    if (i == 0)
                    {
                        int characterToReplace = int.Parse(text[start + tags[i].Length].ToString());
                        BaseClass characterReplaceWith = null;

                        // With no party requirement, the index selects from living members, and an
                        // out-of-range index falls back to the first living member instead of
                        // deleting the token.
                        if (ConversationManager.Instance.CurrentDialogueObject.PartyMakeupReq == 0)
                        {
                            IList<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty();

                            if (characterToReplace >= party.Count)
                            {
                                characterToReplace = 0;
                            }

                            characterReplaceWith = party[characterToReplace];
                        }
                        else
                        {
                            // With a requirement, the digit indexes the dialogue's required-member
                            // list, and the character is looked up by that entry's player id.
                            characterReplaceWith = PartyManager.Instance.GetPlayerById(ConversationManager.Instance.CurrentDialogueObject.RequiredPartyMembers[characterToReplace].playerId);
                        }

                        text = text.Remove(start, replacements[i].Length);
                        text = text.Insert(start, characterReplaceWith.CharacterInfo.FirstName);
                    }
                }
                else
                {
                    break;
                }
            }
        }

        return text;
    }

    public static double GetLengthOfLine(Vector2 start, Vector2 end)
    {
        // Euclidean distance computed in double precision; (0,0) to (3,4) gives 5.
        return Math.Sqrt(Math.Pow(end.x - start.x, 2) + Math.Pow(end.y - start.y, 2));
    }

    public static Vector3 RoundVectorToNearestWhole(Vector3 v)
    {
        return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
    }

    /// <summary>
    /// Factory that maps a class id string to a new, initialised character object. The "Pugilist"
    /// id creates a Grappler. An id outside these cases leaves the variable null, so the Init call
    /// throws. The object is attached to the stage object only when one is supplied.
    /// </summary>
    public static BaseClass AddCharacterToObject(BaseUnitStageObject obj, string id)
    {
        BaseClass addToObj = null;
        switch (id)
        {
            case "Stormcaller":
                addToObj = new Stormcaller();
                break;
            case "Pugilist":
                addToObj = new Grappler();
                break;
            case "Valkyrie":
                addToObj = new Valkyrie();
                break;
            case "Guardian":
                addToObj = new Guardian();
                break;
            case "Pyrolancer":
                addToObj = new Pyrolancer();
                break;
        }
        addToObj.Init();
        if (obj != null)
        {
            obj.SetCharacterClassObject(addToObj);
        }
        return addToObj;
    }
    /// <summary>
    /// Enemy counterpart of AddCharacterToObject: each EnemyIds value creates its class, so
    /// DeathLord yields a NecromancerBoss. A value outside the listed cases leaves the variable
    /// null before Init is called.
    /// </summary>
    public static BaseEnemy AddEnemyToObject(BaseUnitStageObject obj, EnemyIds id)
    {
        BaseEnemy addToObj = null;
        switch (id)
        {
            case EnemyIds.Skeleton:
                addToObj = new SkeletonEnemy();
                break;
            case EnemyIds.SkeletonArcher:
                addToObj = new SkeletonArcherEnemy();
                break;
            case EnemyIds.SkeletonBrute:
                addToObj = new SkeletonBruteEnemy();
                break;
            case EnemyIds.SoulConjurer:
                addToObj = new SoulConjurerEnemy();
                break;
            case EnemyIds.DeathLord:
                addToObj = new NecromancerBoss();
                break;
            case EnemyIds.Necrocat:
                addToObj = new NecrocatEnemy();
                break;
            case EnemyIds.Undead:
                addToObj = new UndeadEnemy();
                break;
            case EnemyIds.BountyHunter:
                addToObj = new BountyHunterEnemy();
                break;
            case EnemyIds.OutlawEnforcer:
                addToObj = new OutlawEnforcer();
                break;
            case EnemyIds.OutlawMarksman:
                addToObj = new OutlawMarksman();
                break;
            case EnemyIds.OutlawBackstabber:
                addToObj = new OutlawBackstabber();
                break;
            case EnemyIds.OutlawChief:
                addToObj = new OutlawChief();
                break;
            case EnemyIds.HouseCommander:
                addToObj = new HouseCommander();
                break;
            case EnemyIds.Warhound:
                addToObj = new Warhound();
                break;
            case EnemyIds.RisenGeneral:
                addToObj = new RisenGeneral();
                break;
            case EnemyIds.AdultHoarwulf:
                addToObj = new AdultHoarwulf();
                break;
            case EnemyIds.DireHoarwulf:
                addToObj = new DireHoarwulf();
                break;
            case EnemyIds.RisenScourge:
                addToObj = new RisenScourge();
                break;
            case EnemyIds.YoungHoarwulf:
                addToObj = new YoungHoarwulf();
                break;
            case EnemyIds.AncientWealdere:
                addToObj = new AncientWealdere();
                break;
            case EnemyIds.BuckWealdere:
                addToObj = new BuckWealdere();
                break;
            case EnemyIds.DoeWealdere:
                addToObj = new DoeWealdere();
                break;
            case EnemyIds.CharionBehemoth:
                addToObj = new CharionBehemoth();
                break;
            case EnemyIds.MatureCharion:
                addToObj = new MatureCharion();
                break;
            case EnemyIds.CharionBroodling:
                addToObj = new CharionBroodling();
                break;
            case EnemyIds.OutlawBladedancer:
                addToObj = new OutlawBladedancer();
                break;
            case EnemyIds.NullbeastDisrupter:
                addToObj = new NullbeastDisrupter();
                break;
            case EnemyIds.NullbeastPrime:
                addToObj = new NullbeastPrime();
                break;
            case EnemyIds.NullbeastStalker:
                addToObj = new NullbeastStalker();
                break;
            case EnemyIds.BrightmaneCub:
                addToObj = new BrightmaneCub();
                break;
            case EnemyIds.BrightmaneHunter:
                addToObj = new BrightmaneHunter();
                break;
            case EnemyIds.BrightmaneKing:
                addToObj = new BrightmaneKing();
                break;
            case EnemyIds.Dreadknight:
                addToObj = new Dreadknight();
                break;
            case EnemyIds.Temptress:
                addToObj = new Temptress();
                break;
            case EnemyIds.Tormentor:
                addToObj = new Tormentor();
                break;
        }
        addToObj.Init();
        if (obj != null)
        {
            obj.SetCharacterClassObject(addToObj);
        }
        return addToObj;
    }

    /// <summary>
    /// Day numbers start at zero, and years count from zero using DAYS_IN_YEAR independently of the
    /// month arithmetic. If DAYS_IN_MONTH is 30, day 45 becomes day 16 of MONTH_NAMES[1], suffixed
    /// from DAY_ENDING[15].
    /// </summary>
    public static string GetDateString(int currentDaySinceStartOfTime)
    {
        // Month is every 30 days.
        int monthIndex = (currentDaySinceStartOfTime / WorldInfo.DAYS_IN_MONTH) % WorldInfo.MONTHS_IN_YEAR;
        int dayIndex = (currentDaySinceStartOfTime % WorldInfo.DAYS_IN_MONTH) + 1;
        int year = currentDaySinceStartOfTime / WorldInfo.DAYS_IN_YEAR;

        string monthName = WorldInfo.MONTH_NAMES[monthIndex];
        string dayName = dayIndex.ToString() + WorldInfo.DAY_ENDING[dayIndex - 1];

        return dayName + " OF " + monthName + ", " + year.ToString();
    }

    /// <summary>
    /// This method takes two dates and returns a fancy string that
    /// says how long has passed between the dates in years and days.
    /// </summary>
    public static string GetDateDifferenceString(int curDate, int oldDate)
    {
        // The year part is omitted when less than one year has passed, but days are always shown.
        // A difference of DAYS_IN_YEAR + 1 gives "1 year, 1 day", and a difference of zero gives
        // "0 days".
        string dateString = string.Empty;

        int dateDiff = curDate - oldDate;

        // dateDiff / DAYS_IN_YEAR is already integer division, so FloorToInt receives a whole
        // number. For negative differences the division truncates toward zero.
        int year = Mathf.FloorToInt(dateDiff / WorldInfo.DAYS_IN_YEAR);
        int numDays = dateDiff % WorldInfo.DAYS_IN_YEAR;
        if (year > 1)
        {
            dateString = year + " years, ";
        }
        else if (year == 1)
        {
            dateString = year + " year, ";
        }

        if (numDays == 1)
        {
            dateString += numDays + " day";
        }
        else
        {
            dateString += numDays + " days";
        }
        return dateString;
    }

    /// <summary>
    /// Separating-axis test between the segment p1–p2 and an axis-aligned box. e is the segment's
    /// half vector, f is the box's half extents, and p is the segment midpoint relative to the box
    /// centre. For p1 (0,0), p2 (10,0) and a box from (4,-1) to (6,1), e = (5,0), f = (1,1) and p =
    /// (0,0), so every test passes and the result is true.
    /// </summary>
    public static bool CheckForAABBWithLine(Vector2 p1, Vector2 p2, Vector2 min, Vector2 max)
    {
        Vector2 e = (p2 - p1) * 0.5f;
        Vector2 f = (max - min) * 0.5f;
        Vector2 p = p1 + e - (min + max) * 0.5f;

        Vector2 b = new Vector2(System.Math.Abs(e.x), System.Math.Abs(e.y));

        // Widens only the final cross-product test by one world unit, so segments passing within
        // about that distance of a box corner still count as hits.
        float epsilon = 1;

        // The first two tests reject segments whose extent on the x or y axis cannot overlap the
        // box.
        if (Mathf.Abs(p[0]) > f[0] + b[0]) return false;
        if (Mathf.Abs(p[1]) > f[1] + b[1]) return false;

        // Projects both shapes onto the segment's normal; a gap there separates them even when
        // both axis tests overlap.
        if (Mathf.Abs(e[0] * p[1] - e[1] * p[0]) > f[0] * b[1] + f[1] * b[0] + epsilon)
            return false;

        return true;
    }

    /// <summary>
    /// Unseeded Fisher–Yates shuffle drawing from the shared RNG, so its results differ between
    /// runs.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = RNG.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    public static Vector3 GetMouseToWorldCoord()
    {
        // Steps along the camera ray through the cursor by a distance equal to the camera's z
        // coordinate, so the result depends on the camera's depth position.
        Ray mouseRay = CameraAnimManager.GetCamera().ScreenPointToRay(TioInputManager.Instance.CursorPosition);
        Vector3 mousePosInWorld = mouseRay.origin + mouseRay.direction * CameraAnimManager.GetCamera().transform.position.z;
        return mousePosInWorld;
    }

    public static int GetCurrentLevelBasedOnXP(int xp)
    {
        // Level 1 is 0-999 XP, 2 is 1000-1999 XP, 3 is 2000-2999 XP, etc.
        return (xp / 1000) + 1;
    }

    public static bool IsMagicalDamageType(DamageType type)
    {
        // Only the ten listed types count as magical; any other DamageType value returns false.
        return type == DamageType.CHARM ||
              type == DamageType.DARK ||
              type == DamageType.FEAR ||
              type == DamageType.FIRE ||
              type == DamageType.FORCE ||
              type == DamageType.FREEZE ||
              type == DamageType.FROST ||
              type == DamageType.GENERIC_MAGIC ||
              type == DamageType.LIGHTNING ||
              type == DamageType.EARTH;
    }

    public static void FadeInOutCanvasGroup(CanvasGroup group, float time, float startVal, float endVal, float delay)
    {
        // The alpha is set right away so the group shows the start value during any delay. The
        // coroutine runs on SystemsManager because this static class cannot start one itself.
        group.alpha = startVal;
        SystemsManager.Instance.StartChildCoroutine(_fader(group, time, startVal, endVal, delay));
    }

    private static System.Collections.IEnumerator _fader(CanvasGroup group, float time, float startVal, float endVal, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        TinyTween.FloatTween fader = new TinyTween.FloatTween();
        fader.Start(startVal, endVal, time, TinyTween.ScaleFuncs.Linear);
        // The loop stops early if the CanvasGroup is destroyed mid-fade, and the final write is
        // skipped in that case.
        while (fader.State == TinyTween.TweenState.Running && group != null)
        {
            fader.Update(Time.deltaTime);
            group.alpha = fader.CurrentValue;
            yield return null;
        }

        if (group != null)
        {
            // The last tween value is written once more so the group ends on the value the tween
            // finished at.
            group.alpha = fader.CurrentValue;
        }
    }

    public static System.Collections.IEnumerator ShowHide(bool show, CanvasGroup group, float speed)
    {
        return ShowHide(show, group, speed, 0f);
    }

    /// <summary>
    /// Fades at a fixed three alpha units per second, so a full show or hide takes about a third of
    /// a second. The alpha is snapped to exactly 1 or 0 at the end to remove overshoot. The caller
    /// must run this as a coroutine.
    /// </summary>
    public static System.Collections.IEnumerator ShowHide(bool show, CanvasGroup group, float speed, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        if (show)
        {
            while (group.alpha < 1.0f)
            {
                group.alpha += 3.0f * Time.deltaTime;
                yield return null;
            }
            group.alpha = 1;
        }
        else
        {
            while (group.alpha > 0.0f)
            {
                group.alpha -= 3.0f * Time.deltaTime;
                yield return null;
            }
            group.alpha = 0;
        }
    }

    /// <summary>
    /// ReadPixels copies from the active render target, so rTex is made active first. It is still
    /// the active target when the method returns.
    /// </summary>
    public static Texture2D getTexture2DFromRenderTexture(RenderTexture rTex)
    {
        Texture2D t2d = new Texture2D(rTex.width, rTex.height);
        RenderTexture.active = rTex;
        t2d.ReadPixels(new Rect(0f, 0f, (float)rTex.width, (float)rTex.height), 0, 0);
        t2d.Apply();
        return t2d;
    }

    /// <summary>
    /// Picks a uniformly random point inside the collider's world-space bounds, with z fixed at 0.
    /// </summary>
    public static Vector3 GetPointInCollider(BoxCollider2D area)
    {
        Bounds b = area.bounds;
        Vector3 c = b.center;

        float goalCoordX = UnityEngine.Random.Range(c.x - b.extents.x, c.x + b.extents.x);
        float goalCoordY = UnityEngine.Random.Range(c.y - b.extents.y, c.y + b.extents.y);
        return new Vector3(goalCoordX, goalCoordY, 0);
    }

    /// <summary>
    /// Converts units to pixels using the orthographic scale, rounds, converts back, then rounds to
    /// a whole unit. With a 1080-pixel screen and orthographic size 5 there are 108 pixels per
    /// unit, so 2.3 units becomes 248 pixels, then 2.296 units, and returns 2.
    /// </summary>
    public static int RoundToNearestPixel(float unityUnits, Camera viewingCamera)
    {
        float valueInPixels = (Screen.height / (viewingCamera.orthographicSize * 2)) * unityUnits;

        // Round to the nearest pixel.
        valueInPixels = Mathf.Round(valueInPixels);

        // Convert back to Unity units.
        float result = valueInPixels / (Screen.height / (viewingCamera.orthographicSize * 2));

        return Mathf.RoundToInt(result);
    }

    /// <summary>
    /// Greedy depth-first walk from the start tile to the first tile flagged isEntrance in the
    /// grid's enumeration order. Only occupied neighbours are walkable. Each step takes the
    /// unvisited, non-dead-end neighbour nearest the exit in straight-line distance, and the walk
    /// backtracks when none is left. The result runs from start to exit and is empty if every
    /// branch fails.
    /// </summary>
    public static List<TileObject> Pathfind(TileObject[,] grid, Vector2 startingPoint)
    {
        List<TileObject> path = new List<TileObject>();
        List<TileObject> deadEnds = new List<TileObject>();

        path.Add(grid[(int)startingPoint.x, (int)startingPoint.y]);

        // If no tile is flagged as the entrance, the target stays at (0,0).
        Vector2 exit = Vector2.zero;
        foreach (TileObject t in grid)
        {
            if (t != null)
            {
                if (t.isEntrance)
                {
                    exit = new Vector2(t.x, t.y);
                    break;
                }
            }
        }

        while (path.Count > 0)
        {
            TileObject curObj = path[path.Count - 1];

            if (curObj.x == exit.x && curObj.y == exit.y)
            {
                break;
            }
            else
            {
                // Neighbour slots are filled in the order +x, -x, +y, -y. The strict less-than
                // comparison below gives ties to the earliest slot.
                TileObject[] neighbors = new TileObject[4];
                if (curObj.x + 1 < grid.GetLength(0))
                {
                    if (grid[curObj.x + 1, curObj.y] != null)
                    {
                        if (grid[curObj.x + 1, curObj.y].occupied)
                        {
                            neighbors[0] = grid[curObj.x + 1, curObj.y];
                        }
                    }
                }
                if (curObj.x - 1 >= 0)
                {
                    if (grid[curObj.x - 1, curObj.y] != null)
                    {
                        if (grid[curObj.x - 1, curObj.y].occupied)
                        {
                            neighbors[1] = grid[curObj.x - 1, curObj.y];
                        }
                    }
                }
                if (curObj.y + 1 < grid.GetLength(1))
                {
                    if (grid[curObj.x, curObj.y + 1] != null)
                    {
                        if (grid[curObj.x, curObj.y + 1].occupied)
                        {
                            neighbors[2] = grid[curObj.x, curObj.y + 1];
                        }
                    }
                }
                if (curObj.y - 1 >= 0)
                {
                    if (grid[curObj.x, curObj.y - 1] != null)
                    {
                        if (grid[curObj.x, curObj.y - 1].occupied)
                        {
                            neighbors[3] = grid[curObj.x, curObj.y - 1];
                        }
                    }
                }
                // Starting value larger than any distance inside a grid smaller than 99999 tiles
                // across.
                float minDist = 99999;
                TileObject closest = null;
                for (int i = 0; i < 4; i++)
                {
                    if (neighbors[i] != null)
                    {
                        if (!deadEnds.Contains(neighbors[i]))
                        {
                            if (!path.Contains(neighbors[i]))
                            {
                                float dist = Vector2.Distance(new Vector2(neighbors[i].x, neighbors[i].y), exit);
                                if (dist < minDist)
                                {
                                    minDist = dist;
                                    closest = neighbors[i];
                                }
                            }
                        }
                    }
                }

                if (closest != null)
                {
                    path.Add(closest);
                }
                else
                {
                    // A tile with no usable neighbour is recorded as a dead end so that later
                    // steps never return to it, then popped to backtrack.
                    deadEnds.Add(path[path.Count - 1]);
                    path.RemoveAt(path.Count - 1);
                }
            }
        }

        return path;
    }

    public static Vector3 GetScreenPositionForUI(Transform transform, RectTransform canvas, Camera cam)
    {
        return GetScreenPositionForUI(transform.position, canvas, cam);
    }

    /// <summary>
    /// Converts the world position to screen pixels with the animated camera, then shifts it by the
    /// canvas size scaled by the current zoom level.
    /// </summary>
    public static Vector3 GetScreenPositionForUI(Vector3 transformPos, RectTransform canvas, Camera cam)
    {
        Vector3 pos;

        float width = canvas.sizeDelta.x;
        float height = canvas.sizeDelta.y;

        float x = CameraAnimManager.GetCamera().WorldToScreenPoint(transformPos).x;
        float y = CameraAnimManager.GetCamera().WorldToScreenPoint(transformPos).y;

        pos = new Vector3(x - width * CameraAnimManager.Instance.CameraZoomLevel, y - height * CameraAnimManager.Instance.CameraZoomLevel);
        return pos;
    }

    /// <summary>
    /// Viewport coordinates (0..1) are scaled by the canvas rect size. With the adjustment, the
    /// origin moves to the canvas centre, so viewport (0.5, 0.5) on a 1920×1080 canvas gives (960,
    /// 540), which becomes (0, 0).
    /// </summary>
    public static Vector3 GetScreenPosFromWorldPosWithCanvas(Vector3 worldPos, RectTransform CanvasRT, bool adjustForScreenOffset)
    {
        Vector2 viewportPosition = Camera.main.WorldToViewportPoint(worldPos);
        float height = CanvasRT.rect.height;
        float width = CanvasRT.rect.width;

        Vector2 proportionalPosition = new Vector2(viewportPosition.x * width, viewportPosition.y * height);
        if (adjustForScreenOffset)
        {
            return proportionalPosition + new Vector2((-width / 2), -height / 2);
        }

        return proportionalPosition;
    }

    public static Vector3 GetScreenPositionFromWorldPosition(this Vector3 worldPos)
    {
        // Extension form that goes straight through the animated camera, with no canvas scaling.
        return CameraAnimManager.GetCamera().WorldToScreenPoint(worldPos);
    }

    /// <summary>
    /// Finds a type by its name.
    /// </summary>
    /// <param name="typeName">The name of the type to find.</param>
    /// <param name="useFullName">Value indicating whether to search by the full name of the type.</param>
    /// <param name="ignoreCase">Value indicating whether to ignore comparing type name's case</param>
    /// <returns>The found type, otherwise <c>null</c>.</returns>
    public static Type FindType(string typeName, bool useFullName = false, bool ignoreCase = false)
    {
        // Scans every loaded assembly in load order and returns the first match. Asm.GetTypes can
        // throw when an assembly's types fail to load.
        if (string.IsNullOrEmpty(typeName))
        {
            return null;
        }

        StringComparison stringComparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

        if (useFullName)
        {
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Type type in asm.GetTypes())
                {
                    if (String.Equals(type.FullName, typeName, stringComparison))
                    {
                        return type;
                    }
                }
            }
        }
        else
        {
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Type type in asm.GetTypes())
                {
                    if (String.Equals(type.Name, typeName, stringComparison))
                    {
                        return type;
                    }
                }
            }
        }
        return null;
    }

    public static IEnumerable<string> GetSubStrings(string input, string start, string end)
    {
        // The capture is non-greedy, so with start "[" and end "]" the input "a[x]b[y]" yields "x"
        // then "y". Because '.' excludes newlines, a span crossing a line break is not matched.
        // Matching is lazy and runs only as the result is enumerated.
        Regex r = new Regex(Regex.Escape(start) + "(.*?)" + Regex.Escape(end));
        MatchCollection matches = r.Matches(input);
        foreach (Match match in matches)
            yield return match.Groups[1].Value;
    }

    public static string RemoveBetween(string s, char begin, char end)
    {
        // Both delimiters are backslash-escaped and removed along with the text between them,
        // non-greedily; ("a(b)c(d)e", '(', ')') returns "ace".
        Regex regex = new Regex(string.Format("\\{0}.*?\\{1}", begin, end));
        return regex.Replace(s, string.Empty);
    }
}
