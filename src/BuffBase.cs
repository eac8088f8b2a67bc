/*
 * Defines the buff family. BuffBase ties a timed attribute modifier to a character, tags it with a
 * ResistType and can parent a visual effect object to the character's head; Shutdown tears that
 * effect and its stats-panel entry down. Some subclasses add StatMods in their constructors and
 * remove the same StatMod objects in Shutdown before calling base.Shutdown. Others hook
 * EventManager events that they unhook on Shutdown. Most pass 9999 as the buff's own round count,
 * while DamageBooster and OnDamageMod pass roundsToLast and carry data that other combat code
 * reads.
 */
using CharacterEnums;
using System;
using UnityEngine;

public class BuffBase : TempAttributeModBase
{
    public static string RESOURCE_STATUS_FOLDER = "Art/UI/Combat/StatusIcons/";

    /// <summary>
    /// Passes no character to the base and skips AddStatusText; the warning is logged on every such
    /// construction.
    /// </summary>
    public BuffBase()
    {
        Debug.LogWarning("We made a buff but didn't assign a character in the constructor");
    }


    public BuffBase(BaseClass character, BaseClass secondaryCharacter, int roundsTolast, ResistType type)
        : base(character, secondaryCharacter, roundsTolast)
    {
        // Type defaults to NONE. BuffOvershield is the one subclass here that passes a different
        // value, OVERSHIELD, which it later hands to RemoveBuffByType.
        Type = type;

        AddStatusText();
    }

    /// <summary>
    /// Does nothing here, and none of the buffs below override it.
    /// </summary>
    public virtual void Replace(BuffBase buff)
    {
    }

    public override void Shutdown()
    {
        // Only the effect object is destroyed here; a subclass that built one needs no extra step
        // of its own to clear it.
        if (ConditionEffectOnPlayer != null)
        {
            UnityEngine.Object.Destroy(ConditionEffectOnPlayer);
        }

        // The stats-panel entry is removed before base.Shutdown runs; a character without a stats
        // UI is skipped.
        if (mCharacter != null)
        {
            PlayerStatsUI statsUI = CombatEngineTIO.Instance.GetPlayerStatsUI(mCharacter);
            if (statsUI != null)
            {
                statsUI.RemoveBuffDebuff(this);
            }
        }

        base.Shutdown();
    }

    public virtual void AddStatusText()
    {
        mCharacter.AddStatusText(mName);
    }

    /// <summary>
    /// Set by subclasses that show a lasting effect on the character and null for the others, which
    /// is why Shutdown checks it.
    /// </summary>
    public GameObject ConditionEffectOnPlayer;
    /// <summary>
    /// Kept so BuffOvershield can reload the same prefab when it rebuilds the effect after a hit.
    /// </summary>
    protected string ConditionEffectOnPlayerToLoadLoc = string.Empty;
    public ResistType Type = ResistType.NONE;
}

public class BuffBattleInstinct : BuffBase
{
    private StatMod mod;
    private StatMod mod2;
    private StatMod mod3;

    public BuffBattleInstinct(BaseClass character, BaseClass secondaryCharacter, int roundsToLast)
        : base(character, secondaryCharacter, 9999, ResistType.NONE)
    {
        mName = "Battle Instinct";
        mDescription = "Attack Power, Evasion, and Defense increased by 50%.";
        mResourceIcon = "genericBuff";

        // The StatMod runs for roundsToLast while the buff itself was given 9999 rounds. The 1.5
        // factor lines up with the description's 50% increase.
        mod = new StatMod(roundsToLast, 0, 1.5f);
        character.AddSubStatMod(CharacterSubStats.DEF, mod);
        mod2 = new StatMod(roundsToLast, 0, 1.5f);
        character.AddSubStatMod(CharacterSubStats.EVA, mod2);
        mod3 = new StatMod(roundsToLast, 0, 1.5f);
        character.AddSubStatMod(CharacterSubStats.ATK, mod3);

    }

    /// <summary>
    /// Removes the exact StatMod objects added in the constructor, so the fields must keep those
    /// references.
    /// </summary>
    public override void Shutdown()
    {
        mCharacter.RemoveSubStatMod(CharacterSubStats.DEF, mod);
        mCharacter.RemoveSubStatMod(CharacterSubStats.EVA, mod2);
        mCharacter.RemoveSubStatMod(CharacterSubStats.ATK, mod3);
        base.Shutdown();
    }
}

public class BuffDefense : BuffBase
{
    private StatMod mod;

    public BuffDefense(BaseClass character,  BaseClass secondaryCharacter,int roundsToLast, float val)
        : base(character, secondaryCharacter, 9999, ResistType.NONE)
    {
        mResourcePrefab = "BuffIcon";

        mName = "Defense Buff";
        mDescription = "Increased Defense";

        mod = new StatMod(roundsToLast, 0, .2f);

        // The same mod reference is removed in Shutdown.
        character.AddSubStatMod(CharacterSubStats.DEF, mod);
    }

    public override void Shutdown()
    {
        mCharacter.RemoveSubStatMod(CharacterSubStats.DEF, mod);
        base.Shutdown();
    }
}

public class BuffGuard : BuffBase
{
    public BuffGuard(BaseClass character, BaseClass secondaryCharacter, int roundsToLast, string description) : base (character, secondaryCharacter, 9999, ResistType.NONE)
    {
        mResourceIcon = "guarding";
        mName = "Guard";
        mDescription = "Defense and Evasion increased by by 25%.";

        ConditionEffectOnPlayerToLoadLoc = "Prefabs/Combat/SpriteEffects/ConditionEffects/Guard/Guard.prefab";
        ConditionEffectOnPlayer = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset(ConditionEffectOnPlayerToLoadLoc), Vector3.zero, Quaternion.identity);
        ConditionEffectOnPlayer.transform.SetParent(character.StageObject.GetHeadOfCharacter(), false);

        // Subscribing makes the buff end at the start of its owner's next turn rather than by
        // round count.
        EventManager.Instance.OnStartCombatTurnEvent += Instance_OnStartCombatTurnEvent;
    }

    private void Instance_OnStartCombatTurnEvent(BaseClass user)
    {
        // The event fires on every unit's turn, so only the owner's turn removes the buff.
        if (user == mCharacter)
        {
            mCharacter.RemoveBuff(this);
        }
    }

    public override void Shutdown()
    {
        // Unsubscribing here stops the handler from running again after the buff is gone.
        EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent;
        base.Shutdown();
    }
}

public class BuffOvershield : BuffBase
{
    private StatMod mod;
    /// <summary>
    /// Remaining absorb pool, starting at val and lowered by each hit on the owner.
    /// </summary>
    public float TempHp;

    public BuffOvershield(BaseClass character, BaseClass secondaryCharacter, int roundsToLast, float val)
        : base(character, secondaryCharacter, 9999, ResistType.OVERSHIELD)
    {
        mResourceIcon = "damageShield";
        mName = "Overshield";
        mDescription = "A temporary shield which can absorb " + val + " damage.";

        ConditionEffectOnPlayerToLoadLoc = "Prefabs/Combat/SpriteEffects/ConditionEffects/Overshield/Overshield.prefab";
        ConditionEffectOnPlayer = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset(ConditionEffectOnPlayerToLoadLoc), Vector3.zero, Quaternion.identity);
        ConditionEffectOnPlayer.transform.SetParent(character.StageObject.GetHeadOfCharacter(), false);

        TempHp = val;

        // Every damage check passes through this handler, which filters to the owner.
        EventManager.Instance.OnBaseClassCheckForOvershield += Instance_OnBaseClassCheckForOvershield;
    }

    private void Instance_OnBaseClassCheckForOvershield(BaseClass characterThatTookDamage, BaseSkill attack, float dmgAmount)
    {
        if (characterThatTookDamage == mCharacter)
        {
            float oldTempHP = TempHp;
            // Example: a 10-point shield hit for 4 leaves 6 and adds 4 to OvershieldMitigated. Hit
            // for 15, it drops to -5, is removed and adds 10.
            TempHp -= dmgAmount;

            if (TempHp <= 0)
            {
                characterThatTookDamage.RemoveBuffByType(ResistType.OVERSHIELD);

                // Adds the pool as it stood before the hit, so damage beyond the shield is not
                // counted as mitigated.
                BaseClass.OvershieldMitigated += oldTempHP;
            }
            else
            {
                // The description switches from the starting total to the amount left.
                mDescription = "Pool of temporary HP. " + TempHp + " remaining";

                if (ConditionEffectOnPlayer != null)
                {
                    UnityEngine.Object.Destroy(ConditionEffectOnPlayer);
                }

                // The effect object is destroyed and rebuilt from the stored path on each absorbed
                // hit.
                ConditionEffectOnPlayer = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset(ConditionEffectOnPlayerToLoadLoc), Vector3.zero, Quaternion.identity);
                ConditionEffectOnPlayer.transform.SetParent(mCharacter.StageObject.GetHeadOfCharacter(), false);

                BaseClass.OvershieldMitigated += dmgAmount;
            }
        }
    }

    public override void Shutdown()
    {
        // Unhooking keeps the handler from running for later damage.
        EventManager.Instance.OnBaseClassCheckForOvershield -= Instance_OnBaseClassCheckForOvershield;
        base.Shutdown();
    }
}

public class BuffSoulFragment : BuffBase
{
    public BuffSoulFragment(BaseClass character, BaseClass secondaryCharacter, int roundsToLast) : base(character, secondaryCharacter, 9999, ResistType.NONE)
    {
        // Sets only an icon prefab, a name and a description; it holds no state and hooks no
        // events.
        mResourcePrefab = "SoulFragment";

        mName = "Soul Fragment";
        mDescription = "Receive 1 soul fragment when dealing damage. Consume soul fragments to unleash devastating magic.";
    }
}

public class BuffWait : BuffBase
{
    public BuffWait(BaseClass character, BaseClass secondaryCharacter, int roundsToLast) : base(character, secondaryCharacter, 9999, ResistType.NONE)
    {
        mResourceIcon = "waiting";
        mName = "Wait";
        mDescription = "This character has delayed their turn for this round.";

        ConditionEffectOnPlayerToLoadLoc = "Prefabs/Combat/SpriteEffects/ConditionEffects/PassTurn/PassTurn.prefab";
        ConditionEffectOnPlayer = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset(ConditionEffectOnPlayerToLoadLoc), Vector3.zero, Quaternion.identity);
        ConditionEffectOnPlayer.transform.SetParent(character.StageObject.GetHeadOfCharacter(), false);

        // Same pattern as BuffGuard: the wait ends when the owner's next turn starts.
        EventManager.Instance.OnStartCombatTurnEvent += Instance_OnStartCombatTurnEvent;
    }

    private void Instance_OnStartCombatTurnEvent(BaseClass user)
    {
        if (user == mCharacter)
        {
            mCharacter.RemoveBuff(this);
        }
    }

    public override void Shutdown()
    {
        EventManager.Instance.OnStartCombatTurnEvent -= Instance_OnStartCombatTurnEvent;
        base.Shutdown();
    }
}

public class DamageBooster : BuffBase
{
    public string ProcAnimPrefab { get; private set; }

    private DamageType mDmgType;
    public DamageType DmgType {
        get {
            return mDmgType;
        }
    }

    protected float mDmgBoostPercent;

    public float DmgBoostPercent { get { return mDmgBoostPercent; } }

    /// <summary>
    /// Unlike the other buffs, roundsToLast goes to the base, so this buff's own round count is the
    /// caller's.
    /// </summary>
    public DamageBooster(BaseClass character, BaseClass secondaryCharacter, int roundsToLast, float dmgBoost, DamageType type, string procPrefab)
        : base(character, secondaryCharacter, roundsToLast, ResistType.NONE)
    {
        ProcAnimPrefab = procPrefab;

        mDmgType = type;
        mDmgBoostPercent = dmgBoost;
        // dmgBoost is a fraction: 0.25 with SLASHING reads as "Increased SLASHING Damage by 25%".
        mDescription = "Increased " + DmgType.ToString() + " Damage by " + mDmgBoostPercent * 100 + "%";
    }

    public override bool ProcessNextTurn(BaseClass character)
    {
        // Each processed turn with a prefab path spawns the proc animation on the owner's stage
        // object before the base handles the turn.
        if (ProcAnimPrefab != string.Empty)
        {
            GameObject proc = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset(ProcAnimPrefab), Vector3.zero, Quaternion.identity);
            proc.transform.SetParent(mCharacter.StageObject.transform, false);
        }

        // Returns the base result unchanged, so the boost's lifetime is decided there.
        return base.ProcessNextTurn(character);
    }
}

public class OnDamageMod : BuffBase
{

    private bool mCritOnly;
    public bool CritOnly {
        get {
            return mCritOnly;
        }
    }

    public string ProcAnimPrefab { get; private set; }

    private OnDamageModTypes mDamageModType;
    public OnDamageModTypes DamageModType {
        get {
            return mDamageModType;
        }
    }

    /// <summary>
    /// The default of 1 is always replaced by the constructor argument.
    /// </summary>
    private int mNumRoundTriggeredEffectLasts = 1;
    public int NumRoundTriggeredEffectLasts { get { return mNumRoundTriggeredEffectLasts; } }

    public OnDamageMod(BaseClass character, BaseClass secondaryCharacter, int roundsToLast, bool critOnly, OnDamageModTypes modType, int numRoundTriggeredEffectLasts, string procAnimationPrefab)
        : base(character, secondaryCharacter, roundsToLast, ResistType.NONE)
    {
        mResourceIcon = "genericBuff";
        mDamageModType = modType;
        mCritOnly = critOnly;

        mNumRoundTriggeredEffectLasts = numRoundTriggeredEffectLasts;

        ProcAnimPrefab = procAnimationPrefab;
    }

    public void TriggerDamageMod(BaseClass character, bool didWeCrit)
    {
        // A crit-only mod ignores non-critical hits entirely, including the proc animation.
        if (CritOnly && !didWeCrit)
        {
            return;
        }

        if (ProcAnimPrefab != string.Empty)
        {
            GameObject proc = UnityEngine.Object.Instantiate(Loader.Instance.LoadAsset(ProcAnimPrefab), Vector3.zero, Quaternion.identity);
            // The animation goes on the character passed in, not on the buff's owner.
            proc.transform.SetParent(character.StageObject.transform, false);
        }

        switch (DamageModType)
        {
            // BURN is the only mod type handled; any other type does nothing beyond the animation.
            case OnDamageModTypes.BURN:
                // The burn lasts NumRoundTriggeredEffectLasts rounds and carries this buff's
                // secondary character.
                DebuffBurn burnDebuff = new DebuffBurn(character, mSecondaryCharacter, NumRoundTriggeredEffectLasts);
                Debug.Log("TODO! We added a debuff and labeled it as a melee debuff but it might have come from a magical attack! In the TriggerDamageMod we need to add what the ability was that was used so we know if it was melee or magical!");
                character.AddDebuff(burnDebuff);
                break;

            default:
                break;
        }
    }
}
