/*
 * Base class for a combat ability: it holds targeting flags, damage parameters and per-turn
 * cooldown state, and subclasses override hooks such as DealDamage and GetTargettedCells. DoSkill
 * records the user, target unit and target cell in mLastUser, mLastTarget and mLastCellTargetted,
 * charges focus and may pre-roll a crit. Later hit resolution reads those same fields through
 * CheckForBlockOrDodge, _CheckForCrit and GetDamageAmount, and CheckIfDone closes the action.
 * Targeting runs GetTargettableCells or GetTargettedCells and then RemoveInvalidCellsBaseOnSkill,
 * while OnCellHighlight and OnCellMouseOver mark cells and outline units for the player. The
 * static free-attack flag is shared by every skill and changes how DoSkill, crit rolls and
 * CheckIfDone behave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// DealDamage is empty here, so a subclass deals no damage unless it overrides DealDamage or calls
/// helpers such as DoAttackAdjacentCells.
/// </summary>
public class BaseSkill
{
    // Static fields

    /// <summary>
    ///     Is set to true when a free attack (attack of opportunity) is in the process of being resolved
    /// </summary>
    public static bool ATTACK_OF_OPPORTUNITY_IN_PROGRESS = false;

    /// <summary>
    ///     Holds the values the game should display as the cost of a specific skill
    ///     <see cref="FocusCostIndex"/>
    /// </summary>
    public static int[] FocusCostAmount = new int[]
    {
        0, 2, 4, 6, 8, 10
    };
    /// <summary>
    /// ResourceSkillIcon returns this while IsLocked is true. GetIconSprite reads
    /// mResourceSkillIcon directly, so locking does not change the sprite it returns.
    /// </summary>
    protected static string LOCKED_RESOURCE_ICON = "lockedAbility"; //resource name of what to display

    public bool HandleTargetTakingDamageSoundOverride; //if this is true, CharacterStageObject.PlayHitSound will not be called when damage is being dealt to the target

    /// <summary>
    /// Played by PlayHitLandedSound at most once until PlayedHitLandedYet is reset. ExtraSound
    /// below is played unconditionally by PlayExtraSound.
    /// </summary>
    public FModEvents OnHitLandedSound = FModEvents.Count;
    public FModEvents ExtraSound = FModEvents.Count;
    /// <summary>
    /// Filled lazily from Name on the first IdName read. While Name is still empty it stays empty
    /// and is re-checked on every read.
    /// </summary>
    private string mIdName = string.Empty;
    /// <summary>
    /// Set by CheckForBlockOrDodge after each roll and cleared by StartOfTurn.
    /// </summary>
    public bool LastAttackHit { get; set; }
    public bool PreventMovement { get; set; }
    /// <summary>
    /// Cleared at every StartOfTurn.
    /// </summary>
    public bool PreventMovementTemp { get; set; }
    public bool IsMovementTypeAbility { get; protected set; }
    private bool HasValidTargets { get; set; }
    public bool IsLocked { get; set; }
    public LineOfSightType RequiresLineOfSight { get; protected set; }
    /// <summary>
    /// Reset to false by DoSkill and at the end of every CheckForBlockOrDodge, and set to true by
    /// PlayHitLandedSound.
    /// </summary>
    public bool PlayedHitLandedYet { get; protected set; }
    protected bool mCanOnlyTargetEmptyCell;
    public bool CanWeCrit { get; set; }
    public bool CanWePreRollCrit { get; set; }
    /// <summary>
    /// DoSkill writes this when it pre-rolls. _CheckForCrit returns it instead of rolling when
    /// CanWePreRollCrit is set, and PlaySoundsAndCameraMovements skips its camera pan while it is
    /// true.
    /// </summary>
    private bool mDidWeCritThisAction; //don't use this, use CanWePreRollCrit unless you are overriding _DoCritCalculationLogic
    public DamageType DamageType { get { return mDamageType; } }
    /// <summary>
    /// DoSkill copies this into RoundsTillUsable, which StartOfTurn then counts down.
    /// </summary>
    public int CooldownRounds
    {
        get { return mCooldownRounds; }
        set { mCooldownRounds = value; }
    }
    /// <summary>
    /// Returns mLastUser. The constructor sets it, and StartOfTurn and DoSkill overwrite it.
    /// </summary>
    public BaseClass Caster { get { return mLastUser; } }
    public Cell LastCellTargeted { get { return mLastCellTargetted; } }
    public BaseSkill.AiTargetTestCallbackDelegate AiTargetTestCallback;
    public bool CanBeRedirected { get; protected set; }
    public bool OnSkillHoverShowAoe { get; protected set; }
    /// <summary>
    /// Raw cost only; GetFocusCost adds injury increases on top of it.
    /// </summary>
    protected int mFocusCost { get; set; } //leave this alone in favor of GetFocusCost()

    private CombatEngineTIO mCombatRef;
    protected CombatEngineTIO CombatEngineRef
    {
        get
        {
            // The tag lookup repeats on each read until a component is cached. Once cached, the
            // same reference is returned.
            if (mCombatRef == null)
            {
                mCombatRef = GameObject.FindGameObjectWithTag("Systems").GetComponent<CombatEngineTIO>();
            }
            return mCombatRef;
        }
    }

    protected DamageType mDamageType;
    public float BaseAccuracy { get; set; }
    protected float mDamageStrength;
    protected DamageType mSecondaryDamageType;
    protected int mKnockback;
    protected bool mDamageOnKnockbackCollision;
    protected int mStatEffect = -1;
    protected int mStatEffectNumRounds;
    protected int mNumRoundsToChangeHP;
    protected int mHPChangePerRound;
    protected int mCooldownRounds;
    /// <summary>
    /// DoSkill sets this to CooldownRounds and each StartOfTurn lowers it by one, down to 0; with a
    /// cooldown of 2 it reads 2, then 1, then 0 after two turns.
    /// </summary>
    public int RoundsTillUsable;
    protected int mMinRange;
    /// <summary>
    /// Reset to 1 at each StartOfTurn. CheckForBlockOrDodge sets it to 0 on a block or dodge, then
    /// adds each TakeDamageFromBlock injury amount, capped at 1; one injury of 0.3 leaves it at
    /// 0.3.
    /// </summary>
    public float NextDamageReducedByPercent = 1f;

    public bool ForUseOnAlly
    {
        get { return mForUseOnAlly; }
        // Setting this also overwrites CanTargetAlly. A later write to CanTargetAlly can make the
        // two differ.
        protected set
        {
            mForUseOnAlly = value;
            CanTargetAlly = value;
        }
    }
    public bool CanTargetAlly { get; set; }
    public bool CanTargetSelf { get; set; }
    public bool CanTargetEmptyCell { get; set; }
    public bool RequireEmptyCellBehind { get; protected set; }

    public string Name { get; set; }
    private string mDescription = string.Empty;
    public virtual string Description
    {
        // The template is re-expanded on every read: "[dmg]" becomes GetTooltipDamage and "[heal]"
        // becomes GetToolTipHealAmount. For example "Hits for [dmg]" with a computed 42 reads
        // "Hits for 42", or "Hits for N/A" when mDamageStrength is not positive.
        get
        {
            string dmg = GetTooltipDamage();
            string healAmt = GetToolTipHealAmount();
            string desc = mDescription.Replace("[dmg]", dmg).Replace("[heal]", healAmt);
            return desc;
        }
        set
        {
            mDescription = value;
        }
    }

    protected string mResourceSkillIcon = string.Empty;
    public string ResourceSkillIcon
    {
        get
        {
            if (IsLocked)
            {
                return LOCKED_RESOURCE_ICON;
            }
            return mResourceSkillIcon;
        }
    }
    /// <summary>
    /// Returns null for an empty icon name. Otherwise it looks up the art by that name.
    /// </summary>
    public Sprite GetIconSprite()
    {
        if(mResourceSkillIcon==string.Empty)
        {
            return null;
        }
        DynamicArt asset = DynamicDataManager.Instance.AbilityArt[mResourceSkillIcon];
        return asset.Art;
    }

    protected string mResourceSkillAnimation = string.Empty;
    protected int mRange = 1;
    public int ExtraRowsEffected { get; set; }
    public int ExtraColsEffected { get; set; }
    public bool IsAOE { get; set; }
    public float ExtraCellsEffectedFalloff { get; set; }
    /// <summary>
    /// Injury increases apply only when the base cost is above zero, so free skills stay free. Each
    /// FocusCostIncrease amount is truncated to int separately, and mLastUser is the injured
    /// character checked. A base of 4 with injuries 1.5 and 2.7 gives 4 + 1 + 2 = 7.
    /// </summary>
    public int GetFocusCost()
    {
        int amt = mFocusCost;
        if (mFocusCost > 0)
        {
            List<InjuryEffectReasonObject> injuryReasons = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[] { InjuryEffectEnum.FocusCostIncrease }, mLastUser);
            foreach (InjuryEffectReasonObject reasonObj in injuryReasons)
            {
                amt += (int)reasonObj.InjuryEffect.Amount;
            }
        }

        return amt;
    }

    private bool mForUseOnAlly;
    protected bool mDefaultTargetEnemy = true;
    protected bool IsDodgeOrBlockable = true;
    private bool mIsUsable = true;
    public string IdName
    {
        get
        {
            if (mIdName == string.Empty)
            {
                mIdName = this.Name;
            }
            return mIdName;
        }
        protected set
        {
            mIdName = value;
        }
    }

    /// <summary>
    /// Returns the flag last stored by SetUsable; it starts true.
    /// </summary>
    public bool GetIsUsable()
    {
        return mIsUsable;
    }
    public SkillToolTipInfo ToolTipInfo { get { return mToolTipInfo; } }

    protected SkillToolTipInfo mToolTipInfo = new SkillToolTipInfo();
    public CharacterEnums.CharacterStats StatXP { get; set; }
    public bool TargetEntireRow { get; set; }
    public bool TargetEntireCol { get; set; }
    public SkillTypeClassification CurrentSkillTypeClassification { get; set; }
    public SourceOfDamage DamageSource { get; set; }
    public string AnimationName { get { return mResourceSkillAnimation; } }
    public bool AnimationIsBool { get; set; }
    public bool CanOnlyTargetEmptyCell
    {
        get { return mCanOnlyTargetEmptyCell; }
        set { mCanOnlyTargetEmptyCell = value; }
    }
    public int Range { get { return mRange; } }
    public int MinRange
    {
        get { return mMinRange; }
        set { mMinRange = value; }
    }

    /// <summary>
    /// mLastUser, mLastTarget and mLastCellTargetted hold the state of the current action. They are
    /// written in DoSkill and read later by damage, effects and target filtering.
    /// </summary>
    protected BaseClass mLastUser;
    protected Unit mLastTarget;
    
    protected Cell mLastCellTargetted;
    public bool AnimationPaused;
    public bool AimDirectionChanged { get; set; }
    protected bool UseOnCellMouseOver { get; set; }
    public string ExtraToolTipInfo { get; set; }
    public bool CanBeDisabled { get; protected set; }
    public int MaxAttacksAtATime { get; protected set; }
    public bool IsCurrentlyChanneling { get; set; }
    /// <summary>
    /// Grows by 0.5 at every StartOfTurn and drops to 0 when DoSkill runs, so a skill left unused
    /// for three turns carries 1.5.
    /// </summary>
    public float DesireToUseBonus;

    /// <summary>
    /// GetBonusDamageFromDebuffs matches each name against the Name of the last target's debuffs
    /// and adds 30 per match. A name listed twice counts twice.
    /// </summary>
    public List<string> BonusDamageIfDebuffExists = new List<string>();

    // Public methods

    public BaseSkill(BaseClass character)
    {
        MaxAttacksAtATime = 1; //set it to X only when unit has X of this skill, otherwise an attack of opportunity might target a unit more than once, if it can use the skill twice as free attack
        IsCurrentlyChanneling = false;
        PreventMovement = false;
        CanBeDisabled = true;
        IsMovementTypeAbility = false;
        AnimationIsBool = false;
        ExtraColsEffected = 0;
        ExtraRowsEffected = 0;
        mCooldownRounds = 0;
        ExtraCellsEffectedFalloff = 0;
        BaseAccuracy = 1f;
        DamageSource = SourceOfDamage.MELEE;
        IsAOE = false;
        CanTargetSelf = false;
        CanTargetEmptyCell = false;
        CanBeRedirected = true;
        IsLocked = false;
        CanTargetAlly = false;
        // ForUseOnAlly runs after the CanTargetAlly line and writes CanTargetAlly again through
        // its setter.
        ForUseOnAlly = false;
        RequiresLineOfSight = LineOfSightType.LOS_REQUIRED;
        Name = string.Empty;
        // Setting the user here lets Caster, GetFocusCost and tooltips work before the first turn
        // or DoSkill.
        mLastUser = character;
        CanWeCrit = true;
        CanWePreRollCrit = true;
        RequireEmptyCellBehind = false;
    }

    /// <summary>
    /// Hook with no base behaviour.
    /// </summary>
    public virtual void OnCasterDeath(){}

    public void AddBonusDamageIfDebuffExists(string debuffName)
    {
        BonusDamageIfDebuffExists.Add(debuffName);
    }

    /// <summary>
    /// Caster calls this when the battle begins
    /// Returning false will result in that character skipping their turn
    /// </summary>
    public virtual bool StartOfTurn(BaseClass caster)
    {
        // Per-turn flags are cleared before anything else, so effects of the previous turn's
        // action do not carry over.
        PreventMovementTemp = false;
        AnimationPaused = false;
        LastAttackHit = false;
        bool skipsTurn = false;
        // Channeling is finished here only for player-side casters. The base FinishChanneling
        // returns false, so the turn is skipped only when an override says so.
        if(IsCurrentlyChanneling && caster.IsGoodGuy)
        {
            skipsTurn = FinishChanneling();
        }
        // Cooldown ticks down one round per turn and is floored at 0.
        RoundsTillUsable = Mathf.Max(0, RoundsTillUsable-1);
        AimDirectionChanged = false;
        mLastUser = caster;
        NextDamageReducedByPercent = 1;
        
        DesireToUseBonus += 0.5f;
        return skipsTurn;
    }

    /// <summary>
    /// Override point. Its return value is what StartOfTurn passes back as "skip this turn".
    /// </summary>
    protected virtual bool FinishChanneling()
    {
        return false;
    }

    protected bool _DoCritCalculationLogic(BaseClass user, BaseClass target)
    {
        // No crit is possible when CanWeCrit is false, when the animation name contains "Channel",
        // or while a free attack resolves. Random.Range with int bounds yields 0..99. With
        // ChanceToCrit 15 and one injury of 0.1, which is scaled to +10, any roll of 0..24 crits,
        // a 25% chance.
        if(CanWeCrit && !mResourceSkillAnimation.Contains("Channel") && !ATTACK_OF_OPPORTUNITY_IN_PROGRESS)
        {
            float critIncrease = 0;
            // A null target skips the injury bonus and rolls on the user's chance alone.
            if(target != null) //accommodates heals to allies
            {
                List<InjuryEffectReasonObject> injuryReasons = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[] { InjuryEffectEnum.IncreasedChanceToBeCrit }, target);
                foreach (InjuryEffectReasonObject reasonObj in injuryReasons)
                {
                    critIncrease += (reasonObj.InjuryEffect.Amount * 100);
                }
            }
            return (UnityEngine.Random.Range(0,100) < user.ChanceToCrit()+critIncrease);
        }
        return false;
    }

    protected bool _CheckForCrit(BaseClass user, BaseClass target)
    {
        // With pre-roll on, this reuses the result DoSkill already showed, so the crit announced
        // before the swing matches the damage. Otherwise it rolls now. On success target must be
        // non-null, because it gets status text and the impact effect.
        bool success = CanWePreRollCrit ? mDidWeCritThisAction : _DoCritCalculationLogic(user,target);

        if(success)
        {
            target.AddStatusText(string.Empty, StatusEffectType.CRIT, ResistType.NONE);
            Debug.LogWarning("Revisit crit and how generating spirit effects nearby characters");
            // Both sides gain focus and spirit for a crit: the attacker as GOT_CRITICAL_HIT and
            // the target as RECEIVED_CRITICAL_HIT.
            CombatEngineTIO.Instance.GenerateFocusAndSpirit(user, FocusSpiritChangeAction.GOT_CRITICAL_HIT);
            CombatEngineTIO.Instance.GenerateFocusAndSpirit(target, FocusSpiritChangeAction.RECEIVED_CRITICAL_HIT);
            GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/CritImpact/CritImpact.prefab"),target.StageObject.GetCenterOfCharacterWorldPos(),Quaternion.identity);
        }

        return success;
    }

    /// <summary>
    /// Reads mLastTarget and mLastUser, so DoSkill must have run first.
    /// </summary>
    private void _ShowLine(Vector3 pos)
    {
        GameObject go = null;

        // The prefab is picked by the height of the target cell relative to the user's cell. Below
        // -20 gets the down line, above 20 the up line, anything between the flat line; a target
        // cell 30 units higher gets LineUpImpact.
        if(mLastTarget.Cell.transform.position.y - mLastUser.StageObject.Cell.transform.position.y<-20)
        {
            go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/LineDownImpact/LineDownImpact.prefab"), pos, Quaternion.identity);
        }
        else if (mLastTarget.Cell.transform.position.y - mLastUser.StageObject.Cell.transform.position.y>20)
        {
            go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/LineUpImpact/LineUpImpact.prefab"), pos, Quaternion.identity);
        }
        else
        {
            go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/LineImpact/LineImpact.prefab"), pos, Quaternion.identity);
        }
        // Mirrors the effect horizontally when the caster stands to the right of the target.
        if(Caster.StageObject.transform.position.x>mLastTarget.transform.position.x)
        {
            go.transform.localScale = new Vector3(-1,1,1);
        }
    }
    protected virtual void ShowHitEffect(DamageType type)
    {
        // Nothing is shown unless the target, its class and its stage object all exist.
        if(mLastTarget!=null && mLastTarget.CharacterClass != null && mLastTarget.CharacterClass.StageObject != null)
        {
            GameObject effect = null;
            switch (type)
            {
                // Physical types draw a directional line plus their own impact prefab.
                case DamageType.PIERCING:
                    _ShowLine(mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos());
                    effect = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/PierceImpact/PierceImpact.prefab"), mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
                    break;
                case DamageType.CRUSHING:
                    _ShowLine(mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos());
                    effect = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/CrushingImpact/CrushingImpact.prefab"), mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
                    break;
                case DamageType.SLASHING:
                    _ShowLine(mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos());
                    effect = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/SlashImpact/SlashImpact.prefab"), mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
                    break;
                case DamageType.HOLY:
                case DamageType.DARK:
                case DamageType.LIGHTNING:
                case DamageType.FIRE:
                case DamageType.FROST:
                case DamageType.EARTH:
                case DamageType.FORCE:
                case DamageType.NECROTIC:
                case DamageType.DECAY:
                case DamageType.BLEED:
                case DamageType.POISON:
                case DamageType.CHARM:
                case DamageType.SLEEP:
                case DamageType.FREEZE:
                case DamageType.BURN:
                case DamageType.SILENCE:
                case DamageType.BLIND:
                case DamageType.TAUNT:
                case DamageType.SPIRIT:
                case DamageType.SLOW:
                    // These magical and status types show an impact only for skills classified
                    // MELEE_DMG, tinted through SetType. Types not listed in the switch get no
                    // effect.
                    if(CurrentSkillTypeClassification == SkillTypeClassification.MELEE_DMG)
                    {
                        effect = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/MagicImpact/MagicImpact.prefab"), mLastTarget.CharacterClass.StageObject.GetCenterOfCharacterWorldPos(), Quaternion.identity);
                        effect.GetComponentInChildren<MagicHitEffect>().SetType(type);
                    }
                    break;
            }

            // Only the impact is mirrored here; _ShowLine mirrors its own line separately.
            if(effect != null)
            {
                if(Caster.StageObject.transform.position.x>mLastTarget.transform.position.x)
                {
                    effect.transform.localScale = new Vector3(-1,1,1);
                }
            }
        }
    }

    protected virtual void CastEffectOnTarget(Vector3 destination)
    {
        // The pillar spawns offset by (-8, 20, 5) from the destination.
        // LookRotation(Vector3.forward) is the identity, so the final rotation is just 270 degrees
        // about X.
        GameObject lightning = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpellEffects/LightningPillarSingle.prefab"),destination+new Vector3(-8,20,5), Quaternion.identity);
        Quaternion lookRotation = Quaternion.LookRotation(Vector3.forward);
        //And now you can modify that
        lookRotation *= Quaternion.Euler(270, 0, 0);
        lightning.transform.rotation = lookRotation;
    }

    protected void FireProjectile(Vector3 spawnPos, Vector3 destination)
    {
        // Spawn and aim point both get the same +5 z offset, so the flight direction equals spawn
        // to destination in the offset plane. The prefab must carry a Rigidbody, which gets a
        // single AddForce call along its forward axis.
        GameObject lightning = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpellEffects/LightningProjectile.prefab"),spawnPos+new Vector3(0,0,5), Quaternion.identity);
        lightning.transform.LookAt(destination+new Vector3(0,0,5));
        lightning.GetComponent<Rigidbody>().AddForce(lightning.transform.forward*30000);
    }

    protected float GetHealAmount(BaseClass user, float mult, CharacterEnums.CharacterStats stat)
    {    
        // The heal is the stat times 2 times mult; a stat of 10 with mult 1.5 heals 30.
        return user.GetCurrentCoreStat(stat)*2*mult;
    }

    /// <summary>
    /// Returns the amount of damage that should be dealt.
    /// This info should be consistent with (and thus if changed, modified) the GetToolTipDamage function. 
    /// GetToolTipDamage is typically overridden and numbers taken from this
    /// </summary>
    /// <param name="user"></param>
    /// <returns></returns>
    public float GetDamageAmount(BaseClass user, float dmg, CharacterEnums.CharacterStats stat)
    {
        // Weapon damage, the flat stat part and the debuff bonus are summed, then scaled by an
        // injury modifier. With weapon 10, stat 5 and dmg 1.5 the sum is 10 + 30 = 40, and one
        // matching reduction of 0.25 gives 40 × 0.75 = 30.
        float bonusDebuffDmg = GetBonusDamageFromDebuffs();
        float amt = (user.GetWeaponDamage()) + GetFlatDamageAmount(user, dmg, stat) + bonusDebuffDmg;
        List<InjuryEffectReasonObject> injuryReasons = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[] { InjuryEffectEnum.MeleeAttackReduction, InjuryEffectEnum.SpellsDealLessDamage }, user);
        float meleeModifier = 1.0f;
        foreach (InjuryEffectReasonObject reasonObj in injuryReasons)
        {
            // && binds tighter than ||, so a melee reduction counts only for MELEE_DMG skills and
            // a spell reduction only for SPELL_DMG skills. Other classifications ignore both.
            if (reasonObj.InjuryEffect.TypeEnum == InjuryEffectEnum.MeleeAttackReduction && CurrentSkillTypeClassification == SkillTypeClassification.MELEE_DMG ||
                reasonObj.InjuryEffect.TypeEnum == InjuryEffectEnum.SpellsDealLessDamage && CurrentSkillTypeClassification == SkillTypeClassification.SPELL_DMG)
            {
                // Injury reduction applies to all melee skills (basic attack, skill attack)
                meleeModifier -= reasonObj.InjuryEffect.Amount;
            }
        }
        // The modifier is floored at 0. Reductions of 0.6 and 0.6 give -0.2, which deals 0 rather
        // than negative damage.
        return amt * Mathf.Max(0, meleeModifier);
    }
      
    /// <summary>
    /// GetDamageAmount adds this stat term. Overriding it changes damage and tooltips together; the
    /// base is stat × 4 × dmg.
    /// </summary>
    protected virtual float GetFlatDamageAmount(BaseClass user, float dmg, CharacterEnums.CharacterStats stat)
    {
        return user.GetCurrentCoreStat(stat) * 4 * dmg;
    }

    /// <summary>
    /// An empty return leaves "[heal]" replaced by nothing in Description.
    /// </summary>
    public virtual string GetToolTipHealAmount()
    {
        return string.Empty;
    }

    public virtual string GetTooltipDamage()
    {
        // Uses mLastUser and StatXP. GetDamageAmount also adds debuff bonuses from mLastTarget, so
        // the figure can include +30s from the previous target.
        if(mDamageStrength>0)
        {
            return Mathf.Round(GetDamageAmount(mLastUser, mDamageStrength, StatXP)).ToString();
        }
        return "N/A";
    }

    /// <summary>
    /// Adds a flat 30 for each listed name found on the last target's debuffs; a target carrying
    /// two listed debuffs adds 60. Without a last target the bonus is 0.
    /// </summary>
    private float GetBonusDamageFromDebuffs()
    {
        float extraDamage = 0;
        if (mLastTarget != null)
        {
            for (int i = 0; i < BonusDamageIfDebuffExists.Count; i++)
            {
                var debuff = mLastTarget.CharacterClass.CurrentDebuffs.Find(d => d.Name == BonusDamageIfDebuffExists[i]);
                if (debuff != null)
                {
                    extraDamage += 30;
                }
            }
        }
        return extraDamage;
    }

    protected float GetDamageAmount2(BaseClass user, float dmg, CharacterEnums.CharacterStats stat1, CharacterEnums.CharacterStats stat2)
    {
        float bonusDebuffDmg = GetBonusDamageFromDebuffs();
        // Uses two stats, (stat1 × 2 + stat2) × 2 × dmg; stat1 5, stat2 3 and dmg 1 give 26 before
        // weapon and debuff bonus. The injury scaling after it matches GetDamageAmount.
        float amt = (user.GetWeaponDamage()) + (user.GetCurrentCoreStat(stat1) * 2 + user.GetCurrentCoreStat(stat2)) * 2 * dmg + bonusDebuffDmg;
        List<InjuryEffectReasonObject> injuryReasons = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[] { InjuryEffectEnum.MeleeAttackReduction, InjuryEffectEnum.SpellsDealLessDamage }, user);
        float meleeModifier = 1.0f;
        foreach (InjuryEffectReasonObject reasonObj in injuryReasons)
        {
            if (reasonObj.InjuryEffect.TypeEnum == InjuryEffectEnum.MeleeAttackReduction && CurrentSkillTypeClassification == SkillTypeClassification.MELEE_DMG ||
                reasonObj.InjuryEffect.TypeEnum == InjuryEffectEnum.SpellsDealLessDamage && CurrentSkillTypeClassification == SkillTypeClassification.SPELL_DMG)
            {
                // Injury reduction applies to all melee skills (basic attack, skill attack)
                meleeModifier -= reasonObj.InjuryEffect.Amount;
            }
        }
        return amt * Mathf.Max(0, meleeModifier);
    }
    /// <summary>
    /// True when at least one cell survives GetTargettableCells' filtering.
    /// </summary>
    public virtual bool CheckForValidTargets(BaseClass user)
    {
        return (GetTargettableCells(user.StageObject)).Count > 0;
    }

    public void SetUsable(bool isUsable)
    {      
        // Forwards with empty extra text; the two-argument overload only stores the flag.
        SetUsable(isUsable, string.Empty);
    }

    public List<Cell> GetNeighborCellsInArc(Cell targetCell)
    {
        Cell myCell = mLastUser.StageObject.Cell;
        List<Cell> returnList = new List<Cell>();
        // The side is chosen by x position only. A target straight above or below, with equal x,
        // counts as left.
        if (targetCell.transform.position.x > myCell.transform.position.x)
        {
            targetCell = myCell.GetCelInDirection((int)HexDirection.RIGHT);
        }
        else
        {
            targetCell = myCell.GetCelInDirection((int)HexDirection.LEFT);
        }

        // If the side neighbour is missing the list stays empty, even when diagonal cells exist.
        if (targetCell != null)
        {
            // The result is the side neighbour followed by that side's up and down diagonals,
            // skipping any cell off the grid.
            HexDirection direction = Hexagon.GetHexDirection(myCell, targetCell);
            if (direction == HexDirection.RIGHT)
            {
                returnList.Add(targetCell);
                Cell temp = myCell.GetCelInDirection((int)HexDirection.RIGHT_UP);
                if (temp != null)
                {
                    returnList.Add(temp);
                }
                temp = myCell.GetCelInDirection((int)HexDirection.RIGHT_DOWN);
                if (temp != null)
                {
                    returnList.Add(temp);
                }
            }
            else if (direction == HexDirection.LEFT)
            {
                returnList.Add(targetCell);
                Cell temp = myCell.GetCelInDirection((int)HexDirection.LEFT_UP);
                if (temp != null)
                {
                    returnList.Add(temp);
                }
                temp = myCell.GetCelInDirection((int)HexDirection.LEFT_DOWN);
                if (temp != null)
                {
                    returnList.Add(temp);
                }
            }
        }
        return returnList;
    }

    /// <summary>
    /// The damage type and attacker are read from the fields after the wait, not when the coroutine
    /// was started.
    /// </summary>
    private IEnumerator _doAttackWithDelay(Unit unit, float dmgAmount, bool crit, ResistType resistType, float delay)
    {
        yield return new WaitForSeconds(delay);
        
        unit.CharacterClass.TakeDamage(this, null, mDamageType, dmgAmount, mLastUser, crit, resistType, false, true);
    }

    public List<BaseClass> DoAttackAdjacentCells(bool attackRightSide, float attackStrength, ResistType damageResistType, float delay)
    {
        // Damage is computed once for every cell. Block and crit are then rolled per unit, so one
        // crit does not raise the others.
        List<Cell> cells = GetTargettedCells(mLastCellTargetted, mLastUser.StageObject.CharacterUnit.Cell);
        float dmgAmount = GetDamageAmount(mLastUser, mDamageStrength * attackStrength, StatXP);
        List<BaseClass> damagedCharacters = new List<BaseClass>();
        for (int i = 0; i < cells.Count; i++)
        {
            if (cells[i].IsTaken)
            {

                Unit unit = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cells[i]);
                if (unit != null)
                {
                    if (!CheckForBlockOrDodge(unit.CharacterClass))
                    {

                        bool crit = false;
                        float hitDamage = dmgAmount;
                        if (_CheckForCrit(mLastUser, unit.CharacterClass))
                        {
                            crit = true;
                            hitDamage = GetCritDamageAmount(dmgAmount);
                        }

                        // The delay scales with the cell's index in the list, empty cells
                        // included. With delay 0.2, units at index 0 and 2 are hit at 0 s and 0.4
                        // s.
                        SystemsManager.Instance.StartChildCoroutine(_doAttackWithDelay(unit, hitDamage, crit, damageResistType,delay*i));
                        // The list returns before any delayed damage lands and holds only units
                        // that were not blocked or dodged.
                        damagedCharacters.Add(unit.CharacterClass);
                    }
                }
                else
                {
                    // An occupied cell with no unit is treated as holding an obstacle.
                    this.DealDamageToObstacles(cells[i] as MyHexagon);
                }
            }
        }
        return damagedCharacters;
    }

    protected virtual void OnDamageAdditional(BaseClass target, float dmgAmount, bool didWeCrit) { }

    public void SetUsable(bool isUsable, string extraText)
    {
        mIsUsable = isUsable;
    }

    /// <summary>
    /// Announces the selection through EventManager and always reports success.
    /// </summary>
    public virtual bool OnSelectedOnTaskBar(BaseClass user)
    {
        EventManager.Instance.TriggerAbilitySelectedOnTaskBar(this);
        return true;
    }

    public virtual void OnMouseOverAbilityOnTaskBar(Unit unit, Cell cell)
    {
        // Hover preview appears only for skills that enable it, and it never lights cells fully.
        if(OnSkillHoverShowAoe)
        {
            OnCellHighlight(unit, cell, CombatEngineTIO.Instance.CellGrid, false);
        }
    }

    public virtual void DoSkill(BaseClass user, Cell cell, bool costsFocus, float attackStrength)
    {
        // The animation handler is pointed at this skill so its animation events reach the right
        // instance.
        CharacterAnimationHandler chracterAnimHandler = user.StageObject.CharacterObject.GetComponent<CharacterAnimationHandler>();
        chracterAnimHandler.AssociatedSkill = this;
        PlayedHitLandedYet = false;
        DesireToUseBonus = 0;
        // Cooldown starts now. StartOfTurn decrements it from the next turn on.
        RoundsTillUsable = CooldownRounds;
        mLastUser = user;
        mLastTarget = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cell);
        mLastCellTargetted = cell;
        // Only non-player casters mark their target cell here; CheckIfDone later calls
        // MarkAsTurnover on it.
        if (!user.IsGoodGuy)
        {
            if (mLastCellTargetted != null)
            {
                mLastCellTargetted.MarkAsCurrentTurn(false, true);
            }
        }
        // Injury increases are charged through GetFocusCost, which uses the user just stored in
        // mLastUser.
        if (costsFocus)
        {
            // GetFocusCost() is deducted here, so injury increases are charged in this path.
            user.ModifyFocus(-GetFocusCost());
        }
        // Free attacks skip camera panning. PlaySoundsAndCameraMovements runs before the crit
        // pre-roll below updates mDidWeCritThisAction.
        if (!ATTACK_OF_OPPORTUNITY_IN_PROGRESS)
        {
            PlaySoundsAndCameraMovements();
        }
        

        // Crits are pre-rolled only against a unit in the target cell. Empty cells and the
        // non-pre-roll path clear the stored result.
        if (mLastTarget != null)
        {
            if (CanWePreRollCrit)
            {
                if (_DoCritCalculationLogic(mLastUser, mLastTarget.CharacterClass))
                {
                    mDidWeCritThisAction = true;
                    float yOffset = 0;
                    if (mLastUser.StageObject.Cell.transform.position.x < cell.transform.position.x)
                    {
                        yOffset = -80;
                    }
                    else if (mLastUser.StageObject.Cell.transform.position.x > cell.transform.position.x)
                    {
                        yOffset = 80;
                    }

                    // Zoom duration grows with the camera's horizontal distance to the target
                    // cell: (|dx| + 138) / 138 × 0.3. dx 0 gives 0.3 s and dx 138 gives 0.6 s.
                    float t = ((Mathf.Abs(Camera.main.transform.position.x - cell.transform.position.x) + 138) / 138f) * 0.3f;

                    CameraAnimManager.Instance.Effects.ZoomIn(t, TinyTween.ScaleFuncs.SineEaseInOut, mLastTarget.CharacterClass.StageObject.GetCameraFocusPosition(), true);
                    CameraAnimManager.Instance.Effects.TiltShiftOn();
                    // The effect coroutine holds AnimationPaused true for one second.
                    SystemsManager.Instance.StartCoroutine(_playCritPreRollEffect());
                }
                else
                {
                    mDidWeCritThisAction = false;
                }
            }
            else //do crit calc. on confirmed hit (some skills call _CheckForCrit during damage dealing)
            {
                mDidWeCritThisAction = false;
            }
        }
        else //do crit calc. on confirmed hit (some skills call _CheckForCrit during damage dealing)
        {
            mDidWeCritThisAction = false;
        }
    }

    private IEnumerator _playCritPreRollEffect()
    {
        // The effect is mirrored when the caster faces left.
        AnimationPaused = true;
        GameObject go = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/CritActivate/CritActivate.prefab"),Caster.StageObject.GetCenterOfCharacterWorldPos(),Quaternion.identity);
        if(!Caster.StageObject.IsFacingRight)
        {
            go.transform.localScale = new Vector3(-1,1,1);
        }
        FModSounds.Instance.PlayOneShot(FModEvents.CritActivation);

        yield return new WaitForSeconds(1.0f);

        AnimationPaused = false;
    }

    protected virtual void CheckIfDone()
    {
        CheckIfDone(null);
    }

    protected virtual void CheckIfDone(BaseClass target)
    {
        // A free attack only clears the shared flag. A normal action reports AbilityFinished to
        // the user instead.
        if(ATTACK_OF_OPPORTUNITY_IN_PROGRESS)
        {
            ATTACK_OF_OPPORTUNITY_IN_PROGRESS = false;
        }
        else
        {
            mLastUser.AbilityFinished();
        }
        // Reverts the marking done in DoSkill or elsewhere; a null cell is skipped.
        if (mLastCellTargetted != null)
        {
            mLastCellTargetted.MarkAsTurnover();
        }
    }

    /// <summary>
    /// Full strength 1. With the base DealDamage empty, nothing happens unless it is overridden.
    /// </summary>
    public virtual void PrepareDamage()
    {
        DealDamage(1);
    }

    public virtual void MiscCallback() { }

    protected virtual void DealDamage(float attackStrength)
    {

    }

    protected virtual bool DealDamageToObstacles(MyHexagon hex)
    {
        // Any obstacle takes a fixed 100 damage. The return tells the caller whether one was
        // present.
        if (hex.Obstacle != null)
        {
            hex.Obstacle.TakeDamage(100);
            return true;
        }
        return false;
    }

    public virtual void InformFinalDamageAmountDealt(BaseClass target, float amount)
    {
        // Adds the final amount to the user's dungeon statistics against that target.
        mLastUser.LastDungeonStats.DealDamage(amount, target);
    }


    protected virtual bool CheckForBlockOrDodge(BaseClass character)
    {
        // The hit sound follows the raw roll, before freeze or injury handling.
        bool didWeBlockOrDodge = DidWeBlockOrDodge(mLastUser, character);
        if (!didWeBlockOrDodge)
        {
            PlayHitLandedSound();
        }
        // A frozen target is reported as blocked only when the roll said evade; a hit on a frozen
        // target is handled as a normal hit. didWeBlockOrDodge stays as rolled, so damage still
        // depends on that roll.
        if(character.HasDebuff(ResistType.FREEZE) && didWeBlockOrDodge)
        {
            FModSounds.Instance.PlayOneShot(FModEvents.BlockThud);
            CombatEngineTIO.Instance.GenerateFocusAndSpirit(character, FocusSpiritChangeAction.DODGE_ATTACK);
            CombatEngineTIO.Instance.GenerateFocusAndSpirit(mLastUser, FocusSpiritChangeAction.ABILITY_MISSED);
            character.AddStatusText("Blocked");
        }
        else if (IsDodgeOrBlockable)
        {
            if(didWeBlockOrDodge) // its a dodge or block
            {
                FModSounds.Instance.PlayOneShot(character.BlockDodgeSoundEffect);
                character.StageObject.SetFacing(!mLastUser.StageObject.IsFacingRight);
                if(character.EvasionType == EvasionType.BLOCK)
                {
                    GameObject go = GameObject.Instantiate(GlobalPrefabs.Instance.BlockEffect, character.StageObject.GetCenterOfCharacterWorldPos(),Quaternion.identity);
                    if(!character.StageObject.IsFacingRight)
                    {
                        go.transform.localScale = new Vector3(-1,1,1);
                    }
                }

                character.SetTriggerAnim("BlockAttack");
                CombatEngineTIO.Instance.GenerateFocusAndSpirit(character, FocusSpiritChangeAction.DODGE_ATTACK);
                CombatEngineTIO.Instance.GenerateFocusAndSpirit(mLastUser, FocusSpiritChangeAction.ABILITY_MISSED);

                // A block or dodge zeroes NextDamageReducedByPercent. Any TakeDamageFromBlock
                // injury then raises it, capped at 1, and turns the result into a hit; one injury
                // of 0.3 returns a hit with 0.3 stored.
                didWeBlockOrDodge = true;
                NextDamageReducedByPercent = 0;

                List<InjuryEffectReasonObject> injuryReasons = InjuriesManager.Instance.HandleLogic(new InjuryEffectEnum[] { InjuryEffectEnum.TakeDamageFromBlock}, character);
                foreach (InjuryEffectReasonObject reasonObj in injuryReasons)
                {
                    NextDamageReducedByPercent += reasonObj.InjuryEffect.Amount;
                    NextDamageReducedByPercent = Mathf.Min(1, NextDamageReducedByPercent);
                    didWeBlockOrDodge = false;
                }
            }
        }

        // A hit sets LastAttackHit and shows the hit effect. A miss shows "Dodged" unless the
        // target evades by blocking.
        if (!didWeBlockOrDodge)
        {
            LastAttackHit = true;
            ShowHitEffect(mDamageType);
        }
        else
        {
            LastAttackHit = false;
            if(character.EvasionType != EvasionType.BLOCK)
            {
                character.AddStatusText("Dodged");
            }
        }

        // Resetting here lets the next target of a multi-target attack play the hit sound again.
        PlayedHitLandedYet = false;

        return didWeBlockOrDodge;
    }

    public virtual float CalculateChanceToHit(BaseClass caster, BaseClass target)
    {
        // Flanking cuts block/dodge by a quarter. With BaseAccuracy 1, accuracy 10 and dodge 40
        // flanked to 30, the chance is 100 + 10 − 30 = 80.
        float blockDodge = target.GetBlockOrDodgeValue();

        if (target.StageObject.IsFlanked)
        {
            blockDodge = blockDodge - (blockDodge * .25f);
        }
        float accuracy = caster.GetCurrentSubStat(CharacterEnums.CharacterSubStats.ACCURACY);

        // Only the top is capped at 100, so a very evasive target can push the chance below 0.
        float chanceToHit = Mathf.Min(100, BaseAccuracy * 100 + accuracy - blockDodge);
        Debug.Log("Chance To Hit : " + chanceToHit);

        return chanceToHit;
    }

    private bool DidWeBlockOrDodge(BaseClass caster, BaseClass target)
    {
        // A null, knocked-down or non-evading target is always hit.
        if (target == null || target.IsKnockedDown || !target.CanEvade)
            return false;

        // Int bounds yield 0..99. Evasion happens when the roll exceeds the chance, so a chance of
        // 80 evades on 81..99, 19 of 100 rolls, and a chance of 99 or more never evades.
        float r = UnityEngine.Random.Range(0, 100);

        float chanceToHit = CalculateChanceToHit(caster, target);
        Debug.Log("Chance To Block/Dodge : we rolled : " + r + ", needed to roll above " + (chanceToHit));
        return r > chanceToHit;
    }

    public virtual void DoAnimation()
    {
        // Skills without their own animation name fall back to "Attack0".
        string animName = (AnimationName == string.Empty) ? "Attack0" : AnimationName;
        if (mLastUser.StageObject.CharacterUnit.Cell != mLastCellTargetted && mLastCellTargetted != null)
        {
            // Faces toward the target cell, passing true when the target lies to the right. A
            // self-targeted or null cell leaves facing unchanged.
            mLastUser.StageObject.SetFacing(mLastUser.StageObject.CharacterUnit.Cell.transform.position.x < mLastCellTargetted.transform.position.x);
        }

        // Names starting with "Channel" are set as a bool so the pose holds; all others fire a
        // trigger.
        if (animName.StartsWith("Channel"))
        {
            mLastUser.SetAnimBool(animName, true);
        }
        else
        {
            mLastUser.SetTriggerAnim(animName);
        }
    }

    public virtual void PlaySoundsAndCameraMovements()
    {
        // No pan happens when a crit was pre-rolled, when there is no target class or when panning
        // is disabled in the console. With the enemy-only setting, only non-player casters pan.
        if(!mDidWeCritThisAction && mLastTarget != null && mLastTarget.CharacterClass != null && ConsoleInitializer.CameraPanFocusEnabled)
        {
            if(!ConsoleInitializer.CameraPanFocusJustOnEnemy || (!Caster.IsGoodGuy && ConsoleInitializer.CameraPanFocusJustOnEnemy))
            {
                CameraAnimManager.Instance.AddCameraFocus(mLastTarget.CharacterClass.StageObject.GetCameraFocusPosition(), 0.1f, 1.5f);
            }
        }
    }

    /// <summary>
    /// The base only waits the delay and plays nothing.
    /// </summary>
    public virtual IEnumerator PlaySkillSound(string id, float delay)
    {
        yield return new WaitForSeconds(delay);
    }

    public virtual float GetCritDamageAmount(float amount)
    {
        // The bonus is a percent of the whole hit, not an addition: 40 damage with a bonus of 150
        // becomes 60.
        return amount * (mLastUser.GetBonusCritDamage()*0.01f);
    }

    public virtual void DoDebuffs() { }
    public virtual void SkillCallback1() { }

    public virtual void OnCellHighlight(Unit caster, Cell targetCell, CellGrid cellGrid, bool showFullCellLit)
    {
        // Skills that can only target empty cells show nothing while an occupied cell is hovered.
        if (CanOnlyTargetEmptyCell && targetCell.IsTaken)
        {
            return;
        }

        List<Cell> cells = GetTargettedCells(targetCell, caster.Cell);

        // Line of sight may trim the cell list passed by ref; otherwise leftover line-of-sight
        // objects are cleared.
        if (RequiresLineOfSight != LineOfSightType.LOS_NOT_REQUIRED)
        {
            CombatEngineTIO.Instance.CalculateLineOfSight(this, ref cells);
        }
        else
        {
            CombatEngineTIO.Instance.ClearLineOfSightObjects();
        }

        List<BaseClass> affectedCharacters = new List<BaseClass>();

        for (int i = 0; i < cells.Count; i++)
        {
            // Ally skills get ally marking and cyan outlines on every unit. Attacks get red
            // outlines on enemies only, plus a friendly-fire warning on player units caught in the
            // area.
            if (ForUseOnAlly)
            {
                cells[i].MarkAsAllyTargetAffected(showFullCellLit);
            }
            else
            {
                cells[i].MarkAsAttackableTargetExtra(showFullCellLit);
            }
            if (cells[i].IsTaken)
            {
                Unit u = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(cells[i]);
                if (u != null)
                {
                    affectedCharacters.Add(u.CharacterClass);
                    if (!ForUseOnAlly)
                    {
                        if (!u.CharacterClass.IsGoodGuy)
                        {
                            u.CharacterClass.StageObject.ShowOutline(true, Color.red, true);
                        }
                    }
                    else if (ForUseOnAlly)
                    {
                        u.CharacterClass.StageObject.ShowOutline(true, Color.cyan, true);
                    }

                    if (u.CharacterClass.IsGoodGuy && !ForUseOnAlly)
                    {
                        u.CharacterClass.StageObject.ShowFriendlyFireWarning();
                    }
                }
            }
        }

        // The hovered cell is marked last so its look wins over the area marking.
        if (ForUseOnAlly)
        {
            targetCell.MarkAsAllyTarget();
        }
        else
        {
            targetCell.MarkAsAttackableTarget();
        }

        // The UI receives every unit in the area, friend or foe.
        CombatEngineTIO.Instance.UpdateTargetDetailsUI(caster.CharacterClass, affectedCharacters, this);
    }

    public virtual List<Cell> GetTargettableCells(Unit unit)
    {
        // The unit supplies candidate cells, and this skill's rules then filter them.
        return RemoveInvalidCellsBaseOnSkill(unit.GetAvailableTargets(CombatEngineTIO.Instance.CellGrid.Cells, this));
    }

    public virtual bool CheckIfCanAiTarget(BaseClass unit)
    {
        // A set callback can veto a target; with none, every target is allowed.
        if(AiTargetTestCallback!=null)
        {
            return AiTargetTestCallback(unit, this);
        }
        return true;
    }

    protected virtual List<Cell> GetTargettedCells(Cell targetCell, Cell castingCell)
    {
        List<Cell> cells = new List<Cell>();

        // A null target gives an empty list. Callers iterate whatever cells an override returns.
        if (targetCell != null)
            cells.Add(targetCell);

        return cells;
    }

    /// <summary>
    /// Line of sight is not requested in this overload.
    /// </summary>
    protected virtual List<Cell> GetCellsInDirectionFromStart(Cell origin, HexDirection direction, int num, bool removeInvalidCellsBaseOnSkill)
    {
        return GetCellsInDirectionFromStart(origin,direction,num,removeInvalidCellsBaseOnSkill,false);
    }
    protected virtual List<Cell> GetCellsInDirectionFromStart(Cell origin, HexDirection direction, int num, bool removeInvalidCellsBaseOnSkill, bool needsLineOfSight)
    {
        List<Cell> cells = new List<Cell>();
        Cell c = origin;

        // Walks up to num steps and stops at the grid edge. When filtering, it also stops at the
        // first obstacle, so cells behind it are never included: num 3 with an obstacle at step 2
        // yields only the first cell.
        for(int i = 0; i < num; i++)
        {
            c = c.GetCelInDirection((int)direction);
            if (c == null || (removeInvalidCellsBaseOnSkill && ((MyHexagon)c).Obstacle != null))
            {
                break;
            }
            cells.Add(c);
        }

        if (removeInvalidCellsBaseOnSkill)
        {
            cells = RemoveInvalidCellsBaseOnSkill(cells);
        }

        return cells;
    }

    /// <summary>
    /// The list passed in is modified in place and also returned. Self and side checks use
    /// mLastUser, so it must be set.
    /// </summary>
    protected List<Cell> RemoveInvalidCellsBaseOnSkill(List<Cell> targets)
    {
        if(!CanTargetSelf)
        {
            targets.RemoveAll(c => c == mLastUser.StageObject.Cell);
        }
        if(!CanTargetEmptyCell)
        {
            targets.RemoveAll(c => c.IsTaken == false);
        }
        if(CanOnlyTargetEmptyCell)
        {
            targets.RemoveAll(c => c.IsTaken == true);
        }
        // Ally skills that cannot hit empty cells drop cells holding units of the other side.
        if(ForUseOnAlly && !CanTargetEmptyCell)
        {
            for(int i = 0; i < targets.Count; i++)
            {
                Unit u = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(targets[i]);
                if(u != null && u.CharacterClass.IsGoodGuy != mLastUser.IsGoodGuy)
                {
                    // RemoveAt(i--) keeps the index on the element that slid into the removed
                    // slot.
                    targets.RemoveAt(i--);
                }
            }
        }
        // Same-side units are dropped unless charmed, so a charmed ally stays targetable by
        // attacks.
        if(!CanTargetAlly)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                Unit u = CombatEngineTIO.Instance.CellGrid.GetUnitOfCell(targets[i]);
                if (u != null && u.CharacterClass.IsGoodGuy == mLastUser.IsGoodGuy &&
                    !u.CharacterClass.HasDebuff(ResistType.CHARM))
                {
                    targets.RemoveAt(i--);
                }
            }
        }
        // Cells forced untargettable are removed last, whatever other flags allowed them.
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i].ForceUntargettable)
            {
                targets.RemoveAt(i--);
            }
        }

        return targets;
    }

    public virtual void PlayExtraSound()
    {
        FModSounds.Instance.PlayOneShot(ExtraSound);
    }

    public virtual void AdditionalDamageCallback() { }

    protected bool AreTargetsNew(List<Cell> cells)
    {
        bool areTargetsNew = false;
        // Lists are compared by count and then element by element in order, so the same cells in a
        // different order count as new.
        if (mLastFrameTargets.Count != cells.Count)
        {
            areTargetsNew = true;
        }
        else
        {
            for (int i = 0; i < cells.Count; i++)
            {
                if (mLastFrameTargets[i] != cells[i])
                {
                    areTargetsNew = true;
                    break;
                }
            }
        }
        // On change, the previous cells are set back to MarkAsAttackable and the caller's list
        // itself is stored, not a copy.
        if (areTargetsNew)
        {
            for (int i = 0; i < mLastFrameTargets.Count; i++)
            {
                mLastFrameTargets[i].MarkAsAttackable();
            }
            mLastFrameTargets = cells;
        }

        return areTargetsNew;
    }

    public virtual void OnCellMouseExit(Unit caster, Cell targetCell)
    {
        // Clears outlines and friendly-fire warnings on every living party member and enemy,
        // regardless of which cell was left.
        List<BaseClass> party = PartyManager.Instance.GetCurrentAliveParty();
        foreach(BaseClass char1 in party)
        {
            char1.StageObject.ShowingFriendlyFireWarning = false;
            char1.StageObject.ShowOutline(false);
        }
        List<BaseEnemy> enemies = CombatEngineTIO.Instance.GetEnemies();
        foreach (BaseClass char2 in enemies)
        {
            char2.StageObject.ShowOutline(false);
        }
    }

    /// <summary>
    /// AreTargetsNew compares against this. It starts empty, so the first hover always recomputes.
    /// </summary>
    protected List<Cell> mLastFrameTargets = new List<Cell>();

    public virtual void OnCellMouseOver(Unit caster, Cell targetCell, CellGrid cellGrid)
    {
        if (UseOnCellMouseOver)
        {
            // Recomputes only when the aim changed or nothing was stored yet. Hovering the
            // caster's own cell still clears AimDirectionChanged.
            if (AimDirectionChanged || mLastFrameTargets.Count == 0)
            {
                if (caster.Cell != targetCell)
                {
                    List<Cell> cells = GetTargettedCells(targetCell, caster.Cell);

                    // Determine if there's a new cell to mark as targettable
                    bool areTargetsNew = AreTargetsNew(cells);

                    if (areTargetsNew)
                    {
                        // All cell states are refreshed first so stale area marks vanish before
                        // the new ones are drawn.
                        CombatEngineTIO.Instance.CellGrid.RefreshAllCellStates();
                        for (int i = 0; i < cells.Count; i++)
                        {
                            cells[i].MarkAsAttackableTargetExtra(true);
                        }

                        targetCell.MarkAsAttackableTarget();
                    }
                }
                AimDirectionChanged = false;
            }
        }
    }

    public virtual void OnAttackAnimComplete()
    {
        // The base ends the action when the attack animation completes.
        CheckIfDone();
    }

    public virtual void PlayHitLandedSound()
    {
        // Plays at most once until DoSkill or CheckForBlockOrDodge resets the flag.
        if (!PlayedHitLandedYet)
        {
            FModSounds.Instance.PlayOneShot(OnHitLandedSound);
            PlayedHitLandedYet = true;
        }
    }

    public virtual void OnPlayAudio()
    {
        Debug.Log(Name + " doesn't have any audio to play");
    }
    public FModEvents VoiceTrack = FModEvents.Count;
    public virtual void PlayCharacterVoice()
    {
        // Count stands for no voice line here, so nothing plays by default.
        if(VoiceTrack != FModEvents.Count)
        {
            FModSounds.Instance.PlayOneShot(VoiceTrack);
        }
    }

    protected virtual void SkipTurnContinueChanneling(BaseClass character, BaseClass secondaryCharacter)
    {
        // Puts combat into WAITING and disables the task bar before the status-text coroutine
        // starts.
        CombatEngineTIO.Instance.SetCombatState(CombatState.WAITING);
        CombatEngineTIO.Instance.DisableAllAbilitiesOnTaskBar();
        SystemsManager.Instance.StartChildCoroutine(SkipTurnContinueChannelingCoroutine());
    }

    /// <summary>
    /// Shows "Continue Channeling" after 0.15 s, then waits a further 0.3 s and ends without any
    /// other action.
    /// </summary>
    protected IEnumerator SkipTurnContinueChannelingCoroutine()
    {
        yield return new WaitForSeconds(0.15f);

        mLastUser.AddStatusText("Continue Channeling", StatusEffectType.POSITIVE, ResistType.NONE);

        yield return new WaitForSeconds(0.3f);
    }

    protected virtual List<Cell> GetLeftAndRightCells(Unit unit)
    {
        List<Cell> cells = new List<Cell>();
        // Right neighbour first, then left; missing neighbours are skipped.
        Cell c = unit.Cell.GetCelInDirection((int)HexDirection.RIGHT);
        if (c != null)
        {
            cells.Add(c);
        }
        c = unit.Cell.GetCelInDirection((int)HexDirection.LEFT);
        if (c != null)
        {
            cells.Add(c);
        }
        return cells;
    }

    protected List<Cell> GetAdjacentlyTargettableCells(Unit unit, int rangeFromStart)
    {
        List<Cell> cells = new List<Cell>();

        // Walks each of the six directions up to rangeFromStart steps. Non-attackable cells are
        // skipped without stopping the walk, so with range 2 a cell beyond them is still added;
        // only the grid edge ends a direction.
        for (int i = 0; i < 6; i++)
        {
            Cell temp = unit.Cell;
            for (int j = 0; j < rangeFromStart; j++)
            {
                temp = temp.GetCelInDirection(i);
                if(CellGrid.IsAttackableCell(temp, false))
                {
                    cells.Add(temp);
                }
                else if(temp == null)
                {
                    break;
                }
            }
        }

        return cells;
    }

    /// <summary>
    /// Returns whether the AI may target the given character with this skill.
    /// </summary>
    public delegate bool AiTargetTestCallbackDelegate(BaseClass character, BaseSkill skill);

    /// <summary>
    /// Indexes FocusCostAmount; NONE through HIGHEST map to 0, 2, 4, 6, 8 and 10.
    /// </summary>
    public enum FocusCostIndex
    {
        NONE = 0,
        LOW = 1,
        MEDIUM = 2,
        HIGH = 3,
        HIGHER = 4,
        HIGHEST = 5,
    }
}
