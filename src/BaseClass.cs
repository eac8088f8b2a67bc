/*
 * Represents one combat character, player or enemy, and holds its stats, equipment, skills,
 * conditions, injuries, loyalty, mentorship and relationships, which it writes and reads back in
 * one fixed order. Init fills stats from the per-class config and builds the skill bar and the
 * resist lists. In a fight, StartNewCombatEncounter runs once and StartNewCombatRound once per
 * round; StartCombatTurn prepares each turn, DoAbility runs the chosen skill and EndOfTurn closes
 * the turn. Incoming damage enters through the TakeDamage overloads and DealDamage, which applies
 * resistances, boosters, event mitigation, injuries, defense and overshield before lowering HP or
 * bleed-out pips and leading to knockdown or _OnDeath. Between missions AdvanceDay heals or
 * worsens injuries, expires traits and rolls retirement and old-age death.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Globals;
using I2.Loc;

/// <summary>
/// Base for player characters and enemies alike. Subclasses override the virtual hooks (class
/// resists, damage reduction, death save, sounds, portraits). This class owns the live lists of
/// skills, buffs, debuffs, damage boosters and damage mods, and combat code reads and changes them
/// in place through the Current* properties.
/// </summary>
public class BaseClass
{
    /// <summary>
    /// Column and row pair that GetDesiredCombatPos hands out by index from
    /// mDesiredCombatPositions.
    /// </summary>
    public class DesiredCombatPos
    {
        public CombatPositionCol Col;
        public CombatPositionRow Row;
        public DesiredCombatPos(CombatPositionCol c, CombatPositionRow r)
        {
            Col = c;
            Row = r;
        }
    }


    /// <summary>
    /// Bundle describing one incoming hit, built by the nine-argument TakeDamage, consumed by
    /// DealDamage and then returned to the caller. When an attacking skill is given, number has
    /// already been scaled by that skill's NextDamageReducedByPercent.
    /// </summary>
    public class TakeDamageObject
    {
        public DamageType damageType;
        public float number;
        public BaseClass attacker;
        public bool didWeCrit;
        public ResistType resistType; //if this is not none, it will show as a status above the character
        public BaseSkill attackAbility;
        public DebuffBase debuffThatHurtUs;
        public bool damageFromStartOfTurn;
        /// <summary>
        /// When set, DealDamage skips resistances, vulnerabilities, boosters, event mitigation,
        /// DamageReductionCalculation and DEF. The TakeDamage overloads in this class leave it at
        /// its default of false.
        /// </summary>
        public bool ignoresDefense = false;
        public bool showTakeDamageAnim = true;
    }

    /// <summary>
    /// Assigning UNIQUE_ID goes through its setter, so RealmSimManager.Instance must exist before
    /// any character is constructed. Stats start at zero here; real values come from Init or
    /// LoadData.
    /// </summary>
    public BaseClass()
    {
        UNIQUE_ID = (ShortGuid)System.Guid.NewGuid();
        CurrentLocation = PlayerLocation.PARTY;
        CanBleed = true;
        NumAllowedSummons = 0;
        RemoveFromTurnOrderOnDeath = true;
        EvasionType = EvasionType.DODGE;
        LastSkillWeUsed = null;
        IsBandaged = false;
        IsTargettable = true;
        ClassName = string.Empty;
        ClassDescription = string.Empty;
        InjuryPoints = 0;

        // Bleed-out pips count down while stored HP is at or below zero, one per downed turn start
        // and one per damaging hit. With ten pips, a downed character reaches zero after ten such
        // losses.
        TotalBleedOutPips = 10;
        CurrentBleedOutPips = TotalBleedOutPips;

        // The stat lists are indexed by casting the stat enum to int in GetCoreStat, GetSubStat
        // and the other getters, so entry i must be created for enum value i. Six core stats and
        // thirteen sub stats are built here, and their names are read from the name tables at the
        // same index.
        for (int i = 0; i < 6; i++)
        {
            mCoreStats.Add(new CoreStatObject(0, LocalizationManager.GetTranslation(CharacterStatObject.CoreStatName[i]), LocalizationManager.GetTranslation(CharacterStatObject.CoreStatNameShort[i]), this, (CharacterEnums.CharacterStats)i));
        }
        for (int i = 0; i < 13; i++)
        {
            mSubStats.Add(new SubStatObject(0, LocalizationManager.GetTranslation(CharacterStatObject.SubStatName[i]), LocalizationManager.GetTranslation(CharacterStatObject.SubStatNameShort[i]), this, (CharacterEnums.CharacterSubStats)i));
        }
        CurrentTemperment = Temperment.NORMAL;
        Loyalty = 0f;
        Rank = new CharacterRank();

        // Movement and sprint both start at two. Init then replaces MovementPoints with the class
        // config value.
        MovementPoints = 2;
        SprintPoints = 2;
    }

    /// <summary>
    /// Focus that Init gives to a new character. It is static and writable, so changing it affects
    /// every character initialized afterwards.
    /// </summary>
    public static int STARTING_FOCUS = 60;

    #region Public Vars
    private ShortGuid uniqueId = ShortGuid.Empty;
    /// <summary>
    /// Changing the id re-registers the character. It is removed while the old id is still set and
    /// then added under the new one, so RealmSimManager's entry stays in step. LoadData also goes
    /// through this setter.
    /// </summary>
    public ShortGuid UNIQUE_ID
    {
        get { return uniqueId; }
        set
        {
            RealmSimManager.Instance.RemoveCharacter(this);
            uniqueId = value;
            RealmSimManager.Instance.AddCharacter(this);
        }
    }
    public ClassArchetype Archetype = ClassArchetype.NONE;
    /// <summary>
    /// DoAttackOfOpportunity reads this on the target. A value of false exempts the character from
    /// such attacks.
    /// </summary>
    protected bool mCanBeHitWithAttackOfOpportunity = true;
    public bool CanBeHitWithAttackOfOpportunity { get { return mCanBeHitWithAttackOfOpportunity; } }
    public virtual string ClassNameDisplay { get { return ClassName; } }
    protected virtual bool CanShowViolentDeath { get { return true; } }
    /// <summary>
    /// EnterDungeon replaces this with a fresh record for each dungeon, and CastHeal adds heals to
    /// it.
    /// </summary>
    public LastDungeonStats LastDungeonStats = new LastDungeonStats();
    public CharacterVoicePack VoicePack = new CharacterVoicePack();
    /// <summary>
    /// DestroyStageObject destroys these objects along with the stage object, then starts a new
    /// empty list.
    /// </summary>
    public List<GameObject> DestroyWhenStageObjDestroyed = new List<GameObject>(); //for effects on skills etc.
    /// <summary>
    /// Redirect records. When a skill that can be redirected targets this character, a focus whose
    /// Type matches the skill's damage source sends the hit to focus.Character instead (see
    /// DoAbility). Entries expire as the focused character takes turns.
    /// </summary>
    private List<DamageFocus> mDamageFocuses = new List<DamageFocus>();

    /// <summary>
    /// Running sum of the rounded damage this character takes, added to in DealDamage.
    /// </summary>
    protected int DamageReceivedSinceLastTurn;
    /// <summary>
    /// Filled lazily by DoAttackOfOpportunity with one of this character's WeaponAttack skills.
    /// </summary>
    protected BaseSkill AttackOfOpportunitySkill;
    public BaseSkill LastSkillWeUsed;
    /// <summary>
    /// Static scratch values shared by every character. DealDamage zeroes each one right before
    /// raising its EventManager event. Handlers add their amounts during that call, and DealDamage
    /// reads the total right after, so a value only has meaning inside that window.
    /// </summary>
    public static float OvershieldMitigated;
    public static float DmgMitigation;
    public EvasionSkill EvasionSkill;
    /// <summary>
    /// A counter rather than a flag. While it is above zero, AddDebuff shuts down every incoming
    /// debuff instead of applying it, so several sources can each raise and lower it.
    /// </summary>
    public int ResistAllDebuffsLock;
    public int HexesTraversedOnTurn;
    protected WeaponType mWeaponType;
    public bool IsDead;
    /// <summary>
    /// Created in Init and written by StartNewCombatRound, so Init has to run before combat rounds
    /// begin.
    /// </summary>
    private PassTurn PassTurnSkill;
    /// <summary>
    /// Reset at each turn start and set again when a debuff whose ResourceIcon is "charmed" remains
    /// after debuff processing.
    /// </summary>
    private bool _isCharmed;
    public bool CharacterTurnIsFullyInitialized;
    protected CharacterEnums.CharacterStats mDefenseStat = CharacterEnums.CharacterStats.DEX;

    protected List<BaseSkill> mSkills = new List<BaseSkill>();
    /// <summary>
    /// Filled at the end of Init from each skill's IdName. A later skill with the same IdName
    /// replaces the earlier entry.
    /// </summary>
    protected Dictionary<string, BaseSkill> SkillsByName = new Dictionary<string, BaseSkill>();
    /// <summary>
    /// _RecalculateResists rebuilds these three lists from the class config at Init and at every
    /// turn start. Runtime edits to them therefore last only until this character's next turn.
    /// </summary>
    public List<ResistType> mResists = new List<ResistType>();
    public List<ResistType> mVulnerabilities = new List<ResistType>();
    public List<ResistType> mImmunities = new List<ResistType>();
    #endregion

    #region Getter/Setter
    public EvasionType EvasionType { get; set; }
    private List<CharacterTraitObject> mTraits = new List<CharacterTraitObject>();
    public ResistType MainDamageType { get; protected set; }
    public BaseUnitStageObject StageObject
    {
        get { return mStageObject; }
    }

    /// <summary>
    /// True while a RESTRAIN or TAUNT debuff is present. MovementPoints and SprintPoints then
    /// report zero without changing their stored values, so the points come back once the debuff
    /// ends.
    /// </summary>
    public bool PreventMovingInCombat
    {
        get
        {
            return HasDebuff(ResistType.RESTRAIN) || HasDebuff(ResistType.TAUNT);
        }
    }

    public bool IsBandaged { get; set; }
    public bool IsRetired { get; protected set; }
    public int TotalBleedOutPips { get; set; }
    /// <summary>
    /// Clamped at zero on write, so extra decrements after zero leave it at zero. LoadData writes
    /// the backing field directly and bypasses this clamp.
    /// </summary>
    public int CurrentBleedOutPips
    {
        get { return mCurrentBleedPips; }
        set
        {
            mCurrentBleedPips = Mathf.Max(0, value);
        }
    }

    private int mMovementPoints = 2;
    public int MovementPoints
    {
        get
        {
            return PreventMovingInCombat ? 0 : mMovementPoints;
        }
        protected set
        {
            mMovementPoints = value;
        }
    }
    private int mSprintPoints = 2;
    public int SprintPoints
    {
        get
        {
            return PreventMovingInCombat ? 0 : mSprintPoints;
        }
        protected set
        {
            mSprintPoints = value;
        }
    }
    public int InjuryPoints { get; protected set; }
    /// <summary>
    /// All three must hold: the next turn is not being skipped, stored HP is above zero, and no
    /// current debuff has AttackDisabled set.
    /// </summary>
    public virtual bool CanAttack
    {
        get
        {
            return !SkipNextCombatTurn && GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue > 0 && CurrentDebuffs.Find(d => d.AttackDisabled) == null;
        }
    }
    /// <summary>
    /// STUN blocks evasion and SILENCE blocks focus use. StartCombatTurn disables every skill that
    /// has a focus cost while CanUseFocus is false.
    /// </summary>
    public virtual bool CanEvade { get { return !HasDebuff(ResistType.STUN); } }
    public virtual bool CanUseFocus { get { return !HasDebuff(ResistType.SILENCE); } }
    public bool EndCurrentTurnAsap { get; set; }
    public bool RemoveFromTurnOrderOnDeath { get; protected set; }
    public bool SkipAwakeningSound = true;
    /// <summary>
    /// This class treats FModEvents.Count as the "no sound" value; the Play* methods check for it
    /// before playing anything.
    /// </summary>
    protected FModEvents AwakeningSound = FModEvents.Count;
    public FModEvents BlockDodgeSoundEffect = FModEvents.BlockThud;
    public virtual FModEvents BasicWeaponSfx
    {
        get
        {
            return FModEvents.GenericSwing;
        }
    }
    protected FModEvents DeathCry = FModEvents.Count;
    protected FModEvents ChannelingAudio0 = FModEvents.Count;
    protected FModEvents ChannelingAudio1 = FModEvents.Count;
    public virtual Color ClassTextColor { get { return Color.white; } }
    public virtual string DialoguePortrait { get { return string.Empty; } }
    /// <summary>
    /// StartNewCombatEncounter replaces this with an empty list, and each turn start advances every
    /// taunt's round counter.
    /// </summary>
    public List<TauntedData> TauntedBy = new List<TauntedData>();
    private List<BuffBase> mBuffs = new List<BuffBase>();
    private List<DebuffBase> mDebuffs = new List<DebuffBase>();
    private List<DamageBooster> mDamageBoosters = new List<DamageBooster>();
    private List<OnDamageMod> mOnDamageMods = new List<OnDamageMod>();
    private Item mArmorItem;
    private Item mWeaponItem;
    private Item mArtifactItem;
    private Item mHeadItem;
    public bool CanUndoMovement { get; set; }

    /// <summary>
    /// Only the PARTY location counts, and the constructor places every character there.
    /// </summary>
    public bool IsAvailableForDuty()
    {
        return CurrentLocation == PlayerLocation.PARTY;
    }
    #endregion

    #region General Info
    public PlayerLocation CurrentLocation { get; set; }
    public float Loyalty { get; protected set; } // 0 to 100, this global, but there is small fluctuations to temperment
    public Temperment CurrentTemperment { get; set; }

    public virtual bool CanDoAttackOfOpportunity
    {
        get
        {
            return !IsChanneling();
        }
    }

    /// <summary>
    /// All four conditions must hold: not a student, not a teacher, older than 28 and at least
    /// level 5. A 30-year-old at level 4 therefore returns false.
    /// </summary>
    public bool AvailableToBeMentor
    {
        get
        {
            if (!GuildManager.Instance.ActiveMentorshipsStudent.ContainsKey(UNIQUE_ID) && !GuildManager.Instance.ActiveMentorshipsTeacher.ContainsKey(UNIQUE_ID) && CharacterInfo.GetAge() > 28 && CurrentCharacterLevel >= 5)
            {
                return true;
            }
            return false;
        }
    }

    public bool HasMentor
    {
        get
        {
            return GuildManager.Instance.ActiveMentorshipsStudent.ContainsKey(UNIQUE_ID);
        }
    }

    /// <summary>
    /// Returns a status key rather than a bool, and "true" is the success string. The checks run in
    /// order, so a teacher who also has a mentor reports "IsTeacherAlready".
    /// </summary>
    public string CanHaveMentor
    {
        get
        {
            if (GuildManager.Instance.ActiveMentorshipsTeacher.ContainsKey(UNIQUE_ID))
            {
                return "IsTeacherAlready";
            }
            if (HasMentor)
            {
                return "AlreadyHasMentor";
            }
            if (Rank.Rank == CharacterRankEnum.Master)
            {
                return "IsMaster";
            }
            return "true";
        }
    }

    /// <summary>
    /// Keyed by the other character's UNIQUE_ID. Entries are created by AddRelationship or by
    /// LoadData.
    /// </summary>
    private Dictionary<ShortGuid, PlayerRelationship> mRelationships = new Dictionary<ShortGuid, PlayerRelationship>();

    /// <summary>
    /// The field initializers roll a random starting level from 1 to 7 and XP from 100 to 799,
    /// since int Random.Range excludes its upper bound. LoadData overwrites both for saved
    /// characters.
    /// </summary>
    private int mCurrentLevel = UnityEngine.Random.Range(1, 8);
    private int mXP = UnityEngine.Random.Range(100, 800);

    //Character Sheet Info
    public int TotalDamageDealt;
    public int TotalKills;
    public int NumMissions;
    public int CurrentPaletteIndex = 0;
    public int PortraitFaceTypeIndex = 0;

    public bool HasAlternativePalettes = false;
    protected Vector3 mCharacterSheetPosition = new Vector3(35f, -50f, 0f);

    protected List<DesiredCombatPos> mDesiredCombatPositions = new List<DesiredCombatPos>();
    protected List<BaseClass> mSummonedAllies = new List<BaseClass>();


    public bool CanBleed { get; protected set; }

    public List<DamageBooster> CurrentDamageBoosters
    {
        get { return mDamageBoosters; }
    }

    public List<DebuffBase> CurrentDebuffs
    {
        get { return mDebuffs; }
    }

    public List<BuffBase> CurrentBuffs
    {
        get { return mBuffs; }
    }

    public List<OnDamageMod> CurrentDamageMods
    {
        get { return mOnDamageMods; }
    }

    public Item ArmorItem
    {
        get { return mArmorItem; }
    }

    public Item WeaponItem
    {
        get { return mWeaponItem; }
    }

    public Item ArtifactItem
    {
        get { return mArtifactItem; }
    }
    public Item HeadItem
    {
        get { return mHeadItem; }
    }

    

    private string mHackLastTrigger = null;


    public int LastDayOfMission;
    public int DayJoinedGuild;
    public StoryPerson CharacterInfo;
    /// <summary>
    /// Both checks start at day 0, so the first AdvanceDay after a character becomes old enough
    /// always runs them.
    /// </summary>
    private int NextCheckForRetirementDay;
    private int NextCheckForDeathDay;
    public bool ShowViolentDeath = false;
    public bool ShowDramaticDeath = false;
    public int CurrentSalary;
    public int XP
    {
        get { return mXP; }
    }

    protected List<CoreStatObject> mCoreStats = new List<CoreStatObject>();
    protected List<SubStatObject> mSubStats = new List<SubStatObject>();
    protected LevelUpTemplate mLevelUpTemplate = new LevelUpTemplate();

    /// <summary>
    /// Progress through the current level, where level L covers XP from (L-1)*1000 onward. For
    /// example, level 3 with 2500 XP gives (2500-2000)/3000, about 0.17. The result goes above 1 or
    /// below 0 when XP lies outside that band, as the random starting values can.
    /// </summary>
    public float GetXpToLevelPercent()
    {
        return ((float)mXP - (float)((mCurrentLevel - 1) * 1000)) / ((float)mCurrentLevel * 1000.0f);
    }

    /// <summary>
    /// An index past the end logs an error, and the list indexer then throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public DesiredCombatPos GetDesiredCombatPos(int index)
    {
        if (index >= mDesiredCombatPositions.Count)
        {
            Debug.LogError(ClassName + " needs their desired combat positions filled out");
        }
        return mDesiredCombatPositions[index];
    }

    #endregion

    #region Enemy Hate Variables

    public List<EnemyHateObject> mEnemyHateList;

    #endregion

    #region Clases Summons

    public int NumAllowedSummons { get; protected set; }
    /// <summary>
    /// Counts only summons that are still alive, so dead summons stay in mSummonedAllies without
    /// using up a slot. With NumAllowedSummons at its default of 0, this is always false.
    /// </summary>
    public bool CanWeSummonUnits
    {
        get
        {
            int numAlive = 0;
            foreach (var ally in mSummonedAllies)
            {
                if (ally.IsAlive)
                {
                    numAlive++;
                }
            }

            return numAlive < NumAllowedSummons;
        }
    }

    #endregion

    #region Level/XP

    public int CurrentCharacterLevel
    {
        get { return mCurrentLevel; }
    }

    #endregion

    #region MainInit
    public void OnJoinGuild()
    {
        DayJoinedGuild = WorldInfo.Instance.CurrentDaySinceStartOfTime;
    }

    /// <summary>
    /// Keeps the scene object and hands it its own GameObject.
    /// </summary>
    public void SetStageObject(BaseUnitStageObject so)
    {
        mStageObject = so;
        mStageObject.SetStageObject(so.gameObject);
    }

    /// <summary>
    /// The limit check counts every summon ever added, dead or alive, and only logs a warning; the
    /// summon is added either way.
    /// </summary>
    public void AddSummon(BaseClass summon)
    {
        if (mSummonedAllies.Count >= NumAllowedSummons)
        {
            Debug.LogWarning("We are summoning a new unit even though we shouldn't be able to");
        }
        mSummonedAllies.Add(summon);
    }
    #endregion

    /// <summary>
    /// Default for classes that do not override it: logs the class name and returns MALE.
    /// </summary>
    public virtual SexEnum PreferredSex
    {
        get
        {
            Debug.Log("Did not specify a sex for this class -> " + ClassName);
            return SexEnum.MALE;
        }
    }

    #region Stats

    public string GetTempermentString()
    {
        switch (CurrentTemperment)
        {
            case Temperment.ENERGIZED:
                return "Energized";
            case Temperment.HAPPY:
                return "Happy";
            case Temperment.HEROIC:
                return "Heroic";
            case Temperment.NORMAL:
                return "Normal";
            case Temperment.SAD:
                return "Sad";
            case Temperment.SCARED:
                return "Scared";
            default:
                return "undefined";
        }
    }

    /// <summary>
    /// Acts only when the item is the one currently in the slot for its type. In that case the item
    /// goes back to the guild inventory and the slot is cleared. A different item of the same type,
    /// or a type without a slot, is ignored.
    /// </summary>
    public void UnequpItem(Item item)
    {
        if (item != null)
        {
            bool slotFull = false;

            switch (item.itemType)
            {
                case ItemType.Armor:
                    slotFull = mArmorItem == item;
                    break;
                case ItemType.Weapon:
                    slotFull = mWeaponItem == item;
                    break;
                case ItemType.Accessory:
                    slotFull = mArtifactItem == item;
                    break;
                case ItemType.Head:
                    slotFull = mHeadItem == item;
                    break;
            }

            if (slotFull)
            {
                GuildManager.Instance.AddItemToGuildInventory(item);
                switch (item.itemType)
                {
                    case ItemType.Ring:
                        break;
                    case ItemType.OffHand:
                        break;
                    case ItemType.Armor:
                        mArmorItem = null;
                        break;
                    case ItemType.Weapon:
                        mWeaponItem = null;
                        break;
                    case ItemType.Accessory:
                        mArtifactItem = null;
                        break;
                    case ItemType.Head:
                        mHeadItem = null;
                        break;
                }
            }
        }

    }

    //Returns true if the item is equiped false if not
    public bool EquipItem(Item item)
    {
        // Puts the item into the slot for its type and overwrites whatever was there; this method
        // does not send the previous item anywhere. Types without a slot here change nothing and
        // return false.
        Debug.Log("Equipping!");
        bool hasEquiped = false;

        switch (item.itemType)
        {
            case ItemType.Armor:
                mArmorItem = item;
                hasEquiped = true;
                break;
            case ItemType.Weapon:
                mWeaponItem = item;
                hasEquiped = true;
                break;
            case ItemType.Accessory:
                mArtifactItem = item;
                hasEquiped = true;
                break;
            case ItemType.Head:
                mHeadItem = item;
                hasEquiped = true;
                break;
        }

        return hasEquiped;
    }

    /// <summary>
    /// A weapon fits when one of its itemAttributes has an attributeName equal to mWeaponType's
    /// name. Anything that is not a weapon logs a message and returns false.
    /// </summary>
    public bool CanWeEquipWeapon(Item item)
    {
        if (item.itemType == ItemType.Weapon)
        {
            return item.itemAttributes.Find(x => x.attributeName == mWeaponType.ToString()) != null;
        }
        else
        {
            Debug.Log("Hmmm, we just tried to check if we could equip something that wasn't a weapon");
            return false;
        }
    }

    /// <summary>
    /// Covers the same four slots as EquipItem; any other type returns null.
    /// </summary>
    public Item GetEquipedItem(ItemType itemType)
    {
        switch (itemType)
        {
            case ItemType.Armor:
                return mArmorItem;
            case ItemType.Weapon:
                return mWeaponItem;
            case ItemType.Accessory:
                return mArtifactItem;
            case ItemType.Head:
                return mHeadItem;
        }

        return null;
    }

    #endregion

    #region Getter/Setter
    public Vector3 GetCharacterSheetPosition()
    {
        return mCharacterSheetPosition;
    }

    public bool IsTargettable { get; set; }
    public bool ResistKnockback { get; set; }

    /// <summary>
    /// Two rules apply. With player knockdowns enabled, a player character stays alive while
    /// bleed-out pips remain, even at zero HP. Otherwise, alive means calculated HP above zero;
    /// enemies always use this second rule.
    /// </summary>
    public bool IsAlive
    {
        get
        {
            if (IsGoodGuy && ConsoleInitializer.AllowPlayerKnockdowns)
            {
                return CurrentBleedOutPips > 0;
            }
            return GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) > 0;
        }
    }

    /// <summary>
    /// Returns the live list, so callers that change it change this character's skill bar.
    /// </summary>
    public List<BaseSkill> GetSkills()
    {
        return mSkills;
    }
    #endregion

    #region LevelUp
    /// <summary>
    /// XP is scaled by the guild XP rate, then by mentorship. A teacher whose student is in the
    /// alive party gets 0.9x. A student gets 1.1x, plus another 1.25x when the mentor is in the
    /// alive party. For example, 100 XP at rate 1 for a student with the mentor present gives
    /// 137.5, rounded to 138. A single call gains at most one level.
    /// </summary>
    public void AddXp(int xp)
    {
        float adjustedXp = (float)xp * GuildManager.Instance.GetXpRate();

        GuildMentorObject mentorInfo;
        if (GuildManager.Instance.ActiveMentorshipsTeacher.TryGetValue(UNIQUE_ID, out mentorInfo))
        {
            //The student is in your party, apply a penalty to the experience
            if (PartyManager.Instance.GetCurrentAliveParty().Contains(mentorInfo.Student))
            {
                adjustedXp *= .9f;
            }
        }
        else if (GuildManager.Instance.ActiveMentorshipsStudent.TryGetValue(UNIQUE_ID, out mentorInfo))
        {
            //The teacher is in your party, apply a bonus
            if (PartyManager.Instance.GetCurrentAliveParty().Contains(mentorInfo.Mentor))
            {
                adjustedXp *= 1.25f;
            }
            //The base student bonus
            adjustedXp *= 1.1f;
        }

        mXP += Mathf.RoundToInt(adjustedXp);
        // Level L ends at L*1000 XP, the same band GetXpToLevelPercent uses.
        if (mXP > mCurrentLevel * 1000)
        {
            TriggerLevelUp();
        }
    }


    /// <summary>
    /// Sum of the six calculated core stats; GetMentorSkill builds on it.
    /// </summary>
    public float AddCoreSkills()
    {
        float cha = GetCurrentCoreStat(CharacterEnums.CharacterStats.CHA);
        float wis = GetCurrentCoreStat(CharacterEnums.CharacterStats.WIS);
        float str = GetCurrentCoreStat(CharacterEnums.CharacterStats.STR);
        float intel = GetCurrentCoreStat(CharacterEnums.CharacterStats.INT);
        float dex = GetCurrentCoreStat(CharacterEnums.CharacterStats.DEX);
        float con = GetCurrentCoreStat(CharacterEnums.CharacterStats.CON);
        return cha + wis + str + intel + dex + con;
    }

    /// <summary>
    /// The core stat total is capped at 100, scaled to 0..1 and rounded to two places. A total of
    /// 75 gives 0.75, and any total of 100 or more gives 1.
    /// </summary>
    public float GetMentorSkill()
    {
        float max = Mathf.Min(100, AddCoreSkills());
        return (float)System.Math.Round(max / 100.0f, 2);
    }

    /// <summary>
    /// The level is incremented first, so the level-up table is read at the new level's index. Each
    /// core stat's max and base both grow by the same amount.
    /// </summary>
    public void TriggerLevelUp()
    {
        //we leveled up!
        mCurrentLevel++;

        //Update character stats
        for (int i = 0; i < mCoreStats.Count; i++)
        {
            int value = (int)mLevelUpTemplate.CoreStatLevelValues[(CharacterEnums.CharacterStats)i][mCurrentLevel];
            mCoreStats[i].MaxStat += value;
            mCoreStats[i].BaseValue += value;
        }

        DebugPrintCharacterCoreStats();

    }

    public void DebugPrintCharacterCoreStats()
    {
        Debug.Log("LEVEL " + CurrentCharacterLevel);
        for (int i = 0; i < mCoreStats.Count; i++)
        {
            Debug.Log(mCoreStats[i].Name + " : " + mCoreStats[i].CalculatedValue);
        }
    }

    public CharacterStatObject GetCoreStat(CharacterEnums.CharacterStats statId)
    {
        return mCoreStats[(int)statId];
    }

    public CharacterStatObject GetSubStat(CharacterEnums.CharacterSubStats statId)
    {
        return mSubStats[(int)statId];
    }

    /// <summary>
    /// Divides the stored value, not the calculated one, by the maximum. A MaxStat of zero gives
    /// infinity or NaN from the float division.
    /// </summary>
    public float GetCurStatPercent(CharacterEnums.CharacterSubStats statId)
    {
        float percent = (float)mSubStats[(int)statId].BaseValue / (float)mSubStats[(int)statId].MaxStat;
        return percent;
    }

    public int GetMaxCoreStat(CharacterEnums.CharacterStats stat)
    {
        return mCoreStats[(int)stat].MaxStat;
    }

    public int GetCurrentCoreStat(CharacterEnums.CharacterStats stat)
    {
        return mCoreStats[(int)stat].CalculatedValue;
    }

    public int GetMaxSubStat(CharacterEnums.CharacterSubStats stat)
    {
        return mSubStats[(int)stat].MaxStat;
    }

    public int GetCurrentSubStat(CharacterEnums.CharacterSubStats stat)
    {
        return mSubStats[(int)stat].CalculatedValue;
    }

    public string GetSubStatDisplayValueOverMax(CharacterEnums.CharacterSubStats stat)
    {
        return mSubStats[(int)stat].CalculatedValue + "/" + mSubStats[(int)stat].MaxStat;
    }

    /// <summary>
    /// Attaches the mod to the first sub stat with the given enum. RemoveSubStatMod removes the
    /// same instance, so callers need to keep the reference.
    /// </summary>
    public void AddSubStatMod(CharacterEnums.CharacterSubStats stat, StatMod mod)
    {
        for (int i = 0; i < mSubStats.Count; i++)
        {
            if (mSubStats[i].StatEnum == stat)
            {
                mSubStats[i].StatMods.Add(mod);
                break;
            }
        }
    }

    public void RemoveSubStatMod(CharacterEnums.CharacterSubStats stat, StatMod mod)
    {
        for (int i = 0; i < mSubStats.Count; i++)
        {
            if (mSubStats[i].StatEnum == stat)
            {
                mSubStats[i].StatMods.Remove(mod);
                break;
            }
        }
    }

    /// <summary>
    /// Advances the rank, then unlocks only the first locked skill in list order, so one skill
    /// opens per rank step.
    /// </summary>
    public void AdvanceGuildRank()
    {
        Rank.AdvanceRank();
        for (int i = 0; i < mSkills.Count; i++)
        {
            if (mSkills[i].IsLocked)
            {
                mSkills[i].IsLocked = false;
                break;
            }
        }
    }

    /// <summary>
    /// Sets Loyalty directly, without the 0..100 clamp that AdjustLoyalty applies. The event
    /// argument is not read.
    /// </summary>
    public void SetLoyalty(LoyaltyEvents e, float value)
    {
        Loyalty = value;
    }

    /// <summary>
    /// Each event changes Loyalty, and the result is then clamped to 0..100. ContractUpdated
    /// applies half the value, while quest and scripted events apply all of it. NotPayingEmployees
    /// ignores the value and hits harder the lower loyalty already is: 60 drops to 55, 30 to 20, 10
    /// to -10 (clamped to 0), and 0 to -50 (clamped to 0).
    /// </summary>
    public void AdjustLoyalty(LoyaltyEvents e, float value)
    {
        switch (e)
        {
            case LoyaltyEvents.ContractUpdated:
                Loyalty += value * .5f;
                break;
            case LoyaltyEvents.NotPayingEmployees:
                if (Loyalty >= 50f)
                {
                    Loyalty -= 5f;
                }
                else if (Loyalty >= 20f)
                {
                    Loyalty -= 10f;
                }
                else if (Loyalty > 0f)
                {
                    Loyalty -= 20f;
                }
                else
                {
                    Loyalty -= 50f;
                }
                break;
            case LoyaltyEvents.QuestComplete:
                Loyalty += value;
                break;
            case LoyaltyEvents.QuestFailed:
                Loyalty += value;
                break;
            case LoyaltyEvents.UniqueScriptedEvent:
                Loyalty += value;
                break;
        }
        Loyalty = Mathf.Min(100f, Mathf.Max(0f, Loyalty));
    }
    #endregion

    public string ClassName { get; set; }
    public CharacterRank Rank { get; set; }
    public string ClassDescription { get; set; }
    /// <summary>
    /// Matches by UNIQUE_ID over PartyManager's current party rather than by reference.
    /// </summary>
    public bool IsInParty
    {
        get
        {
            foreach (BaseClass bc in PartyManager.Instance.GetCurrentParty())
            {
                if (bc.UNIQUE_ID == UNIQUE_ID)
                {
                    return true;
                }
            }
            return false;
        }
    }

    private BaseUnitStageObject mStageObject;
    public bool BattlePositionSet = false;
    /// <summary>
    /// Starts true. Many branches below split player and enemy behaviour on this value, including
    /// hate setup, knockdown, death handling and dialogue.
    /// </summary>
    protected bool mIsGoodGuy = true;
    public bool IsGoodGuy
    {
        get
        {
            return mIsGoodGuy;
        }
    }

    public bool SkipNextCombatTurn { get; set; }
    public virtual int[] CombatPos
    {
        get
        {
            return PartyManager.Instance.GetCombatPos(UNIQUE_ID);
        }
    }

    /// <summary>
    /// Reads the stored HP value, whereas IsAlive reads the calculated value or, in knockdown mode,
    /// the bleed-out pips.
    /// </summary>
    public bool IsConscious
    {
        get
        {
            return GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue > 0;
        }
    }

    /// <summary>
    /// Per-location injuries plus a flat list that is kept in step with them. After RemoveInjury,
    /// the dictionary can hold a null value for a location.
    /// </summary>
    private Dictionary<BodyPartLocationEnum, BodyPartInjuryTier> mInjuries = new Dictionary<BodyPartLocationEnum, BodyPartInjuryTier>();
    private List<BodyPartInjuryTier> mInjuryList = new List<BodyPartInjuryTier>();
    /// <summary>
    /// When bandageAdjusted is set and the character is bandaged, each injury is swapped for the
    /// entry one tier lower from InjuriesManager. Injuries with no lower tier are left out, and the
    /// result is a new list. Otherwise the live injury list is returned.
    /// </summary>
    public IList<BodyPartInjuryTier> GetInjuries(bool bandageAdjusted)
    {
        if (bandageAdjusted && IsBandaged)
        {
            List<BodyPartInjuryTier> adjustedInjuries = new List<BodyPartInjuryTier>();
            foreach (var injury in mInjuryList)
            {
                BodyPartInjuryTierJsonObject splintedOrBandaged = InjuriesManager.Instance.GetInjuryByTierOffset(injury.TypeEnum, injury.InjuryTier, -1);
                if (splintedOrBandaged != null)
                {
                    BodyPartInjuryTier adjInjury = new BodyPartInjuryTier(splintedOrBandaged);
                    if (adjInjury != null)
                    {
                        adjustedInjuries.Add(adjInjury);
                    }
                }
            }
            return adjustedInjuries;
        }
        else
        {
            return mInjuryList;
        }
    }

    #region Class Resists

    /// <summary>
    /// The three class lists are copied from the CharacterConfig entry for ClassName, so later
    /// edits to mResists and the others never reach the shared config. A ClassName missing from the
    /// config makes the dictionary lookup throw.
    /// </summary>
    protected virtual List<ResistType> _GetClassResists()
    {
        return new List<ResistType>(DynamicDataManager.Instance.CharacterConfig[ClassName].ResistEnums);
    }

    protected virtual List<ResistType> _GetClassVulnerabilities()
    {
        return new List<ResistType>(DynamicDataManager.Instance.CharacterConfig[ClassName].VulnerabilitiesEnums);
    }

    protected virtual List<ResistType> _GetClassImmunities()
    {
        return new List<ResistType>(DynamicDataManager.Instance.CharacterConfig[ClassName].ImmunitieEnums);
    }

    private void _RecalculateResists()
    {
        mResists = _GetClassResists();
        mVulnerabilities = _GetClassVulnerabilities();
        mImmunities = _GetClassImmunities();
    }

    #endregion

    #region Images

    /// <summary>
    /// Asset paths are built from ClassName plus folder roots from SystemsManager. ClassName starts
    /// as an empty string in the constructor, so it must be set before these paths point anywhere
    /// useful.
    /// </summary>
    public virtual string ResourceObject
    {
        get
        {
            return SystemsManager.Instance.CHARACTER_PREFAB_FOLDER + ClassName + "/" + ClassName + ".prefab";
        }
    }
    public virtual string PortraitObject
    {
        get
        {
            return SystemsManager.Instance.DATA_PLAYER_FOLDER + ClassName + "/" + ClassName;
        }
    }
    public virtual string TurnOrderPotrait
    {
        get
        {
            return SystemsManager.Instance.DATA_PLAYER_FOLDER + ClassName + "/" + ClassName;
        }
    }

    public virtual string PaletteLocation
    {
        get
        {
            return SystemsManager.Instance.DATA_PLAYER_FOLDER + ClassName + "/palette/base";
        }
    }

    public virtual string PaletteAltLocation
    {
        get
        {
            return SystemsManager.Instance.DATA_PLAYER_FOLDER + ClassName + "/palette/alt";
        }
    }

    protected Sprite mPortraitImage;
    public Sprite PortraitImage { get { return mPortraitImage; } }
    protected Sprite mPortraitTurnImage;
    public Sprite PortraitTurnImage { get { return mPortraitTurnImage; } }
    protected Vector2 mCharacterIdlePosOffset;
    public Vector2 CharacterIdlePosOffset { get { return mCharacterIdlePosOffset; } }
    protected Vector2 mCharacterIdleSize;
    public Vector2 CharacterIdleSize { get { return mCharacterIdleSize; } }
    protected string mCharacterIdleResourceName;
    public string CharacterIdleResourceName { get { return mCharacterIdleResourceName; } }


    private IEnumerator LoadImages()
    {
        //only load this is we are an enemy, since we will not have settings for it
        if (this is BaseEnemy)
        {
            if (PortraitObject == string.Empty)
            {
                Debug.Log("we didn't specify a portrait image in the base class for the " + ClassName + "! It needs one.");
            }

            if (TurnOrderPotrait == string.Empty)
            {
                Debug.Log("we didn't specify a portrait turn order image in the base class for the " + ClassName + "! It needs one.");
            }

            Texture2D img = null;
            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture("file://" + PortraitObject + ".png"))
            {
                yield return uwr.SendWebRequest();

                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);
                }
                else
                {
                    // set image on the object
                    img = DownloadHandlerTexture.GetContent(uwr);
                }
            }

            if (img != null)
            {
                // Point filtering keeps pixel art sharp when scaled. The sprite covers the whole
                // texture, with its pivot at the bottom-left.
                img.filterMode = FilterMode.Point;
                mPortraitImage = Sprite.Create(img, new Rect(0, 0, img.width, img.height), Vector2.zero);
            }

            img = null;
            using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture("file://" + TurnOrderPotrait + ".png"))
            {
                yield return uwr.SendWebRequest();

                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);
                }
                else
                {
                    // set image on the object
                    img = DownloadHandlerTexture.GetContent(uwr);
                }
            }

            if (img != null)
            {
                img.filterMode = FilterMode.Point;
                img.filterMode = FilterMode.Point;
                mPortraitTurnImage = Sprite.Create(img, new Rect(0, 0, img.width, img.height), Vector2.zero);
            }
            if (mPortraitImage == null)
            {
                Debug.LogWarning("The portrait image for the " + ClassName + " failed to load!");
            }
        }

        while (!DynamicDataManager.Instance.FinishedLoading)
            yield return null;

        SetDefaultPortrait();
    }


    /// <summary>
    /// Picks a random face type, then a random image index for each of ten portrait layers from
    /// that face type's lists. int Random.Range excludes its upper bound, so each index is valid
    /// for a non-empty list.
    /// </summary>
    protected virtual void SetDefaultPortrait()
    {


        PortraitFaceTypeIndex = UnityEngine.Random.Range(0, DynamicDataManager.Instance.PortraitCustomizationImages.Count);
        PortraitDataObject dataObject = DynamicDataManager.Instance.PortraitCustomizationImages[PortraitFaceTypeIndex];
        PortraitCustomizations[PortraitLayerEnum.Aging] = UnityEngine.Random.Range(0, dataObject.Images[PortraitLayerEnum.Aging].Count);
        PortraitCustomizations[PortraitLayerEnum.Apparel] = UnityEngine.Random.Range(0, dataObject.Images[PortraitLayerEnum.Apparel].Count);
        PortraitCustomizations[PortraitLayerEnum.Base] = UnityEngine.Random.Range(0, dataObject.Images[PortraitLayerEnum.Base].Count);
        PortraitCustomizations[PortraitLayerEnum.Eyebrows] = UnityEngine.Random.Range(0, dataObject.Images[PortraitLayerEnum.Eyebrows].Count);
        PortraitCustomizations[PortraitLayerEnum.Eyes] = UnityEngine.Random.Range(0, dataObject.Images[PortraitLayerEnum.Eyes].Count);
        PortraitCustomizations[PortraitLayerEnum.FacialHair] = UnityEngine.Random.Range(0, dataObject.Images[PortraitLayerEnum.FacialHair].Count);
        PortraitCustomizations[PortraitLayerEnum.Hair] = UnityEngine.Random.Range(0, dataObject.Images[PortraitLayerEnum.Hair].Count);
        PortraitCustomizations[PortraitLayerEnum.Headwear] = UnityEngine.Random.Range(0, dataObject.Images[PortraitLayerEnum.Headwear].Count);
        PortraitCustomizations[PortraitLayerEnum.Scars] = UnityEngine.Random.Range(0, dataObject.Images[PortraitLayerEnum.Scars].Count);
        PortraitCustomizations[PortraitLayerEnum.Tattoos] = UnityEngine.Random.Range(0, dataObject.Images[PortraitLayerEnum.Tattoos].Count);
    }

    #endregion

    #region Main Character Methods

    /// <summary>
    /// Called by Init for player characters; its body is empty.
    /// </summary>
    public void FinalSetupForPlayerClass()
    {
    }
    public virtual void InitImages()
    {
        // BaseClass is not a MonoBehaviour, so it runs its coroutine through SystemsManager.
        SystemsManager.Instance.StartChildCoroutine(LoadImages());
    }

    /// <summary>
    /// Runs only when CharacterInfo is null. The order matters: core stats come from the class
    /// config first, then images, then skills. General skills are appended after the class skills,
    /// and SkillsByName and the resist lists are built last so they see every skill.
    /// </summary>
    public virtual void Init()
    {
        if (CharacterInfo == null)
        {
            CharacterInfo = DynamicDataManager.Instance.CharacterStoryGenerator.CreateNewCharacter(this);

            CharacterConfigJson cfgJson = DynamicDataManager.Instance.CharacterConfig[ClassName];
            mCoreStats[(int)CharacterEnums.CharacterStats.STR].SetStartingValue(cfgJson.STR);
            mCoreStats[(int)CharacterEnums.CharacterStats.DEX].SetStartingValue(cfgJson.DEX);
            mCoreStats[(int)CharacterEnums.CharacterStats.INT].SetStartingValue(cfgJson.INT);
            mCoreStats[(int)CharacterEnums.CharacterStats.CHA].SetStartingValue(cfgJson.CHA);
            mCoreStats[(int)CharacterEnums.CharacterStats.CON].SetStartingValue(cfgJson.CON);
            mCoreStats[(int)CharacterEnums.CharacterStats.WIS].SetStartingValue(cfgJson.WIS);

            // Every class starts with FOCUS at STARTING_FOCUS and SPIRIT at 100; SPD and movement
            // come from the config.
            mSubStats[(int)CharacterEnums.CharacterSubStats.FOCUS].SetStartingValue(STARTING_FOCUS);
            mSubStats[(int)CharacterEnums.CharacterSubStats.SPIRIT].SetStartingValue(100);

            mSubStats[(int)CharacterEnums.CharacterSubStats.SPD].SetStartingValue(cfgJson.SPD);
            MovementPoints = cfgJson.Move;

            InitImages();

            // For player characters, locked class skills are moved so they end at index 6. With
            // seven class skills of which two are locked, the five unlocked ones keep their order
            // at 0..4 and the locked ones take 5 and 6. InsertRange throws if fewer than 7 minus
            // the locked count remain, so a player class needs at least seven class skills at this
            // point.
            if (IsGoodGuy)
            {
                //How many items do we have locked?
                List<BaseSkill> lockedSkills = new List<BaseSkill>(mSkills.FindAll(c => c.IsLocked));
                //pull all lockedSkills out
                mSkills.RemoveAll(c => c.IsLocked);
                //Insert them all at the end, guaranteeing them to be on the far right
                mSkills.InsertRange(7 - lockedSkills.Count, lockedSkills);

            }

            //build general skills
            mSkills.Add(new MoveSkill(this));
            // The general actions follow the class skills in a fixed order, starting with the move
            // skill added just above.
            mSkills.Add(new UndoMoveSkill(this));
            mSkills.Add(new SwapSkill(this));
            mSkills.Add(new UseItemSkill(this));
            mSkills.Add(new FleeFight(this));
            mSkills.Add(new GuardSkill(this));

            // PassTurn is also kept in a field so that StartNewCombatRound can re-enable turn
            // delay on it.
            PassTurnSkill = new PassTurn(this);
            mSkills.Add(PassTurnSkill);

            if (IsGoodGuy)
            {
                FinalSetupForPlayerClass();
            }


            foreach (BaseSkill skill in mSkills)
            {
                SkillsByName[skill.IdName] = skill;
            }
            _RecalculateResists();
        }

    }

    #region General
    //Use inside battle
    public int ClearConditions(bool buffs, bool debuffs)
    {

        // Returns the number of debuffs present when called, even when only buffs are cleared. A
        // cleanse effect is spawned at the character in every case. UI entries are removed only
        // while this character has an HP overlay, and each listed debuff grants focus and spirit
        // through CONDITION_REMOVED only in that case.
        int numRemoved = mDebuffs.Count;
        GameObject effect = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/CleanseEffect.prefab"), Vector3.zero, Quaternion.identity);
        effect.transform.position = StageObject.GetCenterOfCharacterWorldPos();


        PlayerHealthbarOverlay overlay = GetHpBarOverlay();
        if (overlay != null)
        {
            if (debuffs)
            {
                foreach (var debuff in mDebuffs)
                {
                    CombatEngineTIO.Instance.GetPlayerStatsUI(this).RemoveBuffDebuff(debuff);
                    CombatEngineTIO.Instance.GenerateFocusAndSpirit(this, FocusSpiritChangeAction.CONDITION_REMOVED);
                }
            }

            if (buffs)
            {
                foreach (var buff in mBuffs)
                {
                    CombatEngineTIO.Instance.GetPlayerStatsUI(this).RemoveBuffDebuff(buff);
                }
            }


        }
        if (debuffs)
        {
            // Removing by every ResistType shuts each condition down and updates the UI. The Clear
            // afterwards drops any entry whose type falls outside 0 to TOTAL-1.
            for (int i = 0; i < (int)ResistType.TOTAL; i++)
            {
                RemoveDebuffByType((ResistType)i);
            }
            mDebuffs.Clear();
        }

        if (buffs)
        {
            for (int i = 0; i < (int)ResistType.TOTAL; i++)
            {
                RemoveBuffByType((ResistType)i);
            }
            mBuffs.Clear();
        }


        return numRemoved;
    }

    /// <summary>
    /// The booster is kept even without an HP overlay; only its UI icon depends on one. DealDamage
    /// reads this list on the character dealing the hit.
    /// </summary>
    public void AddDamageBooster(DamageBooster dmg)
    {
        mDamageBoosters.Add(dmg);
        PlayerHealthbarOverlay overlay = GetHpBarOverlay();
        if (overlay != null)
        {
            CombatEngineTIO.Instance.GetPlayerStatsUI(this).AddBuff(dmg);
        }
    }

    /// <summary>
    /// DealDamage does not read this list on the target; TakeDamage triggers the mods of the
    /// character dealing the hit before any calculation. Mods expire through ProcessNextTurn in
    /// StartCombatTurn.
    /// </summary>
    public void AddDamageMod(OnDamageMod dmgMod)
    {
        mOnDamageMods.Add(dmgMod);
    }
    /// <summary>
    /// Matches by reference and removes only the first match.
    /// </summary>
    public void RemoveOnDamageMod(OnDamageMod dmgMod)
    {
        for (int i = 0; i < mOnDamageMods.Count; i++)
        {
            if (mOnDamageMods[i] == dmgMod)
            {
                CombatEngineTIO.Instance.GetPlayerStatsUI(this).RemoveBuffDebuff(mOnDamageMods[i]);
                mOnDamageMods[i].Shutdown();
                mOnDamageMods.RemoveAt(i--);
                break;
            }
        }
    }


    /// <summary>
    /// Finds this character's overlay by scanning every object tagged HPOverlay and comparing
    /// UNIQUE_ID. A null result means none is on screen, and several add methods then skip showing
    /// the condition or even storing it.
    /// </summary>
    public PlayerHealthbarOverlay GetHpBarOverlay()
    {
        GameObject[] tagobjects = GameObject.FindGameObjectsWithTag("HPOverlay");
        for (int i = 0; i < tagobjects.Length; i++)
        {
            if (tagobjects[i].GetComponent<PlayerHealthbarOverlay>().GetCharacter().UNIQUE_ID == UNIQUE_ID)
            {
                return tagobjects[i].GetComponent<PlayerHealthbarOverlay>();
            }
        }
        return null;
    }

    /// <summary>
    /// Removes every debuff of the given type, not just the first. The i-- after RemoveAt keeps the
    /// loop from skipping the next entry. The stats UI refresh runs even when nothing matched.
    /// </summary>
    public void RemoveDebuffByType(ResistType type)
    {
        for (int i = 0; i < mDebuffs.Count; i++)
        {
            if (mDebuffs[i].Type == type)
            {
                CombatEngineTIO.Instance.GetPlayerStatsUI(this).RemoveBuffDebuff(mDebuffs[i]);
                mDebuffs[i].Shutdown();
                mDebuffs.RemoveAt(i--);
            }
        }

        CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
    }

    /// <summary>
    /// Removes one specific buff instance by reference and shuts it down.
    /// </summary>
    public void RemoveBuff(BuffBase buff)
    {

        for (int i = 0; i < mBuffs.Count; i++)
        {
            if (mBuffs[i] == buff)
            {
                CombatEngineTIO.Instance.GetPlayerStatsUI(this).RemoveBuffDebuff(mBuffs[i]);
                mBuffs[i].Shutdown();
                mBuffs.RemoveAt(i--);
                break;
            }
        }
        CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
    }

    public void RemoveBuffByType(ResistType type)
    {
        for (int i = 0; i < mBuffs.Count; i++)
        {
            if (mBuffs[i].Type == type)
            {
                CombatEngineTIO.Instance.GetPlayerStatsUI(this).RemoveBuffDebuff(mBuffs[i]);
                mBuffs[i].Shutdown();
                mBuffs.RemoveAt(i--);
            }
        }
        CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
    }

    public bool HasDebuff(ResistType type)
    {
        for (int i = 0; i < mDebuffs.Count; i++)
        {
            if (mDebuffs[i].Type == type)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region Battle
    /// <summary>
    /// Rejected debuffs are shut down. A debuff with the same Name as an existing one merges with
    /// it: the new one's Replace is called with the old one, the old one leaves the list, and
    /// whichever has more rounds left survives, with ties keeping the existing one. The break right
    /// after Remove stops the foreach before it continues over the changed list.
    /// </summary>
    public void AddDebuff(DebuffBase debuff)
    {
        if (ResistAllDebuffsLock > 0 || !IsAlive)
        {
            debuff.Shutdown();
        }
        else
        {
            foreach (DebuffBase existing in mDebuffs)
            {
                if (existing.Name == debuff.Name)
                {
                    debuff.Replace(existing);
                    mDebuffs.Remove(existing);

                    // Rounds left is RoundsToLast - CurrentRound. An existing debuff at 3-1 = 2
                    // loses to a new one at 3-0 = 3, so the new one is kept.
                    if ((existing.RoundsToLast - existing.CurrentRound) < (debuff.RoundsToLast - debuff.CurrentRound))
                    {
                        existing.Shutdown(); //no longer need to use the old debuff
                    }
                    else
                    {
                        debuff.Shutdown();
                        debuff = existing;
                    }
                    break;
                }
            }
            // The surviving debuff is stored only while an HP overlay exists; without one it is
            // neither shown nor added to mDebuffs.
            PlayerHealthbarOverlay overlay = GetHpBarOverlay();
            if (overlay != null)
            {
                CombatEngineTIO.Instance.GetPlayerStatsUI(this).AddDebuff(debuff);
                mDebuffs.Add(debuff);
            }
        }

    }

    private int mCurrentBleedPips;

    /// <summary>
    /// Same merge rule as AddDebuff, but without the lock or alive check. A buff is likewise kept
    /// only while an HP overlay exists.
    /// </summary>
    public void AddBuff(BuffBase buff)
    {

        foreach (BuffBase existing in mBuffs)
        {
            if (existing.Name == buff.Name)
            {
                buff.Replace(existing);
                mBuffs.Remove(existing);

                if ((existing.RoundsToLast - existing.CurrentRound) < (buff.RoundsToLast - buff.CurrentRound))
                {
                    existing.Shutdown(); //no longer need to use the old buff
                }
                else
                {
                    buff.Shutdown();
                    buff = existing;
                }
                break;
            }
        }

        PlayerHealthbarOverlay overlay = GetHpBarOverlay();
        if (overlay != null)
        {
            CombatEngineTIO.Instance.GetPlayerStatsUI(this).AddBuff(buff);
            mBuffs.Add(buff);
        }
    }

    /// <summary>
    /// Clears the bandage, refills bleed-out pips and starts fresh per-dungeon stats.
    /// </summary>
    public void EnterDungeon()
    {
        //Reset dungeon stats
        IsBandaged = false;
        CurrentBleedOutPips = TotalBleedOutPips;

        this.LastDungeonStats = new LastDungeonStats(this);
    }

    /// <summary>
    /// Applies +3 and then -3 loyalty, with each step clamped. At 99 that gives 100 and then 97; in
    /// most other cases the net change is zero. The bandage and pips are reset as on entry.
    /// </summary>
    public void ExitDungeon()
    {
        IsBandaged = false;
        CurrentBleedOutPips = TotalBleedOutPips;

        AdjustLoyalty(LoyaltyEvents.QuestComplete, 3f);
        AdjustLoyalty(LoyaltyEvents.QuestFailed, -3f);
    }

    #endregion

    #region Personality Related

    /// <summary>
    /// Keeps only traits listed in CharacterTraitObject.PersonalityTraits, in mTraits order.
    /// </summary>
    public List<CharacterTrait> GetPersonalityTraits()
    {
        List<CharacterTrait> traits = new List<CharacterTrait>();
        foreach (CharacterTraitObject charObj in mTraits)
        {
            if (CharacterTraitObject.PersonalityTraits.Contains(charObj.TraitEnum))
            {
                traits.Add(charObj.TraitEnum);
            }
        }

        return traits;
    }

    /// <summary>
    /// Keyed by the other character's id; an existing relationship is left unchanged.
    /// </summary>
    public void AddRelationship(BaseClass b)
    {
        if (!mRelationships.ContainsKey(b.UNIQUE_ID))
        {
            PlayerRelationship rel = new PlayerRelationship(this, b);
            mRelationships[b.UNIQUE_ID] = rel;
        }
    }

    public PlayerRelationship GetRelationShip(ShortGuid id)
    {
        PlayerRelationship relationship = null;
        mRelationships.TryGetValue(id, out relationship);
        return relationship;
    }

    /// <summary>
    /// Ids with no relationship are ignored.
    /// </summary>
    public void AlterRelationship(ShortGuid id, RelationshipAlteringEvent relationshipEvent)
    {
        PlayerRelationship relationship = GetRelationShip(id);
        if (relationship != null)
        {
            relationship.ChangeRelationship(relationshipEvent);
        }
    }
    #endregion

    #region Player Status Stuff
    public void AddStatusText(string text)
    {
        AddStatusText(text, StatusEffectType.NORMAL, ResistType.NONE);
    }

    /// <summary>
    /// Shows the text on the first HP overlay belonging to this character. If none is on screen,
    /// nothing happens.
    /// </summary>
    public void AddStatusText(string text, StatusEffectType type, ResistType resistType)
    {
        GameObject[] tagobjects = GameObject.FindGameObjectsWithTag("HPOverlay");
        for (int i = 0; i < tagobjects.Length; i++)
        {
            if (tagobjects[i].GetComponent<PlayerHealthbarOverlay>().GetCharacter().UNIQUE_ID == UNIQUE_ID)
            {
                tagobjects[i].GetComponent<PlayerHealthbarOverlay>().AddStatusText(text, type, resistType);
                break;
            }
        }
    }

    public void SetDamageFocusCharacter(BaseClass character, int totalRounds)
    {
        SetDamageFocusCharacter(character, totalRounds, SourceOfDamage.BOTH, true);
    }

    /// <summary>
    /// Only the first existing focus with the same SourceOfDamage is considered. It is replaced
    /// when it allows overriding; otherwise the new focus is dropped with a log message. Focuses of
    /// other types are left alone, so at most one focus per type is added this way. The
    /// two-argument overload uses BOTH and allows later overrides.
    /// </summary>
    public void SetDamageFocusCharacter(BaseClass character, int totalRounds, SourceOfDamage type, bool canOverrideFocusCharacter)
    {
        bool canAdd = true;
        for (int i = 0; i < mDamageFocuses.Count; i++)
        {
            if (mDamageFocuses[i].Type == type)
            {
                if (mDamageFocuses[i].CanOverrideFocusCharacter)
                {
                    mDamageFocuses.RemoveAt(i--);
                }
                else
                {
                    canAdd = false;
                }
                break;
            }
        }

        if (canAdd)
        {
            DamageFocus focus = new DamageFocus();
            focus.Character = character;
            focus.TotalRounds = totalRounds;
            focus.CanOverrideFocusCharacter = canOverrideFocusCharacter;
            focus.Type = type;
            mDamageFocuses.Add(focus);
        }
        else
        {
            Debug.Log("We tried to override a damage focus character but were told not too. This is ok for situations like using the Conduit ability");
        }
    }

    /// <summary>
    /// True when any focus stored here points at the given character, compared by id.
    /// </summary>
    public bool GetIsDamageFocuseOfCharacter(BaseClass character)
    {
        foreach (DamageFocus focus in mDamageFocuses)
        {
            if (focus.Character.UNIQUE_ID == character.UNIQUE_ID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Resets the round count, hate list and taunts for a new fight. Player characters start at
    /// zero hate toward each enemy in combat. An enemy ranks the alive party by distance, so the
    /// closest member starts at 0 hate, the next at 1, and so on; the enemy then sets its facing
    /// from the opposite of StartCombatOnLeft.
    /// </summary>
    public virtual void StartNewCombatEncounter()
    {
        EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.COMBAT_START, this);
        CurrentCombatRound = 0;
        mEnemyHateList = new List<EnemyHateObject>();
        TauntedBy = new List<TauntedData>();

        if (IsGoodGuy)
        {
            foreach (BaseClass c in CombatEngineTIO.Instance.GetCharacters())
            {
                if (!c.IsGoodGuy)
                {
                    EnemyHateObject eHate = new EnemyHateObject();
                    eHate.CurrentHate = 0.0f;
                    eHate.Character = c;
                    mEnemyHateList.Add(eHate);
                }
            }
        }
        else
        {
            //get a list of all enemies sorted by distance to us
            List<BaseClass> sortedByDistance = PartyManager.Instance.GetCurrentAliveParty().OrderBy(c => Vector3.Distance(c.StageObject.transform.position, StageObject.transform.position)).ToList();
            //initialize our hate against those characters
            for (int i = 0; i < sortedByDistance.Count; i++)
            {
                BaseClass c = sortedByDistance[i];

                EnemyHateObject eHate = new EnemyHateObject();
                eHate.CurrentHate = (float)i;
                eHate.Character = c;
                mEnemyHateList.Add(eHate);
            }

            StageObject.SetFacing(!CombatEngineTIO.Instance.StartCombatOnLeft);
        }

        // The awakening sound plays only when SkipAwakeningSound is false and a sound is set. The
        // field starts as true.
        if (!SkipAwakeningSound && AwakeningSound != FModEvents.Count)
        {
            SkipAwakeningSound = false;
            FModSounds.Instance.PlayOneShot(AwakeningSound);
        }
    }

    /// <summary>
    /// Requires Init to have created PassTurnSkill. Each round allows a turn delay again and adds
    /// 10 spirit.
    /// </summary>
    public virtual void StartNewCombatRound()
    {
        PassTurnSkill.CanDelayTurn = true;
        Debug.Log(ClassName + " starting new combat round");
        CurrentCombatRound++;
        ModifySpirit(10);
    }


    public float CurrentCombatRound { get; private set; }
    public int FatigueDays { get; protected set; }


    /// <summary>
    /// Debuffs that report expiry at end of turn are collected first and removed by type
    /// afterwards, so the list does not change while it is being scanned. Removing by type also
    /// drops other debuffs that share the type.
    /// </summary>
    public virtual void EndOfTurn()
    {
        Debug.Log(ClassName + " ending turn");
        List<ResistType> removeTypes = new List<ResistType>();
        for (int i = 0; i < mDebuffs.Count; i++)
        {
            if (mDebuffs[i].ProcessEndOfTurn())
            {
                removeTypes.Add(mDebuffs[i].Type);
            }
        }
        for (int i = 0; i < removeTypes.Count; i++)
        {
            RemoveDebuffByType(removeTypes[i]);
        }

        // Any skill other than the one named "Wait" counts as an action. Undefined, ranged and
        // spell classifications can also trigger TakeDmgWhenAttacking, and every action can
        // trigger EveryActionButWaitingTakesDmg. Both deal their injury amount as crushing damage
        // from no one.
        if (LastSkillWeUsed != null && LastSkillWeUsed.Name != "Wait")
        {
            InjuryEffectEnum[] effects;
            if (LastSkillWeUsed.CurrentSkillTypeClassification == SkillTypeClassification.UNDEFINED
                || LastSkillWeUsed.CurrentSkillTypeClassification == SkillTypeClassification.RANGE_DMG
                || LastSkillWeUsed.CurrentSkillTypeClassification == SkillTypeClassification.SPELL_DMG)
            {
                effects = new InjuryEffectEnum[] { InjuryEffectEnum.ChanceToWorsenInjuryInCombat, InjuryEffectEnum.TakeDmgWhenAttacking, InjuryEffectEnum.EveryActionButWaitingTakesDmg };
            }
            else
            {
                effects = new InjuryEffectEnum[] { InjuryEffectEnum.ChanceToWorsenInjuryInCombat, InjuryEffectEnum.EveryActionButWaitingTakesDmg };
            }

            List<InjuryEffectReasonObject> reasons = InjuriesManager.Instance.HandleLogic(effects, this);
            for (int i = 0; i < reasons.Count; i++)
            {
                switch (reasons[i].InjuryEffect.TypeEnum)
                {
                    case InjuryEffectEnum.TakeDmgWhenAttacking:
                        AddStatusText(reasons[i].Location.InjuryLabel);
                        TakeDamage(null, DamageType.CRUSHING, reasons[i].InjuryEffect.Amount, null, false);
                        break;
                    case InjuryEffectEnum.EveryActionButWaitingTakesDmg:
                        AddStatusText(reasons[i].Location.InjuryLabel);
                        TakeDamage(null, DamageType.CRUSHING, reasons[i].InjuryEffect.Amount, null, false);
                        break;
                }
            }
        }


        // Restores the default shadow alpha that StartCombatTurn lowered.
        if (StageObject != null)
        {
            StageObject.StageShadow.color = new Color(1f, 1f, 1f, BaseUnitStageObject.SHADOW_ALPHA);
            StageObject.HideTurnIndicator();
        }

    }
    public virtual bool StartCombatTurn()
    {
        return StartCombatTurn(false);
    }

    /// <summary>
    /// Runs the start of this character's turn and returns whether the turn ends at once. The
    /// steps, in order: reset per-turn flags; injury knockdown and bleed-out; hate and taunt
    /// counters; resists; damage focuses; boosters and mods; skill usability; stat rounds; debuffs;
    /// charm. A coroutine then finishes setup and sets CharacterTurnIsFullyInitialized.
    /// </summary>
    public virtual bool StartCombatTurn(bool endTurnEarly)
    {
        LastSkillWeUsed = null;
        EndCurrentTurnAsap = false;
        _isCharmed = false;
        CharacterTurnIsFullyInitialized = false;

        #region Start Turn Injury Logic
        List<InjuryEffectReasonObject> reasonns = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[] { InjuryEffectEnum.AlwaysInDownedState, InjuryEffectEnum.DisableMovementAbilities, InjuryEffectEnum.DisableMovementChance}, this);

        // An AlwaysInDownedState injury forces the knockdown animation and ends the turn early on
        // every turn it applies.
        InjuryEffectReasonObject neverConscious = reasonns.Find(e => e.InjuryEffect.TypeEnum == InjuryEffectEnum.AlwaysInDownedState);
        if (neverConscious != null)
        {
            SetAnimBool("IsKnockedDown", true);
            endTurnEarly = true;

            EventManager.Instance.TriggerCharacterKnockedOutEvent(this);
        }

        // Update Bleed Out Pips
        if (GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue <= 0)
        {
            // A downed character loses one pip per turn start. With TotalBleedOutPips at 10 and no
            // hits, death comes at the tenth downed turn start.
            CurrentBleedOutPips--;
            CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
        }

        // Checked on every turn start, not only when downed, because a hit can also use up the
        // last pip; _OnDeath ignores repeat calls.
        if (CurrentBleedOutPips == 0)
        {
            _OnDeath();
        }
        #endregion

        // TempHate lasts one turn, while CurrentHate carries over.
        for (int i = 0; i < mEnemyHateList.Count; i++)
        {
            mEnemyHateList[i].TempHate = 0;
        }

        // When AddTauntRoundCounter returns true, the taunt has expired and is removed; the i--
        // keeps the next entry from being skipped.
        for (int i = 0; i < TauntedBy.Count; i++)
        {

            if (TauntedBy[i].AddTauntRoundCounter())
            {
                TauntedBy.RemoveAt(i--);
            }
        }

        CanUndoMovement = true;

        // Rebuilding resists from config each turn drops any runtime changes made to the resist
        // lists.
        _RecalculateResists();

        //Process damage focus

        foreach (BaseClass bc in CombatEngineTIO.Instance.GetCharacters())
        {
            // Focuses are stored on the character whose attackers get redirected, but they are
            // counted on the turns of the character they point to, so every combatant's list is
            // scanned for entries aimed here. With TotalRounds 2, the focus is removed at this
            // character's second turn start.
            List<DamageFocus> focuses = bc.GetDamageFocuses();
            for (int i = 0; i < focuses.Count; i++)
            {
                if (focuses[i].Character.UNIQUE_ID == UNIQUE_ID)
                {
                    //This character is being focused
                    if (++focuses[i].CurrentRounds >= focuses[i].TotalRounds)
                    {
                        focuses.RemoveAt(i--);
                    }
                }
            }
        }

        // When ProcessNextTurn returns true, the booster or mod has expired: it is removed from
        // the UI, shut down and taken out of the list, with i-- keeping the index correct.
        for (int i = 0; i < mDamageBoosters.Count; i++)
        {
            if (mDamageBoosters[i].ProcessNextTurn(this))
            {
                CombatEngineTIO.Instance.GetPlayerStatsUI(this).RemoveBuffDebuff(mDamageBoosters[i]);
                mDamageBoosters[i].Shutdown();
                mDamageBoosters.RemoveAt(i--);
            }
        }

        for (int i = 0; i < mOnDamageMods.Count; i++)
        {
            if (mOnDamageMods[i].ProcessNextTurn(this))
            {
                CombatEngineTIO.Instance.GetPlayerStatsUI(this).RemoveBuffDebuff(mOnDamageMods[i]);
                mOnDamageMods[i].Shutdown();
                mOnDamageMods.RemoveAt(i--);
            }
        }

        // Movement skills are blocked by a DisableMovementAbilities injury or by any successful
        // DisableMovementChance roll. Each chance is rolled separately until one hits; an Amount
        // of 1 always hits, because the float Random.Range includes both ends.
        bool disableMovement = reasonns.Find(ef => ef.InjuryEffect.TypeEnum == InjuryEffectEnum.DisableMovementAbilities) != null;
        List<InjuryEffectReasonObject> neverMoveChance = reasonns.FindAll(ef => ef.InjuryEffect.TypeEnum == InjuryEffectEnum.DisableMovementChance);
        for(int i = 0; i < neverMoveChance.Count; i++)
        {
            if(UnityEngine.Random.Range(0f, 1f) <= neverMoveChance[i].InjuryEffect.Amount)
            {
                disableMovement = true;
                break;
            }
        }


        foreach (var skill in mSkills)
        {
            // StartOfTurn runs for every skill, even after an earlier one has forced the turn to
            // end.
            bool forceEndOfTurn = skill.StartOfTurn(this);

            if (forceEndOfTurn)
            {
                endTurnEarly = true;
            }

            // A skill starts as usable when its focus cost fits within current focus. Movement
            // blocking and silence can then switch it off. Silence affects only skills with a
            // focus cost and also supplies the red reason text.
            bool isUsable = skill.GetFocusCost() <= GetCurrentSubStat(CharacterEnums.CharacterSubStats.FOCUS);
            string disabledReason = string.Empty;

            if(disableMovement && skill.IsMovementTypeAbility)
            {
                isUsable = false;
            }

            // Process to see if this ability is silenced
            if (skill.GetFocusCost() > 0 && !CanUseFocus)
            {
                isUsable = false;
                disabledReason = Globals.GlobalStyles.ColoredTextWithTags(skill.Name + " is preventing use of abilities that require focus.", Globals.GlobalStyles.ColorRed);
            }

            skill.SetUsable(isUsable, disabledReason);
        }

        for (int i = 0; i < mSubStats.Count; i++)
        {
            mSubStats[i].NextRound();
        }




        // Debuff ticks are collected and then removed by type, as in EndOfTurn, so removal never
        // happens during the scan.
        List<ResistType> removeTypes = new List<ResistType>();
        for (int i = 0; i < mDebuffs.Count; i++)
        {
            if (mDebuffs[i].ProcessNextTurn(this))
            {
                removeTypes.Add(mDebuffs[i].Type);
            }
        }
        for (int i = 0; i < removeTypes.Count; i++)
        {
            RemoveDebuffByType(removeTypes[i]);
        }

        //Process if we are charmed!
        if (mDebuffs.Count > 0)
        {
            // Charm is detected by the icon name "charmed", not by debuff type.
            DebuffBase debuff = mDebuffs.FirstOrDefault(c => c.ResourceIcon == "charmed");
            if (debuff != null)
                _isCharmed = true;
        }


        if (!endTurnEarly)
        {
            // Lowers the shadow alpha to 0.25 for a turn that goes ahead; EndOfTurn and EndCombat
            // restore the default.
            StageObject.StageShadow.color = new Color(1f, 1f, 1f, .25f);
        }

        EventManager.Instance.TriggerOnStartCombatTurnEvent(this);

        // The return value is known immediately, but CharacterTurnIsFullyInitialized becomes true
        // only when this coroutine finishes, at least 0.3 seconds later and after any combat
        // camera animation.
        SystemsManager.Instance.StartChildCoroutine(TurnIsReadyToGo());

        return endTurnEarly;
    }

    /// <summary>
    /// Allows indicator to light up before passing turn onto player
    /// </summary>
    private IEnumerator TurnIsReadyToGo()
    {
        yield return new WaitForSeconds(.1f); //for the top left indicator
        // The camera pans only when the console setting enables it, only for enemies when
        // CameraPanFocusJustOnEnemy is set, and only for characters at or right of the current
        // tile's x position.
        if (ConsoleInitializer.CameraPanFocusEnabled)
        {
            if (!ConsoleInitializer.CameraPanFocusJustOnEnemy || (ConsoleInitializer.CameraPanFocusJustOnEnemy && !IsGoodGuy))
            {
                if (StageObject.transform.position.x >= TioDungeons.Instance.CurrentTile.transform.position.x)
                {
                    CameraAnimManager.Instance.AddCameraFocus(StageObject.GetCameraFocusPosition(), .02f, 2.0f);
                }
            }
        }
        // A character skipping its turn gets no flash, dialogue or turn indicator, and
        // CharacterTurnIsFullyInitialized stays false.
        if (!SkipNextCombatTurn)
        {
            //Add a white sprite flicker to indicate turn
            Material prevMat = StageObject.CharacterSprite.material;
            // Swaps in the shared white overlay material for 0.1 seconds, then restores the
            // sprite's own material.
            CombatEngineTIO.Instance.OverlayMaterial.color = Color.white;
            StageObject.CharacterSprite.material = CombatEngineTIO.Instance.OverlayMaterial;
            yield return new WaitForSeconds(.1f);
            StageObject.CharacterSprite.material = prevMat;
            yield return new WaitForSeconds(.1f);
            //wait until the camera animation is completed
            while (CameraAnimManager.Instance.IsCombatCameraAnimating)
            {
                yield return null;
            }

            if (IsGoodGuy)
            {
                EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ALLY_TURN, this);
            }
            else
            {
                EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ENEMY_TURN, this);
            }
            DynamicDialogueManager.Instance.PlayDialogue();

            StageObject.ShowTurnIndicator();
            CharacterTurnIsFullyInitialized = true;
        }
    }

    public List<DamageFocus> GetDamageFocuses()
    {
        return mDamageFocuses;
    }


    #region Abilities
    /// <summary>
    /// Returns the first skill in list order that is a WeaponAttack or AbilityArrowShot. If there
    /// is none, it logs an error and returns null.
    /// </summary>
    public BaseSkill GetDefaultAttack()
    {
        for (int i = 0; i < mSkills.Count; i++)
        {
            if (mSkills[i] is WeaponAttack)
            {
                return mSkills[i];
            }
            if (mSkills[i] is AbilityArrowShot)
            {
                return mSkills[i];
            }
        }
        Debug.LogError("Couldn't find default attack. Probably going to crash!");
        return null;
    }

    /// <summary>
    /// Same search as GetDefaultAttack. Without a match it warns and falls back to the first
    /// skill's StatXP, which throws on an empty skill list.
    /// </summary>
    public CharacterEnums.CharacterStats GetWeaponMainStat()
    {
        for (int i = 0; i < mSkills.Count; i++)
        {
            if (mSkills[i] is WeaponAttack)
            {
                return mSkills[i].StatXP;
            }
            if (mSkills[i] is AbilityArrowShot)
            {
                return mSkills[i].StatXP;
            }
        }
        Debug.LogWarning(CharacterInfo.FirstLastName + " doesn't have a weaponAttack so we can't find the default atk");
        return mSkills[0].StatXP;
    }

    /// <summary>
    /// ATK plus the weapon damage of the first weapon-type skill. Returns 0 when the character has
    /// neither skill type.
    /// </summary>
    public virtual float GetWeaponDamage()
    {
        float damage = 0f;
        for (int i = 0; i < mSkills.Count; i++)
        {
            if (mSkills[i] is WeaponAttack)
            {
                WeaponAttack weaponAttack = (WeaponAttack)mSkills[i];
                damage = GetCurrentSubStat(CharacterEnums.CharacterSubStats.ATK) + weaponAttack.GetWeaponDamage();
                break;
            }
            if (mSkills[i] is AbilityArrowShot)
            {
                AbilityArrowShot arrowShot = (AbilityArrowShot)mSkills[i];
                damage = GetCurrentSubStat(CharacterEnums.CharacterSubStats.ATK) + arrowShot.GetWeaponDamage();
                break;
            }
        }
        return damage;
    }

    /// <summary>
    /// Matches the display Name, whereas DoAbility and SkillsByName use IdName.
    /// </summary>
    public virtual BaseSkill SelectAbility(string abilityName)
    {
        foreach (BaseSkill skill in mSkills)
        {
            if (abilityName == skill.Name)
            {
                return skill;
            }
        }
        return null;
    }

    public virtual void DoAbility(string idName, Cell cell, bool costsSpirit)
    {
        DoAbility(idName, cell, costsSpirit, 1f);
    }
    /// <summary>
    /// Disables the ability bar, then runs the first skill whose IdName matches, but only while a
    /// stage GameObject exists. The skill used becomes LastSkillWeUsed, which EndOfTurn reads for
    /// injury effects. An unknown id disables the bar and does nothing else.
    /// </summary>
    public virtual void DoAbility(string idName, Cell cell, bool costsSpirit, float attackStrength)
    {
        Debug.Log("Using ability " + idName + " | costsSpirit = " + (costsSpirit ? "true" : "false") + " | attackStrength = " + attackStrength);
        CombatEngineTIO.Instance.DisableAllAbilitiesOnTaskBar();

        if (StageObject != null)
        {
            StageObject.HideTurnIndicator();
        }

        foreach (BaseSkill skill in mSkills)
        {
            if (idName == skill.IdName && mStageObject.GetStageObject() != null)
            {
                Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
                if (!IsGoodGuy)
                {
                    CombatEngineTIO.Instance.SetExtraInfoText(skill.Name);
                }
                //Adjust compasion if we are going to hit someone with focused damage instead
                if (skill.CanBeRedirected && unit != null && unit.CharacterClass != null && unit.CharacterClass.IsGoodGuy != IsGoodGuy)
                {
                    // Redirection applies only against the caster's opponents. The first focus on
                    // the target whose Type equals the skill's DamageSource sends the skill to the
                    // focus character's cell instead.
                    List<DamageFocus> focuses = unit.CharacterClass.GetDamageFocuses();
                    if (focuses.Count > 0)
                    {
                        //this character has a damage focus, check if the skill is valid
                        foreach (DamageFocus focus in focuses)
                        {
                            if (skill.DamageSource == focus.Type)
                            {
                                cell = focus.Character.StageObject.CharacterUnit.Cell;
                                break;
                            }
                        }
                    }
                }

                skill.DoSkill(this, cell, costsSpirit, attackStrength);
                CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
                LastSkillWeUsed = skill;
                break;
            }
        }
    }

    /// <summary>
    /// The turn is advanced only in the Combat game state.
    /// </summary>
    public virtual void AbilityFinished()
    {
        if (StateManager.Instance.CurrentGameState == GameState.Combat)
        {
            CombatEngineTIO.Instance.GoToNextTurn();
        }




    }
    #endregion

    #endregion

    #endregion

    /// <summary>
    /// These overloads fill in defaults. The debuff forms pass no attacking skill and
    /// ResistType.NONE; the skill form passes no debuff, marks the hit as not from turn start, and
    /// shows the hurt animation.
    /// </summary>
    public virtual TakeDamageObject TakeDamage(DebuffBase debuff, DamageType damageType, float number, BaseClass attacker, bool didWeCrit, bool damageFromStartOfTurn)
    {
        return TakeDamage(null, debuff, damageType, number, attacker, didWeCrit, ResistType.NONE, damageFromStartOfTurn, true);
    }
    public virtual TakeDamageObject TakeDamage(DebuffBase debuff, DamageType damageType, float number, BaseClass attacker, bool didWeCrit, bool damageFromStartOfTurn, bool showTakeDamageAnim)
    {
        return TakeDamage(null, debuff, damageType, number, attacker, didWeCrit, ResistType.NONE, damageFromStartOfTurn, showTakeDamageAnim);
    }

    public virtual TakeDamageObject TakeDamage(BaseSkill attack, DamageType damageType, float number, BaseClass attacker, bool didWeCrit)
    {
        return TakeDamage(attack, null, damageType, number, attacker, didWeCrit, ResistType.NONE, false, true);
    }

    /// <summary>
    /// The damage mods of the character dealing the hit fire before any calculation. A supplied
    /// attacking skill scales the raw number by its NextDamageReducedByPercent, so 50 with 0.8
    /// gives 40. The object is filled, passed to DealDamage and returned.
    /// </summary>
    public virtual TakeDamageObject TakeDamage(BaseSkill attack, DebuffBase debuff, DamageType damageType, float number, BaseClass attacker, bool didWeCrit, ResistType resistType, bool damageFromStartOfTurn, bool showTakeDamageAnim)
    {
        //Pre-Damage Dealt logic
        if (attacker != null)
        {
            foreach (OnDamageMod mod in attacker.CurrentDamageMods)
            {
                mod.TriggerDamageMod(this, didWeCrit);
            }
        }

        TakeDamageObject obj = new TakeDamageObject();

        if (attack != null)
        {
            obj.number = number * attack.NextDamageReducedByPercent;
        }
        else
        {
            obj.number = number;
        }

        obj.attackAbility = attack;
        obj.damageType = damageType;
        obj.attacker = attacker;
        obj.didWeCrit = didWeCrit;
        obj.resistType = resistType;
        obj.debuffThatHurtUs = debuff;
        obj.damageFromStartOfTurn = damageFromStartOfTurn;
        obj.showTakeDamageAnim = showTakeDamageAnim;
        DealDamage(obj);
        return obj;
    }

    public float ChanceToCrit()
    {
        return GetCurrentSubStat(CharacterEnums.CharacterSubStats.CRIT_CHANCE);
    }

    public float GetBonusCritDamage()
    {
        return GetCurrentSubStat(CharacterEnums.CharacterSubStats.CRIT_DAMAGE);
    }

    /// <summary>
    /// Subclass hook that DealDamage applies just before DEF. The default leaves damage unchanged.
    /// </summary>
    protected virtual float DamageReductionCalculation(float dmg)
    {
        return dmg;
    }

    public void AddToKillCount(BaseClass character)
    {
        TotalKills++;
    }

    /// <summary>
    /// The damage pipeline, in order: debuffs that break on damage; resistances and
    /// vulnerabilities; boosters of the character dealing the hit; event mitigation; injury
    /// effects; DamageReductionCalculation and DEF; overshield. Then come HP or bleed-out loss,
    /// hate, knockdown or death, injury rolls and the floating number. Example with no events,
    /// injuries or overshield: 100 crushing against a resist gives 75, a 0.2 booster of an
    /// unresisted type adds 15 for 90, and DEF 20 leaves 72.
    /// </summary>
    private void DealDamage(TakeDamageObject dmgObject)
    {
        float damageDealt = 0f;
        float totalHealth = GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP);
        bool didCrit = false;
        ResistType resistType = dmgObject.resistType;
        float damageMitigated = 0.0f;
        bool damageFromStartOfTurn = false;
        bool _willKillPreKnockdown = false;
        BaseSkill attackAbility = null;


        #region Remove damage link Debuff after taking damage
        // OnDamageReceived returning true marks a debuff that ends when hit. These are collected
        // first and then removed by type.
        List<ResistType> removeTypes = new List<ResistType>();
        for (int i = 0; i < mDebuffs.Count; i++)
        {
            if (mDebuffs[i].OnDamageReceived())
            {
                removeTypes.Add(mDebuffs[i].Type);
            }
        }
        for (int i = 0; i < removeTypes.Count; i++)
        {
            RemoveDebuffByType(removeTypes[i]);
        }
        #endregion

        #region Set local variables based on incoming damage parameters
        DamageType dType = dmgObject.damageType;
        float number = dmgObject.number;
        BaseClass attacker = dmgObject.attacker;
        attackAbility = dmgObject.attackAbility;
        // The locals start as false, so these lines copy the incoming flags.
        if (!damageFromStartOfTurn)
        {
            damageFromStartOfTurn = dmgObject.damageFromStartOfTurn;
        }
        if (!didCrit)
        {
            didCrit = dmgObject.didWeCrit;
        }
        #endregion

        #region If we attack ourselves, tell us in console
        if (attacker != null)
        {
            if (UNIQUE_ID == attacker.UNIQUE_ID)
            {
                Debug.LogWarning("An ability is fucked up. Check in the DoAbility function where it calls target.TakeDamage and make sure the 3rd parameter is the user not the target");
            }
        }
        #endregion

        if (!dmgObject.ignoresDefense)
        {
            // Resist and vulnerability each apply once: 0.75 for a resist, 1.25 for a
            // vulnerability, and 0.9375 when both lists hold the type.
            if (mResists.Contains(Resist.GetResistFromDamageType(dType)))
            {
                number *= .75f;
            }
            if (mVulnerabilities.Contains(Resist.GetResistFromDamageType(dType)))
            {
                number *= 1.25f;
            }

            //Check attacker for damage boosters
            if (attacker != null)
            {
                float boosterDmg = 0f;
                // Each booster adds a share of the damage after resists, then adjusts that share
                // again by the target's resist and vulnerability for the booster's own DmgType.
                foreach (DamageBooster booster in attacker.mDamageBoosters)
                {
                    float temp = number * booster.DmgBoostPercent;
                    //Check our resistances! ohh noooo
                    if (mResists.Contains(Resist.GetResistFromDamageType(booster.DmgType)))
                    {
                        temp *= .75f;
                    }
                    if (mVulnerabilities.Contains(Resist.GetResistFromDamageType(booster.DmgType)))
                    {
                        temp *= 1.25f;
                    }
                    boosterDmg += temp; //Add this to our damage
                }
                number += boosterDmg;
            }
        }

        // Handlers of the damage event add to DmgMitigation during the call. The total is
        // subtracted right after, except for ignoresDefense hits.
        DmgMitigation = 0;
        EventManager.Instance.TriggerBaseClassDamageEvent(this, attackAbility, number);
        if (!dmgObject.ignoresDefense)
        {
            number -= DmgMitigation;
        }

        // The mitigated amount is raw damage minus adjusted damage at this point, before injuries
        // and DEF. A vulnerability makes it negative, and it is logged only when positive.
        damageMitigated += (int)Mathf.Round(dmgObject.number - number);
        damageDealt += number;
        InjuryEffectEnum[] effects;
        effects = new InjuryEffectEnum[] { InjuryEffectEnum.ChanceToBleed, InjuryEffectEnum.ChanceToDieOnHit, InjuryEffectEnum.ChanceToLoseTurnOnHit, InjuryEffectEnum.TakeExtraDamageFromHit, InjuryEffectEnum.TakeExtraDamagePercentFromHit };

        List<InjuryEffectReasonObject> reasons = InjuriesManager.Instance.HandleLogic(effects, this);
        // Injury effects roll after mitigation, and a death-on-hit roll adds 9999. The percent
        // effect scales the running total, so the result depends on the order of the returned
        // list: 50 with +10 then +20% gives 72, while +20% then +10 gives 70.
        foreach (InjuryEffectReasonObject reason in reasons)
        {
            switch (reason.InjuryEffect.TypeEnum)
            {
                case InjuryEffectEnum.ChanceToBleed:
                    if (UnityEngine.Random.Range(0f, 1f) <= reason.InjuryEffect.Amount)
                    {
                        AddDebuff(new DebuffBleed(this, null, 3));
                    }
                    break;
                case InjuryEffectEnum.ChanceToDieOnHit:
                    if (UnityEngine.Random.Range(0f, 1f) <= reason.InjuryEffect.Amount)
                    {
                        damageDealt += 9999;
                        AddStatusText("Death From Injury!");
                    }
                    break;
                case InjuryEffectEnum.ChanceToLoseTurnOnHit:
                    if (UnityEngine.Random.Range(0f, 1f) <= reason.InjuryEffect.Amount)
                    {
                        SkipNextCombatTurn = true;
                    }
                    break;
                case InjuryEffectEnum.TakeExtraDamageFromHit:
                    damageDealt += reason.InjuryEffect.Amount;
                    break;
                case InjuryEffectEnum.TakeExtraDamagePercentFromHit:
                    damageDealt += (damageDealt * reason.InjuryEffect.Amount);
                    break;
            }
        }

        //Do Armor reduction if we can
        if (!dmgObject.ignoresDefense)
        {
            //Take the 'shield' damage using this side so we do our armor reductions on that damage
            damageDealt = DamageReductionCalculation(damageDealt);
            // DEF works as a percentage, so DEF 25 removes a quarter. DEF 100 removes everything,
            // and values above 100 make damage negative, which the > 0 check below then skips.
            damageDealt -= damageDealt * (GetCurrentSubStat(CharacterEnums.CharacterSubStats.DEF) / 100.0f);

        }

        //Check for OverShield Now wear after reduction from armor
        OvershieldMitigated = 0.0f;
        // Overshield handlers report absorbed damage through the static OvershieldMitigated.
        // Negative reports are raised to zero.
        EventManager.Instance.TriggerBaseClassCheckForOvershield(this, attackAbility, damageDealt);
        OvershieldMitigated = Mathf.Max(0, OvershieldMitigated);

        damageDealt -= OvershieldMitigated;

        // Everything below runs only for a positive final amount. Zero or negative damage leads
        // only to the possible turn advance at the end.
        if (damageDealt > 0)
        {
            PlayerStatsUI pui = CombatEngineTIO.Instance.GetPlayerStatsUI(this);
            if (pui != null)
            {
                pui.OnTakeDamage();
            }

            if (didCrit)
            {
                CameraAnimManager.Instance.AddCameraShake(CameraAnimManager.GetCamera().transform.position, 12f, .5f);
            }
            else
            {
                CameraAnimManager.Instance.AddCameraShake(CameraAnimManager.GetCamera().transform.position, 12f, .5f);
            }

            // The rounded amount goes to the tally and the log, while HP loss uses the truncated
            // int, so 7.6 counts as 8 here but removes 7 HP.
            int damageRounded = (int)Mathf.Round(damageDealt);
            DamageReceivedSinceLastTurn += damageRounded;

            // print combat log stats
            if (dmgObject.attacker != null)
            {
                CombatLog.Instance.Log(dmgObject.attacker.CharacterInfo.FirstLastName + " attacks " + CharacterInfo.FirstLastName + " for " + damageRounded + " [" + dmgObject.damageType.ToString() + "] damage");
            }
            if (damageMitigated > 0)
            {
                CombatLog.Instance.Log(CharacterInfo.FirstLastName + " mitigated " + damageMitigated + " damage");
            }

            // handle bleed out logic
            CharacterStatObject hp = GetSubStat(CharacterEnums.CharacterSubStats.HP);
            // A character already at zero stored HP does not lose HP again; each damaging hit
            // costs one bleed-out pip instead.
            if (hp.BaseValue <= 0)
            {
                // only lose bleed pips
                CurrentBleedOutPips--;
            }
            else
            {
                // lose hp
                ModifyHP(-(int)damageDealt, true);
            }

            //add hate!
            float maxHp = GetSubStat(CharacterEnums.CharacterSubStats.HP).MaxStat;
            //create a scale with gets increasingly more agro based on damage taken relative to total HP
            float hatePercent = (damageDealt / maxHp);
            // Hate grows with damage relative to max HP: 72 damage on 360 max HP is 0.2, which
            // adds 2 permanent hate toward the character dealing the hit. That character's damage
            // total gets the rounded amount.
            if (dmgObject.attacker != null)
            {
                dmgObject.attacker.TotalDamageDealt += Mathf.RoundToInt(damageDealt);
                AddHate(hatePercent * 10f, dmgObject.attacker, false);
            }

            CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);

            float hpAfterAttack = GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue;

            #region DeathStuff
            // Not alive follows IsAlive's rule: calculated HP at zero for enemies, or no pips left
            // for player characters in knockdown mode.
            if (!IsAlive)
            {
                //Combat turn monitoring goes to next character
                if (damageFromStartOfTurn && CombatEngineTIO.Instance.GetCurrentCharactersTurn() == this)
                {
                    // If damage dealt at the start of the victim's own turn takes the victim out,
                    // the turn is advanced at the end of this method.
                    _willKillPreKnockdown = true;
                }

                //Don't die yet!

                bool won = CheckForDeathSave();
                // CheckForDeathSave lets subclasses survive. Otherwise a violent death is rolled
                // once per character: Range(0,100) must fall below the hitting character's STR
                // plus the console bonus, so STR 30 with no bonus gives a 30% chance.
                if (!won)
                {
                    //Do death

                    //Roll the dice for a violent death
                    if (!ShowViolentDeath && CanShowViolentDeath && dmgObject.attacker != null)
                    {
                        ShowViolentDeath = UnityEngine.Random.Range(0, 100) < dmgObject.attacker.GetCurrentCoreStat(CharacterEnums.CharacterStats.STR) + ConsoleInitializer.AdditionalViolentDeathChanceVar;
                    }

                    _OnDeath();
                    if (dmgObject.attacker != null)
                    {
                        dmgObject.attacker.AddToKillCount(this);
                        Debug.LogWarning("Made a killing blow but we need to reimplement spirit distribution for neighbor cells");
                        CombatEngineTIO.Instance.GenerateFocusAndSpirit(dmgObject.attacker, FocusSpiritChangeAction.MADE_KILLING_BLOW);

                    }
                }
            }
            else
            {


                //Just got knocked down
                if (totalHealth > 0f && hpAfterAttack <= 0f)
                {
                    // This branch is a knockdown: the character is still alive but HP went from
                    // above zero to zero or below on this hit. It sets the knockdown animation for
                    // player characters, may apply an injury, and for players changes party
                    // relationships and raises the knockout events.
                    if (damageFromStartOfTurn && CombatEngineTIO.Instance.GetCurrentCharactersTurn() == this)
                    {
                        _willKillPreKnockdown = true;
                    }
                    SetAnimBool("IsKnockedDown", IsGoodGuy && hpAfterAttack <= 0);
                    // Combat injuries can be turned off (console enableInjuries 0).
                    if (ConsoleInitializer.InjuriesEnabled)
                    {
                        ApplyRandomInjuryToBodyPart(false);
                    }
                    if (IsGoodGuy)
                    {
                        //This character got knocked out
                        //Handle relationship logic
                        PartyManager.Instance.AlterRelationshipForEntireParty(this, RelationshipAlteringEvent.PLAYER_KNOCKED_OUT);

                        EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ALLY_KNOCKED_OUT, this);
                        EventManager.Instance.TriggerCharacterKnockedOutEvent(this);
                    }
                }
                else
                {
                    // A hit that does not newly knock the character down. The knockdown bool
                    // follows HP, and the hurt trigger plays unless disabled.
                    SetAnimBool("IsKnockedDown", IsGoodGuy && hpAfterAttack <= 0);
                    if (IsGoodGuy)
                    {

                        if (hpAfterAttack > 0 && GetCurrentSubStat(CharacterEnums.CharacterSubStats.HP) < .5f)
                        {
                            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.LOW_HEALTH, this);
                        }
                        if (didCrit)
                        {
                            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ALLY_IS_CRIT, this);
                        }
                    }
                    if (dmgObject.showTakeDamageAnim)
                    {
                        SetTriggerAnim("TakeDamage");
                    }
                    EventManager.Instance.TriggerOnTakeDamageAndSurvived(this);
                }
            }
            #endregion


            // Skills that play their own target sound set HandleTargetTakingDamageSoundOverride.
            // Hits with no attacking skill play no sound here.
            if (attackAbility != null && !attackAbility.HandleTargetTakingDamageSoundOverride)
            {
                PlayTakeDamageSound();
            }


            if (IsGoodGuy)
            {
                // Strong hits can injure unbandaged player characters. hatePercent (damage over
                // max HP) must reach CritChanceToCauseInjury. One roll then decides whether an
                // injury happens, and a second chooses between a laceration and a body-part injury
                // that steps up at least one tier.
                if (ConsoleInitializer.InjuriesEnabled && !IsBandaged && hatePercent >= InjuriesManager.Instance.CritChanceToCauseInjury)
                {
                    if (UnityEngine.Random.Range(0f, 1f) <= InjuriesManager.Instance.ChanceToGetInjuryFromStrongHit)
                    {
                        if (UnityEngine.Random.Range(0f, 1f) <= InjuriesManager.Instance.LacerationChance)
                        {
                            ApplyLacerationToRandomBodyPart();
                        }
                        else
                        {
                            ApplyRandomInjuryToBodyPart(true);
                        }
                    }
                }
            }

            // The floating number shows the truncated amount, tagged with the incoming resistType.
            AddStatusText(((int)damageDealt).ToString(), StatusEffectType.DMG_TXT, resistType);

            if (attackAbility != null)
            {
                attackAbility.InformFinalDamageAmountDealt(this, damageDealt);
            }
        }


        // Deferred to the very end, so all death and knockdown handling for this hit finishes
        // before the next turn begins.
        if (_willKillPreKnockdown)
        {
            CombatEngineTIO.Instance.GoToNextTurn();
        }
    }

    /// <summary>
    /// Subclasses return true to survive a killing hit; DealDamage then skips death handling.
    /// </summary>
    public virtual bool CheckForDeathSave()
    {
        return false;
    }

    public bool IsKnockedDown
    {
        get
        {
            return GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue <= 0;
        }
    }

    /// <summary>
    /// Picks a location through InjuriesManager and applies or worsens the injury there. The
    /// returned record names the character and the part.
    /// </summary>
    public RecentInjuryStatus ApplyRandomInjuryToBodyPart(bool force1TierIncrement)
    {
        RecentInjuryStatus ret = new RecentInjuryStatus();
        ret.Character = this;
        ret.Part = InjuriesManager.Instance.GetRandomLocation(this);
        ApplyInjuryToBodyPart(ret.Part, force1TierIncrement);
        return ret;
    }

    /// <summary>
    /// Maps the random body category to its laceration location. A category not listed here leaves
    /// Part at the enum's default value.
    /// </summary>
    public RecentInjuryStatus ApplyLacerationToRandomBodyPart()
    {
        RecentInjuryStatus ret = new RecentInjuryStatus();
        ret.Character = this;
        switch (InjuriesManager.Instance.GetRandomCategory(this))
        {
            case BodyPartCategoryEnum.Head:
                ret.Part = BodyPartLocationEnum.HeadLaceration;
                break;
            case BodyPartCategoryEnum.MidSection:
                ret.Part = BodyPartLocationEnum.MidSectionLaceration;
                break;
            case BodyPartCategoryEnum.LeftArm:
                ret.Part = BodyPartLocationEnum.LeftArmLaceration;
                break;
            case BodyPartCategoryEnum.RightArm:
                ret.Part = BodyPartLocationEnum.RightArmLaceration;
                break;
            case BodyPartCategoryEnum.LeftLeg:
                ret.Part = BodyPartLocationEnum.LeftLegLaceration;
                break;
            case BodyPartCategoryEnum.RightLeg:
                ret.Part = BodyPartLocationEnum.RightLegLaceration;
                break;
        }

        ApplyInjuryToBodyPart(ret.Part, false);
        return ret;
    }


    #region Audio
    /// <summary>
    /// Most common sfx, called from the animator in BaseUnitStageObject
    /// </summary>
    public virtual void PlayTakeDamageSound()
    {
        // Plays only when a voice pack with a take-damage sound is set.
        if (VoicePack != null && VoicePack.OnTakeDamage != FModEvents.Count)
        {
            FModSounds.Instance.PlayOneShot(VoicePack.OnTakeDamage);
        }
    }

    /// <summary>
    /// Called at the top of abilities which have character channeling animations.
    /// </summary>
    public virtual void PlayChannelingAbilityAudio(int channelAnimNum)
    {
        // Only channel animations 0 and 1 have sounds; other numbers are ignored.
        switch (channelAnimNum)
        {
            case 0:
                if (ChannelingAudio0 != FModEvents.Count)
                {
                    FModSounds.Instance.PlayOneShot(ChannelingAudio0);
                }
                break;
            case 1:
                if (ChannelingAudio1 != FModEvents.Count)
                {
                    FModSounds.Instance.PlayOneShot(ChannelingAudio1);
                }
                break;
            default:
                break;
        }
    }

    public virtual void PlayDeathSound()
    {
        if (DeathCry != FModEvents.Count)
        {
            FModSounds.Instance.PlayOneShot(DeathCry);
        }
    }

    #endregion

    #region Battle Related Methods

    protected Animator GetAnimator()
    {
        return StageObject.GetAnimator();
    }

    public void SetAnimBool(string anim, bool val)
    {
        SetAnimBool(anim, val, false);
    }
    /// <summary>
    /// Animator bools change only on living characters unless forceBool is set. _HpHitZero uses
    /// forceBool to clear the knockdown flag on a dead character.
    /// </summary>
    public void SetAnimBool(string anim, bool val, bool forceBool)
    {
        if (IsAlive || forceBool)
        {
            Animator animator = GetAnimator();
            if (animator != null)
            {
                animator.SetBool(anim, val);
            }
        }
    }

    public void SetAnimFloat(string anim, float val)
    {
        // Same living-only rule as SetAnimBool, with no override.
        if (IsAlive)
        {
            Animator animator = GetAnimator();
            if (animator != null)
            {
                animator.SetFloat(anim, val);
            }
        }
    }

    public void PlayAnim(string anim)
    {
        Animator animator = GetAnimator();
        if (animator != null)
        {
            animator.Play(anim);
        }
    }

    /// <summary>
    /// Calls GetBool without a null check, so the character needs a stage object with an animator.
    /// </summary>
    public bool IsChanneling()
    {
        Animator a = GetAnimator();
        return (a.GetBool("Channel0") || a.GetBool("Channel1"));
    }

    /// <summary>
    /// Triggers fire only on living characters, except for the two death triggers. Enemies ignore
    /// CombatTurnOver and CombatReady, and player characters ignore CombatReady while either
    /// channel bool is set. The previous trigger is reset before the new one is set and remembered.
    /// </summary>
    public void SetTriggerAnim(string trigger)
    {
        if (IsAlive || trigger == "IsDead" || trigger == "ViolentDeath")
        {
            Animator animator = GetAnimator();
            if (animator != null)
            {
                if ((!IsGoodGuy && (trigger == "CombatTurnOver" || trigger == "CombatReady")) || (IsGoodGuy && trigger == "CombatReady" && (animator.GetBool("Channel0") || animator.GetBool("Channel1"))))
                {
                    return;
                }

                if (mHackLastTrigger != null)
                {
                    //Unity Doesn't save triggers for two frames unfortunately
                    animator.ResetTrigger(mHackLastTrigger);
                }

                animator.SetTrigger(trigger);
                mHackLastTrigger = trigger;
            }
        }
    }

    /// <summary>
    /// Only characters already in the hate list gain hate; anyone else is ignored. TempHate is
    /// cleared at each turn start, while CurrentHate carries over. The character passed in must not
    /// be null.
    /// </summary>
    public void AddHate(float hateToAdd, BaseClass attacker, bool isTempHate)
    {

        foreach (EnemyHateObject hateObj in mEnemyHateList)
        {
            if (hateObj.Character.UNIQUE_ID == attacker.UNIQUE_ID)
            {
                if (isTempHate)
                {
                    hateObj.TempHate += hateToAdd;
                }
                else
                {
                    hateObj.CurrentHate += hateToAdd;
                }
                break;
            }
        }
    }


    /// <summary>
    /// DEBUG HACK
    /// Do not use in game loops ever. Seriously.
    /// </summary>
    public void DEBUG_ON_DEATH()
    {
        // Forces stored HP to -999 before the death path and logs if IsAlive still reports true
        // afterwards.
        GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = -999;
        _OnDeath();
        if (IsAlive)
        {
            Debug.Log("We died but arent dead what");
        }
    }

    /// <summary>
    /// Same path as a killing blow, but without damage, kill credit or a death-save roll.
    /// </summary>
    public void ForceDeath()
    {
        _OnDeath();
    }

    /// <summary>
    /// Coroutine for a dramatic death. It freezes every animator except those with
    /// AnimCallbackHelper or a name ending in "_noPause", stops the music, flashes the screen cover
    /// white, and zooms in with tilt-shift. It lifts the dying sprite, and a friendly caster's,
    /// onto the cover's sorting layer so they show above the darkened screen. After slashes and
    /// blood it fades back out, restores layers and animator speed, plays the death sound, and
    /// zooms out and resumes music if enemies remain.
    /// </summary>
    private IEnumerator PlayDramaticDeath()
    {

        Animator[] allAnimators = GameObject.FindObjectsOfType<Animator>();
        foreach (Animator anim in allAnimators)
        {
            if (anim != null && anim.GetComponent<AnimCallbackHelper>() == null && !anim.gameObject.name.EndsWith("_noPause"))
            {
                anim.speed = 0;
            }
        }

        FModSounds.Instance.StopMusic();
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.SMALL_AMOUNT, this.StageObject.GetCenterOfCharacterWorldPos(), -1);
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.LARGE_AMOUNT, this.StageObject.GetCenterOfCharacterWorldPos(), -1);

        
        SpriteRenderer fader = CombatEngineTIO.Instance.ScreenCover;
        fader.transform.localScale = new Vector3(Screen.width, Screen.height, 1);
        fader.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        fader.enabled = true;
        yield return new WaitForSeconds(0.1f);

        fader.color = new Color(0f, 0f, 0f, 0f);
        yield return new WaitForSeconds(1f);
        CameraAnimManager.Instance.Effects.ZoomIn(0.5f, TinyTween.ScaleFuncs.SineEaseInOut, this.StageObject.transform.position + new Vector3(0, 60, 0), true);
        CameraAnimManager.Instance.Effects.TiltShiftOn();

        int oldLayer = StageObject.GetAnimator().GetComponent<SpriteRenderer>().sortingLayerID;
        StageObject.GetAnimator().GetComponent<SpriteRenderer>().sortingLayerID = fader.sortingLayerID;

        BaseSkill curSkillUsed = CombatEngineTIO.Instance.QueuedAbility;
        if (curSkillUsed != null && curSkillUsed.Caster.IsGoodGuy)
        {
            curSkillUsed.Caster.StageObject.GetAnimator().GetComponent<SpriteRenderer>().sortingLayerID = fader.sortingLayerID;
        }
        fader.color = new Color(0f, 0f, 0f, 0f);
        fader.enabled = true;
        TinyTween.FloatTween fader_tween = new TinyTween.FloatTween();
        // Fades the cover to 95% black over 0.25 seconds, setting its colour from the tween each
        // frame.
        fader_tween.Start(0f, 0.95f, 0.25f, TinyTween.ScaleFuncs.Linear);
        //fade in
        while (fader_tween.State == TinyTween.TweenState.Running)
        {
            fader.color = new Color(0f, 0f, 0f, fader_tween.CurrentValue);
            fader_tween.Update(Time.deltaTime);
            yield return null;
        }

        yield return new WaitForSeconds(1);

        SpriteRenderer rend = GetAnimator().GetComponent<SpriteRenderer>();
        // Ten slashes, each a random prefab numbered 1 to 24 placed within 15 units of the
        // character's centre. Each one flashes the sprite by swapping to the text shader for 0.05
        // seconds.
        for (int i = 0; i < 10; i++)
        {
            int effectNum = UnityEngine.Random.Range(1, 25);
            Vector3 offset = UnityEngine.Random.insideUnitCircle * 15f;
            GameObject deathSlashes = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/DramaticDeath/DramaticDeathSlash" + effectNum + "/DramaticDeathSlash" + effectNum + ".prefab"), this.StageObject.GetCenterOfCharacterWorldPos() + offset + new Vector3(0, 0, -100), Quaternion.identity);

            yield return new WaitForSeconds(0.09f);
            Shader oldShader = rend.material.shader;
            rend.material.shader = Shader.Find("GUI/Text Shader");
            GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.LARGE_AMOUNT, this.StageObject.GetCenterOfCharacterWorldPos() + offset, fader.sortingLayerID);
            yield return new WaitForSeconds(0.05f);

            rend.material.shader = oldShader;
        }

        yield return new WaitForSeconds(0.7f);


        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.LARGE_AMOUNT, this.StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.COUNT, this.StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.LARGE_AMOUNT, this.StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.LARGE_AMOUNT, this.StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
        yield return new WaitForSeconds(0.03f);
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.MEDIUM_AMOUNT, this.StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.COUNT, this.StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.LARGE_AMOUNT, this.StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
        yield return new WaitForSeconds(0.02f);
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.SMALL_AMOUNT, this.StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.COUNT, this.StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.SMALL_AMOUNT, this.StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
        GlobalPrefabs.Instance.CreateRandomBlood(BLOOD_EFFECT.COUNT, this.StageObject.GetCenterOfCharacterWorldPos(), fader.sortingLayerID);
        yield return new WaitForSeconds(0.5f);

        //fade out
        fader_tween = new TinyTween.FloatTween();
        fader_tween.Start(fader.color.a, 0f, 0.5f, TinyTween.ScaleFuncs.Linear);
        while (fader_tween.State == TinyTween.TweenState.Running)
        {
            fader.color = new Color(0, 0, 0, fader_tween.CurrentValue);
            fader_tween.Update(Time.deltaTime);
            yield return null;
        }
        fader.enabled = false;
        StageObject.GetAnimator().GetComponent<SpriteRenderer>().sortingLayerID = oldLayer;
        if (curSkillUsed != null && curSkillUsed.Caster.IsGoodGuy)
        {
            curSkillUsed.Caster.StageObject.GetAnimator().GetComponent<SpriteRenderer>().sortingLayerID = oldLayer;
        }
        // Sets animator speed back to 1. The null check skips animators destroyed during the
        // sequence.
        foreach (Animator anim in allAnimators)
        {
            if (anim != null)
            {
                anim.speed = 1;
            }
        }

        PlayDeathSound();

        yield return new WaitForSeconds(1f);
        if (CombatEngineTIO.Instance.GetEnemies().Count > 0)
        {
            CameraAnimManager.Instance.Effects.ZoomOut(0.7f);
            CameraAnimManager.Instance.Effects.TiltShiftOff();
            FModSounds.Instance.PlayMusic(FModSounds.Instance.PrevMusicEvent);
        }
    }

    /// <summary>
    /// Shared teardown at zero HP. The death branch clears the knockdown bool with the force flag,
    /// since IsAlive is already false, then plays the violent or normal death trigger and a
    /// dramatic or plain death sound. Both branches then notify skills of the caster's death, shut
    /// down debuffs, boosters and mods, remove every combatant's focuses that point here, and clear
    /// this character's lists. Buffs are not touched here.
    /// </summary>
    protected void _HpHitZero(bool justKnockedDown)
    {
        if (justKnockedDown)
        {
            SetAnimBool("IsKnockedDown", true);
        }
        else
        {
            SetAnimBool("IsKnockedDown", false, true);
            if (ShowViolentDeath)
            {
                SetTriggerAnim("ViolentDeath");
            }
            else
            {
                SetTriggerAnim("IsDead");
            }

            if (ShowDramaticDeath)
            {
                FModSounds.Instance.PlayOneShot(FModEvents.DramaticDeath);
                SystemsManager.Instance.StartCoroutine(PlayDramaticDeath());
            }
            else
            {
                PlayDeathSound();
            }

        }

        //Skills will unsubscribe themselves after hearing OnCasterDeath
        for (int i = 0; i < mSkills.Count; i++)
        {
            mSkills[i].OnCasterDeath();
        }

        //Our debuffs die with us too
        foreach (DebuffBase debuff in mDebuffs)
        {
            debuff.Shutdown();
        }

        foreach (DamageBooster dmg in mDamageBoosters)
        {
            dmg.Shutdown();
        }

        foreach (OnDamageMod dmg in mOnDamageMods)
        {
            dmg.Shutdown();
        }

        foreach (BaseClass bc in CombatEngineTIO.Instance.GetCharacters())
        {
            List<DamageFocus> focuses = bc.GetDamageFocuses();
            for (int i = 0; i < focuses.Count; i++)
            {
                if (focuses[i].Character.UNIQUE_ID == UNIQUE_ID)
                {
                    focuses.RemoveAt(i--);
                }
            }
        }
        mDamageFocuses.Clear();
        mDebuffs.Clear();
        mDamageBoosters.Clear();
        mOnDamageMods.Clear();
    }

    /// <summary>
    /// IsDead makes this run only once per character; later calls do nothing. Setting the pips to
    /// zero makes IsAlive false for player characters in knockdown mode. If it is this character's
    /// turn, the turn is advanced.
    /// </summary>
    protected virtual void _OnDeath()
    {
        if (!IsDead)
        {
            IsDead = true;
            CombatEngineTIO.WaitingOnDeathAnim = true;
            CurrentBleedOutPips = 0;
            _HpHitZero(false);

            RemoveSelfFromStage();

            //If its our turn when we die! Bad combat engine
            if (CombatEngineTIO.Instance.GetCurrentCharactersTurn().UNIQUE_ID == UNIQUE_ID)
            {
                CombatEngineTIO.Instance.GoToNextTurn();
            }

        }
    }


    /// <summary>
    /// While combat is running, removes the unit from the combat grid and engine. For a player
    /// character it spreads DEATH spirit to the party and removes the character from it; for an
    /// enemy it reports the kill. Death dialogue and the died event fire in every case.
    /// </summary>
    private void RemoveSelfFromStage()
    {
        Debug.Log("BaseClass::RemoveSelfFromStage() - Removed " + ClassName + " from the stage");
        StageObject.HideTurnIndicator();
        if (CombatEngineTIO.Instance != null)
        {
            StageObject.CharacterUnit.OnDestroyed();
            CombatEngineTIO.Instance.OnCharactersDeath(this);
            if (IsGoodGuy)
            {
                //Whenever a hero dies, everyone else gets some spirit
                PartyManager.Instance.AllGenerateSpirit(FocusAndSpiritGenAmouts.Instance.GetSpiritFromAction(FocusSpiritChangeAction.DEATH));
                PartyManager.Instance.KillCharacter(this);
            }
            else
            {
                PartyManager.Instance.EnemyKilled(this as BaseEnemy);
            }
        }
        if (IsGoodGuy)
        {
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ALLY_DIES, this);
        }
        else
        {
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.ENEMY_DIES, this);
        }
        EventManager.Instance.TriggerCharacterDiedEvent(this);
    }

    /// <summary>
    /// Counts as being in a dungeon when a stage object with a scene GameObject exists.
    /// </summary>
    public bool AreWeInADungeon()
    {
        return StageObject != null && StageObject.GetStageObject() != null;
    }

    /// <summary>
    /// Marks the character bandaged, and spawns the visual effect only during active combat. A new
    /// injury received in a dungeon clears the flag, and GetInjuries reads it to lower injury
    /// tiers.
    /// </summary>
    public void ApplyBandage()
    {
        IsBandaged = true;
        //Apply some bandage to the character, event
        if (CombatEngineTIO.Instance.IsCombatActive)
        {
            GameObject effect = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/GeneralEffects/Bandages/Bandages.prefab"), Vector3.zero, Quaternion.identity);
            effect.transform.position = StageObject.GetCenterOfCharacterWorldPos();
        }
    }


    /// <summary>
    /// Records, in this healer's dungeon stats, the amount that HealSelf returns.
    /// </summary>
    public void CastHeal(BaseClass bc, int amount)
    {
        int hp = bc.HealSelf(amount);
        this.LastDungeonStats.HealedCharacter(hp, bc);

    }

    public int HealSelf(int hpAmount)
    {
        return HealSelf(hpAmount, true);
    }


    /// <summary>
    /// Each IncomingHealsReduced effect removes its fraction of the remaining amount, truncated and
    /// never below zero, so 100 with two 0.25 effects becomes 75 and then 57. Healing from zero or
    /// less to above zero counts as a revival, giving +15 spirit and +1 focus and clearing the
    /// knockdown. ModifyHP runs with canDie false, so HP ends at least at 1 even when the heal was
    /// reduced to zero. The return value is the reduced amount, not the HP actually gained.
    /// </summary>
    public int HealSelf(int hpAmount, bool showHealEffect)
    {
        List<InjuryEffectReasonObject> effects = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[] { InjuryEffectEnum.IncomingHealsReduced }, this);
        foreach (var item in effects)
        {
            int dif = (int)(hpAmount * item.InjuryEffect.Amount);
            hpAmount = Mathf.Max(0, hpAmount - dif);
        }

        int prevHp = GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue;

        if (prevHp <= 0 && (prevHp + hpAmount) > 0)
        {
            //We got revived from "death". Give them some goodies.
            ModifySpirit(15);
            ModifyFocus(1);
            SetAnimBool("IsKnockedDown", false);
        }
        ModifyHP(hpAmount, false);

        if (CombatEngineTIO.Instance.IsCombatActive && showHealEffect)
        {
            AddStatusText("+" + hpAmount.ToString() + " hp");
            GameObject effect = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/HealEffect.prefab"), Vector3.zero, Quaternion.identity);
            effect.transform.position = StageObject.GetCenterOfCharacterWorldPos();
        }
        CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
        return hpAmount;
    }

    /// <summary>
    /// Hides the stage object rather than destroying it, destroys the attached effect objects and
    /// starts a new empty list.
    /// </summary>
    public void DestroyStageObject()
    {
        if (StageObject != null)
        {
            StageObject.gameObject.SetActive(false);
        }
        for (int i = 0; i < DestroyWhenStageObjDestroyed.Count; i++)
        {
            UnityEngine.Object.Destroy(DestroyWhenStageObjDestroyed[i].gameObject);
        }
        DestroyWhenStageObjDestroyed = new List<GameObject>();
    }

    public virtual void ShutdownStageObjects()
    {
    }

    #endregion

    #region Hp/Focus/Spirit Changes
    /// <summary>
    /// Changes stored spirit; this method applies no clamp.
    /// </summary>
    public void ModifySpirit(int spiritChange)
    {
        mSubStats[(int)CharacterEnums.CharacterSubStats.SPIRIT].BaseValue += spiritChange;
    }

    /// <summary>
    /// Returns HP lost as a positive number, or a negative number for a gain. At 50 HP, -80 with
    /// canDie set gives 0 and returns 50; without canDie, HP stays at 1 and the call returns 49. HP
    /// never ends below zero, and with canDie false never below 1, even for a positive change.
    /// </summary>
    public int ModifyHP(int hpChange, bool canDie)
    {
        int hpBefore = mSubStats[(int)CharacterEnums.CharacterSubStats.HP].BaseValue;
        mSubStats[(int)CharacterEnums.CharacterSubStats.HP].BaseValue += hpChange;
        if (mSubStats[(int)CharacterEnums.CharacterSubStats.HP].BaseValue < 0)
        {
            mSubStats[(int)CharacterEnums.CharacterSubStats.HP].BaseValue = 0;
        }
        if (!canDie)
        {
            mSubStats[(int)CharacterEnums.CharacterSubStats.HP].BaseValue = Mathf.Max(1, mSubStats[(int)CharacterEnums.CharacterSubStats.HP].BaseValue);
        }
        EventManager.Instance.TriggerBaseClassHpChanged(this, mSubStats[(int)CharacterEnums.CharacterSubStats.HP].Percent);
        return hpBefore - mSubStats[(int)CharacterEnums.CharacterSubStats.HP].BaseValue;
    }

    /// <summary>
    /// Gains are reduced by every FocusRegenMinus injury amount (truncated) but still give at least
    /// 1, so +3 with a 5-point penalty gives +1. Losses pass through unchanged.
    /// </summary>
    public void ModifyFocus(int focusChange)
    {
        if (focusChange > 0)
        {
            List<InjuryEffectReasonObject> reasons = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[] { InjuryEffectEnum.FocusRegenMinus }, this);
            foreach (var reas in reasons)
            {
                focusChange -= (int)reas.InjuryEffect.Amount;
            }
            focusChange = Mathf.Max(1, focusChange);
        }
        mSubStats[(int)CharacterEnums.CharacterSubStats.FOCUS].BaseValue += focusChange;
    }
    #endregion

    #region Injury Logic
    /// <summary>
    /// Replaces the part's injury with the next one from InjuriesManager and swaps out any list
    /// entry with the same Name. Worsening an existing injury adds the old tier plus one to
    /// InjuryPoints (tier 2 adds 3), and kills the character if the old injury had a Dead effect.
    /// In a dungeon it also raises minor or major injury dialogue by tier, removes the bandage and
    /// gives every party member focus and spirit through INJURY_RECEIVED.
    /// </summary>
    public void ApplyInjuryToBodyPart(BodyPartLocationEnum part, bool force1TierIncrement)
    {
        BodyPartInjuryTier previousInjury = mInjuries.ContainsKey(part) ? mInjuries[part] : null;
        mInjuries[part] = InjuriesManager.Instance.GetNewInjury(previousInjury, part, force1TierIncrement);
        mInjuryList.RemoveAll(inj => inj.Name == mInjuries[part].Name);
        if (mInjuries[part] != null)
        {
            mInjuryList.Add(mInjuries[part]);
        }

        if (previousInjury != null)
        {
            for (int i = 0; i < previousInjury.InjuryEffects.Count; i++)
            {
                if (InjuriesManager.Instance.InjuryEffectsDictionary[previousInjury.InjuryEffects[i]].TypeEnum == InjuryEffectEnum.Dead)
                {
                    _OnDeath();
                    break;
                }
            }
            InjuryPoints += previousInjury.InjuryTier + 1;
        }

        if (AreWeInADungeon())
        {
            if (mInjuries[part].InjuryTier <= 1)
            {
                EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.MINOR_INJURY, this);
            }
            else
            {
                EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.MAJOR_INJURY, this);
            }
            IsBandaged = false;

            IList<BaseClass> party = PartyManager.Instance.GetCurrentParty();
            for (int i = 0; i < party.Count; i++)
            {
                CombatEngineTIO.Instance.GenerateFocusAndSpirit(party[i], FocusSpiritChangeAction.INJURY_RECEIVED);
            }
            CombatEngineTIO.Instance.UpdatePlayerStatsUI(this);
        }
    }

    /// <summary>
    /// Keeps the key with a null value in mInjuries, so a later ApplyInjuryToBodyPart for that part
    /// starts from no previous injury.
    /// </summary>
    public void RemoveInjury(BodyPartLocationEnum part)
    {
        mInjuries[part] = null;
        mInjuryList.RemoveAll(p => p.TypeEnum == part);
    }

    public void BeginInjuryTreatment(BodyPartLocationEnum part)
    {
        for (int i = 0; i < mInjuryList.Count; i++)
        {
            if (mInjuryList[i].TypeEnum == part)
            {
                mInjuryList[i].BeginTreatment();
            }
        }
    }

    /// <summary>
    /// Sums DaysToHeal for injuries in the given status, then adds FatigueDays once.
    /// </summary>
    public int GetTotalInjuryRecoveryTime(InjuryStatus statusOfInjuriesToCount)
    {
        int total = 0;
        for (int i = 0; i < mInjuryList.Count; i++)
        {
            if (mInjuryList[i].Status == statusOfInjuriesToCount)
            {
                total += mInjuryList[i].DaysToHeal;
            }
        }
        total += FatigueDays;

        return total;
    }

    #endregion

    #region End of Combat
    /// <summary>
    /// Clears the channel animations and turn visuals, shuts down every condition, and replaces the
    /// lists with new ones. References taken earlier through CurrentBuffs and the others still
    /// point at the old lists. Win or loss dialogue depends on whether anyone in the party is
    /// alive.
    /// </summary>
    public void EndCombat()
    {
        BattlePositionSet = false;
        if (StageObject != null)
        {
            SetAnimBool("Channel0", false);
            SetAnimBool("Channel1", false);
            StageObject.StageShadow.color = new Color(1f, 1f, 1f, BaseUnitStageObject.SHADOW_ALPHA);
            StageObject.HideTurnIndicator();
        }
        for (int i = 0; i < mDebuffs.Count; i++)
        {
            mDebuffs[i].Shutdown();
        }
        for (int i = 0; i < mBuffs.Count; i++)
        {
            mBuffs[i].Shutdown();
        }
        foreach (OnDamageMod mod in mOnDamageMods)
        {
            mod.Shutdown();
        }
        foreach (DamageBooster dmg in mDamageBoosters)
        {
            dmg.Shutdown();
        }
        mBuffs = new List<BuffBase>();
        mDebuffs = new List<DebuffBase>();
        mOnDamageMods = new List<OnDamageMod>();
        mDamageBoosters = new List<DamageBooster>();
        mDamageFocuses = new List<DamageFocus>();

        if (PartyManager.Instance.GetCurrentAliveParty().Count > 0)
        {
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.COMBAT_WON, this);
        }
        else
        {
            EventManager.Instance.TriggerDynamicDialogueEvent(DialogueTriggerEnum.COMBAT_LOST, this);
        }

        DynamicDialogueManager.Instance.PlayDialogue();
    }
    #endregion

    #region Not-so-common
    /// <summary>
    /// Injury reductions subtract from a factor of 1, floored at 0, and the factor then scales
    /// calculated EVA. EVA 40 with reductions of 0.3 and 0.2 gives 40 * 0.5 = 20. An EvasionSkill
    /// other than Block or Dodge logs an error and applies no reduction.
    /// </summary>
    public virtual float GetBlockOrDodgeValue()
    {
        //Apply Injury Logic and Nerve Logic, (things that can debuff block/dodge)
        //subtract those (as percents, do after calc)
        List<InjuryEffectReasonObject> reasons = null;
        float subtractPercent = 1;
        switch (EvasionSkill)
        {
            case EvasionSkill.Block:
                reasons = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[] { InjuryEffectEnum.BlockReduction }, this);
                break;
            case EvasionSkill.Dodge:
                reasons = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[] { InjuryEffectEnum.DodgeReduction }, this);
                break;
            default:
                Debug.LogError("Our EvasionSkill needs to be set to block or dodge!");
                reasons = new List<InjuryEffectReasonObject>();
                break;
        }

        foreach (var reason in reasons)
        {
            subtractPercent = Mathf.Max(0f, subtractPercent - reason.InjuryEffect.Amount);
        }

        return GetSubStat(CharacterEnums.CharacterSubStats.EVA).CalculatedValue * subtractPercent;
    }

    /// <summary>
    /// Does nothing if the target is exempt. On first use the skill is cached as the last
    /// WeaponAttack in list order; if there is none it stays null and reading its IdName throws.
    /// The global in-progress flag and the queued ability are set before the attack, which costs no
    /// spirit.
    /// </summary>
    public virtual void DoAttackOfOpportunity(BaseClass c)
    {
        if (c.CanBeHitWithAttackOfOpportunity)
        {
            if (AttackOfOpportunitySkill == null)
            {
                for (int i = 0; i < mSkills.Count; i++)
                {
                    if (mSkills[i] is WeaponAttack)
                    {
                        AttackOfOpportunitySkill = mSkills[i];
                    }
                }
            }
            BaseSkill.ATTACK_OF_OPPORTUNITY_IN_PROGRESS = true;
            CombatEngineTIO.Instance.SetQueuedAbility(AttackOfOpportunitySkill);
            DoAbility(AttackOfOpportunitySkill.IdName, c.StageObject.CharacterUnit.Cell, false);
        }
    }


    /// <summary>
    /// Returns permanent hate plus this turn's temporary hate. Characters not in the list return 0.
    /// </summary>
    public float GetHateOfCharacter(BaseClass c)
    {
        EnemyHateObject hateObj = mEnemyHateList.Find(e => e.Character.UNIQUE_ID == c.UNIQUE_ID);
        if (hateObj != null)
        {
            Debug.Log("hate = " + (hateObj.CurrentHate + hateObj.TempHate));
            return hateObj.CurrentHate + hateObj.TempHate;
        }
        return 0f;
    }

    /// <summary>
    /// Advances a day and returns if a character died or not
    /// </summary>
    public bool AdvanceDay()
    {
        // Daily upkeep. Injuries advance first, and each one under treatment gets one treatment
        // day. Healed injuries are removed and worsening ones step up a tier, in separate passes
        // after the scan so the list does not change while it is being iterated. Timed traits then
        // expire, fatigue drops by one, and characters aged 50 or more roll for retirement and,
        // above 60, for death. Returns true only for death by old age.
        List<BodyPartLocationEnum> removingInjuries = new List<BodyPartLocationEnum>();
        List<BodyPartLocationEnum> gettingWorseInjuries = new List<BodyPartLocationEnum>();


        int currentDay = WorldInfo.Instance.CurrentDaySinceStartOfTime;
        //Based on how continuous our combat is, only give one day of healing, or 0
        bool hasWeTreatedAnInjuryThisCombat = false;
        for (int i = 0; i < mInjuryList.Count; i++)
        {
            int bandageDay = 0;
            if (!hasWeTreatedAnInjuryThisCombat && mInjuryList[i].Status == InjuryStatus.IS_BEING_TREATED)
            {
                bandageDay = 1;
            }


            mInjuryList[i].AdvanceDay(bandageDay);
            if (mInjuryList[i].Status == InjuryStatus.FINISHED_HEALING)
            {
                //Remove it!
                Debug.Log(CharacterInfo.FirstLastName + "'s injury was healed : " + mInjuryList[i].InjuryLabel);
                removingInjuries.Add(mInjuryList[i].TypeEnum);
            }
            else if (mInjuryList[i].Status == InjuryStatus.GETTING_WORSE)
            {
                Debug.Log(CharacterInfo.FirstLastName + "'s injury got worse : " + mInjuryList[i].InjuryLabel);
                gettingWorseInjuries.Add(mInjuryList[i].TypeEnum);
            }
        }

        for (int i = 0; i < removingInjuries.Count; i++)
        {
            RemoveInjury(removingInjuries[i]);
        }

        for (int i = 0; i < gettingWorseInjuries.Count; i++)
        {
            ApplyInjuryToBodyPart(gettingWorseInjuries[i], true);
        }

        //Process Traits
        for (int i = 0; i < mTraits.Count; i++)
        {
            // An ExpireDate of -1 means permanent. A timed trait is removed on the day after its
            // expiry day, and the i-- keeps the next trait from being skipped.
            if (mTraits[i].ExpireDate != -1 && currentDay > mTraits[i].ExpireDate)
            {
                RemoveTrait(mTraits[i]);
                i--;
            }
        }

        FatigueDays = Mathf.Max(0, FatigueDays - 1);

        int age = CharacterInfo.GetAge();
        if (age >= 50)
        {
            int deathRandom = UnityEngine.Random.Range(0, 1000);
            if (WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextCheckForRetirementDay)
            {
                // The next check falls on today plus 30 to 119 days, minus age and injury points,
                // so older or more injured characters are checked sooner, often every day. Age 60
                // with 10 points schedules it between 40 days in the past and 49 days ahead.
                NextCheckForRetirementDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + UnityEngine.Random.Range(30, 120) - (age + InjuryPoints);
                // Retirement needs a roll below (age - 65) * 10 + InjuryPoints out of 1000; age 70
                // with 5 points gives 55, about 5.5%. Retiring does not make this method return
                // true.
                if (deathRandom < (age - 65) * 10 + InjuryPoints)
                {
                    Debug.Log(CharacterInfo.FirstLastName + " has decided to retire");
                    IsRetired = true;

                    GenPop popup = PopupManager.Instance.SpawnGenPop("Character Retirmenet", CharacterInfo.FirstLastName + " has retired at the age of " + age + ".");
                    popup.AddButton(Loc.Instance.Translate("Ui.Ok"), delegate ()
                    {
                        popup.Shutdown();
                    });
                    popup.Show();
                }
            }

            if (age > 60 && WorldInfo.Instance.CurrentDaySinceStartOfTime >= NextCheckForDeathDay)
            {
                NextCheckForDeathDay = WorldInfo.Instance.CurrentDaySinceStartOfTime + UnityEngine.Random.Range(30, 90) - (age + InjuryPoints);
                // The death chance in percent is (age - 70) + InjuryPoints / 4, so age 75 with 8
                // points gives 7%. At age 70 or below, only injury points give any chance.
                if (UnityEngine.Random.Range(0, 100) < (age - 70) + InjuryPoints * .25f)
                {
                    Debug.Log(CharacterInfo.FirstLastName + " has died from old age");

                    // Stored HP drops to zero and PartyManager removes the character; the combat
                    // death path does not run.
                    GetSubStat(CharacterEnums.CharacterSubStats.HP).BaseValue = 0;
                    PartyManager.Instance.KillCharacter(this);

                    GenPop popup = PopupManager.Instance.SpawnGenPop("Character Death", CharacterInfo.FirstLastName + " has died of old age at " + age + ".");
                    popup.AddButton(Loc.Instance.Translate("Ui.Ok"), delegate ()
                    {
                        popup.Shutdown();
                    });
                    popup.Show();

                    return true;
                }
            }

        }

        return false;
    }

    public Dictionary<PortraitLayerEnum, int> PortraitCustomizations = new Dictionary<PortraitLayerEnum, int>();

    public bool HasTrait(CharacterTrait trait)
    {
        return mTraits.Find(t => t.TraitEnum == trait) != null;
    }

    /// <summary>
    /// True if the character has any one of the listed traits, not all of them.
    /// </summary>
    public bool HasTraits(List<CharacterTrait> traits)
    {
        for (int i = 0; i < traits.Count; i++)
        {
            if (mTraits.Find(t => t.TraitEnum == traits[i]) != null)
            {
                return true;
            }
        }
        return false;
    }

    public void RecalculateMaxHP()
    {
        GetSubStat(CharacterEnums.CharacterSubStats.HP).MaxStat = CalculateBaseHp();
    }
    /// <summary>
    /// Max HP is CON*70 + STR*12 from calculated stats, so CON 5 and STR 4 give 398.
    /// RecalculateMaxHP sets only the maximum, not current HP.
    /// </summary>
    protected int CalculateBaseHp()
    {
        return Mathf.RoundToInt(GetCurrentCoreStat(CharacterEnums.CharacterStats.CON) * 70 + GetCurrentCoreStat(CharacterEnums.CharacterStats.STR) * 12);
    }

    public void AddTrait(CharacterTrait trait)
    {
        AddTrait(trait, -1);
    }
    /// <summary>
    /// Skipped entirely if any conflicting trait is present. A daysToLast of -1 makes the trait
    /// permanent; otherwise its expiry day is today plus daysToLast. Nothing here stops the same
    /// trait from being added twice.
    /// </summary>
    public void AddTrait(CharacterTrait trait, int daysToLast)
    {
        List<CharacterTrait> conflictingTraits = CharacterTraitObject.GetConflictingTraits(trait);
        if (!HasTraits(conflictingTraits))
        {
            CharacterTraitObject traitObj = new CharacterTraitObject();
            traitObj.TraitEnum = trait;
            if (daysToLast == -1)
            {
                traitObj.ExpireDate = -1;
            }
            else
            {
                traitObj.ExpireDate = WorldInfo.Instance.CurrentDaySinceStartOfTime + daysToLast;
            }

            mTraits.Add(traitObj);
        }

    }


    public void RemoveTrait(CharacterTraitObject trait)
    {
        mTraits.Remove(trait);
    }

    public void RemoveTrait(CharacterTrait trait)
    {
        mTraits.RemoveAll(t => t.TraitEnum == trait);
    }
    #endregion

    public void AddFatigue(int daysFatigue)
    {
        FatigueDays += daysFatigue;
    }

    #region Save/Load
    /// <summary>
    /// LoadData reads values back purely by position, so the write order here must match it
    /// exactly. Empty equipment slots are written as empty strings, and each list as a count
    /// followed by its entries.
    /// </summary>
    public void SaveData(ES2Writer writer)
    {
        writer.Write(UNIQUE_ID.ToString());
        CharacterInfo.SaveData(writer);
        writer.Write(Loyalty);
        writer.Write(CurrentTemperment);
        writer.Write(mCurrentLevel);
        writer.Write(mXP);
        writer.Write(TotalDamageDealt);
        writer.Write(TotalKills);
        writer.Write(ArmorItem == null ? string.Empty : ArmorItem.uniqueID.ToString());
        writer.Write(WeaponItem == null ? string.Empty : WeaponItem.uniqueID.ToString());
        writer.Write(ArtifactItem == null ? string.Empty : ArtifactItem.uniqueID.ToString());
        writer.Write(HeadItem == null ? string.Empty : HeadItem.uniqueID.ToString());
        writer.Write(mRelationships.Count);
        foreach (var kv in mRelationships)
        {
            kv.Value.SaveData(writer);
        }
        writer.Write(Archetype);

        writer.Write(LastDayOfMission);
        writer.Write(NextCheckForRetirementDay);
        writer.Write(NextCheckForDeathDay);
        writer.Write(ShowViolentDeath);
        writer.Write(CurrentSalary);
        writer.Write(MainDamageType);
        writer.Write(IsBandaged);
        writer.Write(IsRetired);

        writer.Write(TotalBleedOutPips);
        // The backing fields are written directly, including movement values that the properties
        // would report as zero while restrained or taunted.
        writer.Write(mCurrentBleedPips);
        writer.Write(mMovementPoints);
        writer.Write(mSprintPoints);
        writer.Write(InjuryPoints);
        writer.Write(CurrentLocation);
        writer.Write(DayJoinedGuild);
        writer.Write(NumMissions);
        writer.Write(CurrentPaletteIndex);
        writer.Write(IsDead);
        writer.Write(mTraits.Count);
        foreach (CharacterTraitObject trait in mTraits)
        {
            writer.Write(trait.ExpireDate);
            writer.Write(trait.TraitEnum);
        }

        writer.Write(mCoreStats.Count);
        foreach (var item in mCoreStats)
        {
            item.SaveData(writer);
        }

        writer.Write(mSubStats.Count);
        foreach (var item in mSubStats)
        {
            item.SaveData(writer);
        }

        writer.Write(mInjuryList.Count);
        foreach (var injury in mInjuryList)
        {
            injury.SaveData(writer);
        }
    }

    /// <summary>
    /// Reads in the order SaveData writes. CharacterInfo must already exist, and the stat lists
    /// built by the constructor must hold at least as many entries as were saved. Setting UNIQUE_ID
    /// re-registers the character with RealmSimManager. Relationships and injuries are added to any
    /// already present.
    /// </summary>
    public void LoadData(ES2Reader reader)
    {
        UNIQUE_ID = new ShortGuid(reader.Read<string>());
        CharacterInfo.LoadData(reader);
        Loyalty = reader.Read<float>();
        CurrentTemperment = reader.Read<Temperment>();
        mCurrentLevel = reader.Read<int>();
        mXP = reader.Read<int>();
        TotalDamageDealt = reader.Read<int>();
        TotalKills = reader.Read<int>();
        mArmorItem = GuildManager.Instance.ItemDataBase.getItemByID(reader.Read<string>());
        mWeaponItem = GuildManager.Instance.ItemDataBase.getItemByID(reader.Read<string>());
        mArtifactItem = GuildManager.Instance.ItemDataBase.getItemByID(reader.Read<string>());
        mHeadItem = GuildManager.Instance.ItemDataBase.getItemByID(reader.Read<string>());
        int numRels = reader.Read<int>();
        for (int i = 0; i < numRels; i++)
        {
            // The relationship reads its own key from the stream and is stored under that id.
            PlayerRelationship rel = new PlayerRelationship(null, null);
            ShortGuid id = rel.LoadData(reader);
            mRelationships[id] = rel;
        }
        Archetype = reader.Read<ClassArchetype>();

        LastDayOfMission = reader.Read<int>();
        NextCheckForRetirementDay = reader.Read<int>();
        NextCheckForDeathDay = reader.Read<int>();

        ShowViolentDeath = reader.Read<bool>();
        CurrentSalary = reader.Read<int>();
        MainDamageType = reader.Read<ResistType>();

        IsBandaged = reader.Read<bool>();
        IsRetired = reader.Read<bool>();

        TotalBleedOutPips = reader.Read<int>();
        mCurrentBleedPips = reader.Read<int>();
        mMovementPoints = reader.Read<int>();
        mSprintPoints = reader.Read<int>();
        InjuryPoints = reader.Read<int>();
        CurrentLocation = reader.Read<PlayerLocation>();
        DayJoinedGuild = reader.Read<int>();

        NumMissions = reader.Read<int>();
        CurrentPaletteIndex = reader.Read<int>();
        IsDead = reader.Read<bool>();

        int numTraits = reader.Read<int>();
        mTraits = new List<CharacterTraitObject>();
        for (int i = 0; i < numTraits; i++)
        {
            CharacterTraitObject trait = new CharacterTraitObject();
            trait.ExpireDate = reader.Read<int>();
            trait.TraitEnum = reader.Read<CharacterTrait>();
            mTraits.Add(trait);
        }

        int numCoreStats = reader.Read<int>();
        for (int i = 0; i < numCoreStats; i++)
        {
            mCoreStats[i].LoadData(reader);
        }

        int numSubStats = reader.Read<int>();
        for (int i = 0; i < numSubStats; i++)
        {
            mSubStats[i].LoadData(reader);
        }

        int numInjuries = reader.Read<int>();
        for (int i = 0; i < numInjuries; i++)
        {
            // Each injury record starts with its location and tier. These look up the base injury
            // before the tier object reads the rest of its data.
            BodyPartLocationEnum type = reader.Read<BodyPartLocationEnum>();
            int injuryTier = reader.Read<int>();
            BodyPartInjuryTierJsonObject obj = InjuriesManager.Instance.GetInjuryByTierOffset(type, injuryTier, 0);
            BodyPartInjuryTier tier = new BodyPartInjuryTier(obj);
            tier.LoadData(reader);
            mInjuries[type] = tier;
            mInjuryList.Add(tier);
        }

    }

    #endregion
}
