/*
 * Tracks one character's one-way affection toward another. The scoring constructor builds a
 * starting value from shared and clashing personality traits, Insanity, culture and religion, then
 * clamps it to -50..50. The three-argument constructor takes a stored value directly. Us and Them
 * resolve lazily by id through GuildManager, which is how a relationship restored by LoadData
 * finds its characters. Status maps the affection number to a RelationshipStatus band.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerRelationship {
    private BaseClass mUs;
    private BaseClass mThem;
    private ShortGuid UsGuid;
    private ShortGuid ThemGuid;
    private int mAffection;

    public PlayerRelationship(BaseClass us, BaseClass them) {
        // With a null character nothing is set, so affection stays 0 and Status reads NEUTRAL.
        if (us == null || them == null) {
            return;
        }

        Us = us;
        Them = them;
        UsGuid = us.UNIQUE_ID;
        ThemGuid = them.UNIQUE_ID;

        int startingAffection = 0;

        //+5 for each of our traits that they share, -5 for each of our traits that oppose their personalities
        List<CharacterTrait> usTraits = us.GetPersonalityTraits();
        List<CharacterTrait> themTraits = them.GetPersonalityTraits();

        // Scoring runs from our side only, so A toward B can differ from B toward A. The clash
        // check runs only for traits that are not shared. Example: we are Honorable and Thrifty,
        // they are Treacherous and Thrifty. Thrifty gives +5 and Honorable gives -5, for a net 0.
        for (int i = 0; i < usTraits.Count; ++i) {
            if (themTraits.Contains(usTraits[i])) {
                startingAffection += 5;
            } else {
                //check for conflicting traits
                List<CharacterTrait> conflicts = CharacterTraitObject.GetConflictingTraits(usTraits[i]);
                if (themTraits.Any(trait => conflicts.Contains(trait))) {
                    startingAffection -= 5;
                }
            }
        }

        //Insanity
        if (usTraits.Contains(CharacterTrait.Insane)) {
            // Two insane characters get +50, which on its own reaches the clamp ceiling.
            if (themTraits.Contains(CharacterTrait.Insane)) {
                startingAffection += 50;
            } else {
                // Integer Random.Range excludes its upper bound, so this adds a value from -20 to
                // 19.
                startingAffection += UnityEngine.Random.Range(-20, 20);
            }
        }

        //different cultures = -1 with each other, same = +5
        startingAffection += Us.CharacterInfo.CultureName == Them.CharacterInfo.CultureName ? 5 : -1;

        // Only Regular, Pious and Fanatic devotion change affection; any other level adds nothing.
        bool ReligionMatches = Us.CharacterInfo.ReligionName == Them.CharacterInfo.Religion.ReligionName;
        // Only our devotion level counts; their devotion makes no difference.
        switch (Us.CharacterInfo.Religion.DevotionToReligion) {
            case ReligiousDevotionStatus.Regular:
                startingAffection += ReligionMatches ? 5 : -1;
                break;
            case ReligiousDevotionStatus.Pious:
                startingAffection += ReligionMatches ? 15 : -10;
                break;
            case ReligiousDevotionStatus.Fanatic:
                startingAffection += ReligionMatches ? 15 : -30;
                break;
        }

        // Clamped to -50..50. Two shared traits (+10), the same culture (+5) and matching Pious
        // devotion (+15) give 30, which is FRIENDS.
        mAffection = Mathf.Min(50, Mathf.Max(-50, startingAffection));
    }

    /// <summary>
    /// Skips scoring and clamping, so value is stored as given. UsGuid and ThemGuid stay unset.
    /// </summary>
    public PlayerRelationship(BaseClass us, BaseClass them, int value) {
        Us = us;
        Them = them;
        mAffection = value; 
    }

    /// <summary>
    /// Returns the cached character. If it is null, it looks up the one matching UsGuid and caches
    /// it.
    /// </summary>
    public BaseClass Us {
        get {
            if (mUs == null) {
                mUs = GuildManager.Instance.GetCharacterById(UsGuid);
            }
            return mUs;
        }
        private set {
            mUs = value;
        }
    }

    public BaseClass Them {
        get {
            if (mThem == null) {
                mThem = GuildManager.Instance.GetCharacterById(ThemGuid);
            }
            return mThem;
        }
        private set {
            mThem = value;
        }
    }

    public int Affection {
        get {
            return mAffection;
        }
    }

    /// <summary>
    /// Bands: below -11 is ENEMIES, -11 to 10 is NEUTRAL, 11 to 35 is FRIENDS, 36 to 50 is
    /// GREAT_FRIENDS, and 51 or more is LOVERS. The scoring constructor clamps at 50, so LOVERS is
    /// reached only through ChangeRelationship or the value constructor.
    /// </summary>
    public RelationshipStatus Status {
        get {
            if (mAffection < -11) {
                return RelationshipStatus.ENEMIES;
            } else if (mAffection < 11) {
                return RelationshipStatus.NEUTRAL;
            } else if (mAffection < 36) {
                return RelationshipStatus.FRIENDS;
            } else if (mAffection < 51) {
                return RelationshipStatus.GREAT_FRIENDS;
            } else {
                return RelationshipStatus.LOVERS;
            }
        }
    }

    /// <summary>
    /// Each of the two listed events adds 1, with no upper clamp. Any other event changes nothing.
    /// </summary>
    public void ChangeRelationship(RelationshipAlteringEvent relationshipEvent) {
        switch (relationshipEvent) {
            case RelationshipAlteringEvent.PLAYER_KNOCKED_OUT:
            case RelationshipAlteringEvent.ENTERING_DUNGEON_TOGETHER:
                ++mAffection;
                break;
        }
    }

    /// <summary>
    /// Writes two id strings and then affection, in the same order LoadData reads them.
    /// </summary>
    public void SaveData(ES2Writer writer) {
        writer.Write(Us.UNIQUE_ID.ToString());
        writer.Write(Them.UNIQUE_ID.ToString());
        writer.Write(mAffection);
    }

    /// <summary>
    /// Restores the ids and affection only. The character references stay null until Us or Them
    /// first looks them up.
    /// </summary>
    public ShortGuid LoadData(ES2Reader reader) {
        UsGuid = new ShortGuid(reader.Read<string>());
        ThemGuid = new ShortGuid(reader.Read<string>());
        mAffection = reader.Read<int>();
        return ThemGuid;
    }
}
