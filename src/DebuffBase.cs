/*
 * A negative status effect layered on BuffBase. It adds an attack-disabled flag, an optional end
 * callback and an icon class name. A static factory builds concrete debuffs from a resist type,
 * and a lookup maps resist types to icon keys. On shutdown it tells the callback whether the
 * debuff ran its full length, then hands off to the base shutdown.
 */
using System;
using CharacterEnums;
using UnityEngine;

public class DebuffBase : BuffBase
{
    public delegate void OnDebuffEnd(bool lastedTillEnd, DebuffBase debuff);

    /// <summary>
    /// Starts false in the full constructor; only subclasses can change it.
    /// </summary>
    public bool AttackDisabled { get; protected set; }

    public OnDebuffEnd FinishedCallback;
    public string IconClassName;

    /// <summary>
    /// Leaves the character and other base state unset, so it logs a warning as a reminder.
    /// </summary>
    public DebuffBase()
    {
        Debug.LogWarning("We made a debuff but didn't assign a character in the constructor");
    }

    public DebuffBase(BaseClass character, BaseClass secondaryCharacter, int roundsTolast, ResistType type) 
        : base(character, secondaryCharacter, roundsTolast, type)
    {
        AttackDisabled = false;
    }

    /// <summary>
    /// Only SLOW yields a debuff (a DebuffSlow); every other resist type returns null, so callers
    /// must check the result.
    /// </summary>
    public static DebuffBase GetNewDebuffByType(ResistType type, BaseClass target, BaseClass secondaryCharacter, int numRounds)
    {
        switch (type)
        {
            case ResistType.SLOW:
                return new DebuffSlow(target, secondaryCharacter, numRounds);
            default:
                break;
        }
        return null;
    }

    /// <summary>
    /// Maps a resist type to an icon key. EARTH gives "natureIcon" and RESTRAIN gives "rootIcon".
    /// SPIRIT and any unlisted type give an empty string.
    /// </summary>
    public string GetBuffArtLocString(ResistType resist)
    {
        string data = string.Empty;

        switch (resist)
        {
            case ResistType.BLEED:
                data = "bleedIcon";
                break;
            case ResistType.BLIND:
                data = "blindIcon";
                break;
            case ResistType.BURN:
                data = "burnIcon";
                break;
            case ResistType.CHARM:
                data = "charmIcon";
                break;
            case ResistType.CRUSHING:
                data = "crushingIcon";
                break;
            case ResistType.DARK:
                data = "darkIcon";
                break;
            case ResistType.FEAR:
                data = "fearIcon";
                break;
            case ResistType.FIRE:
                data = "fireIcon";
                break;
            case ResistType.FORCE:
                data = "forceIcon";
                break;
            case ResistType.FROST:
                data = "frostIcon";
                break;
            case ResistType.HOLY:
                data = "holyIcon";
                break;
            case ResistType.LIGHTNING:
                data = "lightningIcon";
                break;
            case ResistType.EARTH:
                data = "natureIcon";
                break;
            case ResistType.PIERCING:
                data = "piercingIcon";
                break;
            case ResistType.POISON:
                data = "poisonIcon";
                break;
            case ResistType.RESTRAIN:
                data = "rootIcon";
                break;
            case ResistType.SILENCE:
                data = "silenceIcon";
                break;
            case ResistType.SLASHING:
                data = "slashingIcon";
                break;
            case ResistType.SLEEP:
                data = "sleepIcon";
                break;
            case ResistType.SPIRIT:
                data = string.Empty;
                break;
            case ResistType.STUN:
                data = "stunIcon";
                break;
            case ResistType.TAUNT:
                data = "tauntIcon";
                break;
            case ResistType.DECAY:
                data = "decayIcon";
                break;
            default:
                break;
        }

        return data;
    }

    public override void Shutdown()
    {
        if (FinishedCallback != null)
        {
            // The flag is CurrentRound >= RoundsToLast. For example, with RoundsToLast 3, shutting
            // down at round 2 reports false, and at round 3 reports true. The callback runs before
            // base.Shutdown.
            FinishedCallback(CurrentRound >= RoundsToLast, this);
        }

        base.Shutdown();
    }

    public override void AddStatusText()
    {
        // Posts this debuff's name and resist type on its character, tagged as a negative effect.
        mCharacter.AddStatusText(mName, StatusEffectType.NEGATIVE, Type);
    }
}
