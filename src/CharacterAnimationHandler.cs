/*
 * Bridges animation events on a character's model to the combat, skill, quest and audio systems.
 * The character and its stage object are both looked up on the transform two levels above this
 * component, so the handler is meant to sit on a child of the unit's stage object. Most callbacks
 * send the event to AssociatedSkill when one is assigned and otherwise to the combat engine. The
 * sound callbacks switch to the stage object's own trigger-based sounds when no combat is active,
 * and the completion callbacks release the quest loader's wait on character animations.
 */
using UnityEngine;

public class CharacterAnimationHandler : MonoBehaviour {
    public BaseSkill AssociatedSkill;
    [SerializeField]
    public Material[] ExtraMaterials;

    BaseClass mCharacter;
    BaseUnitStageObject StageObject;

    /// <summary>
    /// Resolved lazily on first use from the grandparent object, then cached; callers still check
    /// for null because the engine lookup may find no character.
    /// </summary>
    BaseClass character {
        get {
            if (mCharacter == null) {
                mCharacter =
                    CombatEngineTIO.Instance.GetCharacterClassFromObject(gameObject.transform.parent.parent.gameObject);
            }
            return mCharacter;
        }
    }

    public void Awake() {
        // Cached here so the sound and step callbacks can use it without looking it up each time.
        StageObject = transform.parent.parent.GetComponent<BaseUnitStageObject>();
    }

    public void OnAttackHit() {
        CameraAnimManager.Instance.Effects.DoChromatic();
        // With no skill attached, the hit goes to the engine's generic attack handling; otherwise
        // the skill prepares its own damage.
        if (AssociatedSkill == null) {
            CombatEngineTIO.Instance.OnAttackLanded();
        }
        else {
            AssociatedSkill.PrepareDamage();
        }
    }

    public void OnPlayChannelingAudio0()
    {
        if ( character != null ) {
            character.PlayChannelingAbilityAudio( 0 );
        }
    }

    public void OnPlayChannelingAudio1()
    {
        if ( character != null ) {
            character.PlayChannelingAbilityAudio( 1 );
        }
    }

    public void OnVoice() {
        if( AssociatedSkill == null ) { CombatEngineTIO.Instance.OnCharacterVoicePlay(); }
        else { AssociatedSkill.PlayCharacterVoice(); }
   }

    int timesDeathCalled = 0;

    //Called by annimations for heroes
    public void OnDeathAnimFinishedPlaying()
    {
        // Clears the engine's static death-animation wait before any turn logic runs.
        CombatEngineTIO.WaitingOnDeathAnim = false;
        
        // We were part a quest! continue on
        TIO.Quests.QuestAndDialogueLoader.Instance.WaitOnCharacterAnimToFinish = false;

        // If all enemies are dead, advance the turn.
        if ( CombatEngineTIO.Instance.IsCombatActive ) {
            // Scans for a living enemy and stops at the first one; only when none is found does
            // the turn advance from here.
            var enemies = CombatEngineTIO.Instance.GetEnemies();
            bool anyEnemiesAlive = false;

            foreach (var enemy in enemies) {
                if (enemy.IsAlive) {
                    anyEnemiesAlive = true;
                    break;
                }
            }

            if( !anyEnemiesAlive ) {
                CombatEngineTIO.Instance.GoToNextTurn();
            }
        }
    }

    //Called by annimations for characters
    public void OnAnimFinishedButDontAdvanceTurn()
    {
        TIO.Quests.QuestAndDialogueLoader.Instance.WaitOnCharacterAnimToFinish = false;
    }

    public void OnMiscCallbackForAbility()
    {
        if (AssociatedSkill == null) {
			CombatEngineTIO.Instance.OnMiscCallbackForAbility();
        }
        else {
            AssociatedSkill.MiscCallback();
        }
    }

    public void OnAnimComplete() {
        TIO.Quests.QuestAndDialogueLoader.Instance.WaitOnCharacterAnimToFinish = false;

        // Attack completion is forwarded only in the Combat game state, though the quest wait
        // above is released in any state.
        if( StateManager.Instance.CurrentGameState == GameState.Combat ) {
            if( AssociatedSkill == null ) { CombatEngineTIO.Instance.OnAttackAnimComplete(); }
            else { AssociatedSkill.OnAttackAnimComplete(); }
        }
    }

    public void OnPlayAudio() {

        // Outside active combat the stage object chooses the sound from the last animation trigger
        // it used.
        if (CombatEngineTIO.Instance.IsCombatActive) {
            if (AssociatedSkill == null) { CombatEngineTIO.Instance.OnPlayAudio(); }
            else { AssociatedSkill.OnPlayAudio(); }
        }
        else {
            StageObject.PlaySoundBasedOnLastTriggerUsed();
        }
    }

    public void OnPlayGetHitAudio() {
        if (CombatEngineTIO.Instance.IsCombatActive) {
            if (AssociatedSkill == null) { CombatEngineTIO.Instance.OnPlayGetHitAudio(); }
            else { AssociatedSkill.PlayHitLandedSound(); }
        }
        else {
            StageObject.PlaySoundBasedOnLastTriggerUsed();
        }
    }

    /// <summary>
    /// On the death frame of certain enemies, instantiate a death icon above their head.
    /// </summary>
    public void OnShowDeathIcon() {
        if (character != null) {
            // Instantiate the death icon over the enemy's head, and positioned in world space (not on the canvas).
            GameObject.Instantiate(
                Loader.Instance.LoadAsset("Prefabs/Combat/SpriteEffects/DeathIcon/DeathIcon.prefab"),
                character.StageObject.GetCenterOfCharacterWorldPos(),
                Quaternion.identity);
        }
    }

    public void OnStep() {
        TioDungeons.Instance.PlayWalkSound(StageObject);
    }

    public void OnIdle() {
    }

    /// <summary>
    /// Only counts calls; nothing else in this handler reads the counter.
    /// </summary>
    public void OnDeathBleedAnim(){
        timesDeathCalled++;
    }
}
