using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using TinyTween;
using TIO;
using TIO.Quests;
using Newtonsoft.Json;

/// <summary>
/// Stage-side view of a combat unit: resolves child transforms under "Render", moves the unit
/// between hex cells, and drives outlines, warnings, turn markers, off-screen pointers and trigger
/// sounds.
/// </summary>
public class BaseUnitStageObject : BaseUnit
{
	/// <summary>
	/// Alpha given to the feet shadow sprite each time a stage object is bound; 0.38 leaves it
	/// mostly see-through.
	/// </summary>
	public static float SHADOW_ALPHA = .38f;

	private Transform mStageObjectFeet;
	private SpriteRenderer mStageShadow;
	private Transform mStageCenter;
	private Transform mStageHeadTrans;
    private GameObject Outline;
    private GameObject mTurnIndicator;
    public GameObject mMouseOverCollision;
    public GameObject[] EffectPrefabs;

    public SpriteRenderer CharacterSprite { get; private set; }

    public SpriteRenderer StageShadow { get { return mStageShadow; } }

    public Transform PiercingBloodPosition { get; private set; }
    public Transform BluntBloodPosition { get; private set; }
    public Transform SlashingBloodPosition { get; private set; }

	public GameObject CharacterObject {get; private set;}
    private Unit mUnit;

    [Serializable]
    public struct SoundsForTriggers
    {
        public string triggerName;
        public string soundEvent;
    }

    public SoundsForTriggers[] SoundTriggers;
    private GameObject mLight;

    public Texture2D Palette { get; protected set; }
    public Texture2D PaletteAlt { get; protected set; }
    public PaletteSwap PaletteSwapper { get; protected set; }

    /// <summary>
    /// Resolved lazily and cached, so the first read after Awake does the GetComponent lookup and
    /// later reads reuse it.
    /// </summary>
    public Unit CharacterUnit 
    {
        get 
        {
            if (mUnit == null)
            {
                mUnit = GetStageObject().GetComponent<Unit>();
            }
            return mUnit;
        }
    }

    public delegate void OnEnterCellDuringGradualMove(Cell c, BaseUnitStageObject u);

	public string LastTriggerUsed = "Awakening";

    public Transform StageObjectFeet
    {
        get
        {
            if (mStageObjectFeet == null)
            {
				mStageObjectFeet = transform.Find("Render/Feet");
            }
            return mStageObjectFeet;
        }
    }

    /// <summary>
    /// This is a extremely hacky function that isn't even being used for what I had originally planned (I had planned to use it down the line when we had
    /// an overworld)
    /// </summary>
    /// <param name="character"></param>
    public void SetAsUiObject(BaseClass character)
    {
        // Binds the class first because SetStageObject reads CharacterClass to decide whether to
        // load palettes.
        this.mCharacterClass = character;
        this.SetStageObject(this.gameObject);
        this.CharacterSprite.sortingLayerName = "UI";
        // The chained assignment sets both the object's layer and the sprite's sorting order to 5.
        this.CharacterSprite.gameObject.layer = this.CharacterSprite.sortingOrder = 5;
    }

    /// <summary>
    /// Filled in Awake from SoundTriggers; a later entry with the same trigger name overwrites an
    /// earlier one.
    /// </summary>
    private Dictionary<string,FModEvents> SoundTriggerEvents = new Dictionary<string, FModEvents>();

    /// <summary>
    /// Get the center of the character in worldspace
    /// </summary>
    /// <returns>Coordinates of the center of the character in worldspace</returns>
    public Vector3 GetCenterOfCharacterWorldPos()
    {
        // Unlike GetCenterOfCharacter, this does not look up the transform, so it relies on
        // SetStageObject or GetCenterOfCharacter having set mStageCenter.
        return mStageCenter.position;
    }

    /// <summary>
    /// Gets the center of the character as the object referring to it
    /// </summary>
    /// <returns>The center of character transform</returns>
    public Transform GetCenterOfCharacter()
    {
        if (mStageCenter == null)
        {
            mStageCenter = transform.Find("Render/centerOfCharacter");
        }
        return mStageCenter;
    }

    /// <summary>
    /// Gets the position of the top of the characters head
    /// </summary>
    /// <returns>The position of the top of the head</returns>
    public Vector3 GetHeadOfCharacterWorldPos()
    {
        // mStageHeadTrans is only set by SetStageObject, so this and GetHeadOfCharacter depend on
        // it having run with a non-null object.
        return mStageHeadTrans.position;
    }

    /// <summary>
    /// Gets the top of the characters head as an element
    /// </summary>
    /// <returns>The top of the head</returns>
    public Transform GetHeadOfCharacter()
    {
        return mStageHeadTrans;
    }

    /// <summary>
    /// Get the Rigidbody2d (may be used for collisions or physics interactions between characters?)
    /// </summary>
    /// <returns>The rigidbody2D of the referred to character</returns>
    public Rigidbody2D GetRididBody2D()
    {
        return GetStageObject().transform.GetComponent<Rigidbody2D>();
    }

    public override void Awake()
    {
        base.Awake();

        Rigidbody2D rigid = GetComponent<Rigidbody2D>();
        if (rigid == null)
        {
            rigid = GetComponentInChildren<Rigidbody2D>(true);
        }

        if (rigid != null)
        {
            // Kinematic keeps physics from pushing units around; position is set only by the move
            // coroutine and undo.
            rigid.bodyType = RigidbodyType2D.Kinematic;
        }

        ObstructionType = ObstructionTypeEnum.PARTIAL;

        // An unknown event name is logged and skipped, so one bad inspector entry does not stop
        // the rest from registering.
        foreach (SoundsForTriggers stt in SoundTriggers)
        {
            try
            {
                FModEvents e = (FModEvents)Enum.Parse(typeof(FModEvents), stt.soundEvent);
                SoundTriggerEvents[stt.triggerName] = e;
            }
            catch (Exception exma)
            {
                UnityEngine.Debug.LogError("Couldn't find a sound event = " + stt.soundEvent + " | " + exma.Message);
            }
        }
    }

	public void SetStageObject(GameObject obj)
    {
        // Passing null unbinds everything so later lookups see no stale references from a previous
        // stage object.
        if (obj == null)
        {
            this.mStageObjectFeet = null;
            this.mLight = null;
            this.mStageShadow = null;
            this.CharacterSprite = null;
            this.mStageCenter = null;
            this.mStageHeadTrans = null;
            this.PiercingBloodPosition = null;
            this.BluntBloodPosition = null;
            this.SlashingBloodPosition = null;
            this.mMouseOverCollision = null;
            this.CharacterObject = null;
            PaletteSwapper = null;
        }
        else
        {
            // All stage objects (player and enemies) need to have the same setup it seems... (probably good practice in general)

            this.CharacterObject = obj.transform.Find("Render/character").gameObject;
            this.CharacterSprite = this.CharacterObject.GetComponent<SpriteRenderer>();

            // Both palette images load asynchronously; the swapper is built by whichever callback
            // finishes second.
            if (CharacterClass != null && CharacterClass.HasAlternativePalettes)
            {
                Loader.Instance.LoadDynamicImage(CharacterClass.PaletteLocation + ".png", _paletteLoadDone);
                Loader.Instance.LoadDynamicImage(CharacterClass.PaletteAltLocation + ".png", _paletteAltLoadDone);
            }

            // The shadow may sit either under the character sprite or beside it; a prefab with
            // neither path throws here.
            if(obj.transform.Find("Render/character/feetCircle") == null)
            {
                this.mStageShadow = obj.transform.Find("Render/feetCircle").GetComponent<SpriteRenderer>();
            }
            else
            {
                this.mStageShadow = obj.transform.Find("Render/character/feetCircle").GetComponent<SpriteRenderer>();
            }

            this.mStageShadow.color = new Color(1f, 1f, 1f, SHADOW_ALPHA);
            this.mStageObjectFeet = obj.transform.Find("Render/Feet");
            this.mStageCenter = obj.transform.Find("Render/centerOfCharacter");
            this.mStageHeadTrans = obj.transform.Find("Render/head");
            if(obj.transform.Find("Render/Light") != null)
            {
                mLight = obj.transform.Find("Render/Light").gameObject;
                mLight.SetActive(false);
            }

            if(obj.transform.Find("Render/character/bloodCenter") != null)
            {
                this.PiercingBloodPosition = obj.transform.Find("Render/character/bloodCenter/piercing");
                this.BluntBloodPosition = obj.transform.Find("Render/character/bloodCenter/blunt");
                this.SlashingBloodPosition = obj.transform.Find("Render/character/bloodCenter/slash");
            }
            else
            {
                // Without a bloodCenter child, all three blood positions share the character
                // center so effects still have an anchor.
                Debug.Log("Couldn't find a place to put the characters blood anims so using their center of mass");
                this.SlashingBloodPosition = mStageCenter;
                this.PiercingBloodPosition = mStageCenter;
                this.BluntBloodPosition = mStageCenter;
            }

            if(obj.transform.Find("Render/Trigger") != null)
            {
                this.mMouseOverCollision = obj.transform.Find("Render/Trigger").gameObject;
                // Mouse-over collision starts disabled and must be switched on explicitly.
                this.SetMouseOverCollisionEnabled(false);
            }
        }
    }

    public void _paletteLoadDone(Sprite sprite, string[] meta, GameObject[] objects)
    {
        // The check below means the swapper is created only once, after both textures exist,
        // regardless of load order.
        Palette = sprite.texture;

        if (Palette != null && PaletteAlt != null && PaletteSwapper == null)
        {
            PaletteSwapper = new PaletteSwap(CharacterSprite, Palette, PaletteAlt);
            PaletteSwapper.ChangePalette(CharacterClass.CurrentPaletteIndex);
        }
    }

    public void _paletteAltLoadDone(Sprite sprite, string[] meta, GameObject[] objects)
    {
        // The alternate palette is duplicated, presumably so swapping can write to it without
        // touching the loaded asset.
        PaletteAlt = Utility.DuplicateTexture(sprite.texture);

        if (Palette != null && PaletteAlt != null && PaletteSwapper == null)
        {
            PaletteSwapper = new PaletteSwap(CharacterSprite, Palette, PaletteAlt);
            PaletteSwapper.ChangePalette(CharacterClass.CurrentPaletteIndex);
        }
    }

    public void ToggleLight(bool visible)
    {
        if (mLight != null)
        {
            mLight.SetActive(visible);
        }
    }

    public void ShowTurnIndicator()
    {
        // Clears any existing marker first so repeated calls leave only one indicator.
        HideTurnIndicator();

        if (CharacterClass.IsGoodGuy)
        {
            // Instantiated at the origin and then reparented keeping world position, after which
            // localPosition places it 60 units above the head.
            mTurnIndicator = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/AllyTurnIndicator.prefab"), Vector3.zero, Quaternion.identity);
        }
        else
        {
            mTurnIndicator = GameObject.Instantiate(Loader.Instance.LoadAsset("Prefabs/UI/Combat/EnemyTurnIndicator.prefab"), Vector3.zero, Quaternion.identity);
        }

        mTurnIndicator.transform.SetParent(GetHeadOfCharacter(), true);
        mTurnIndicator.transform.localPosition = new Vector3(0f, 60f, 0f);
    }

    public void HideTurnIndicator()
    {
        if (mTurnIndicator != null)
        {
            // The field is not cleared here; the destroyed object compares equal to null in Unity,
            // so the next check still passes.
            Destroy(mTurnIndicator);
        }
    }

    public void MoveToNewLocationGradually(Cell newCell, float time, bool showWalkingAnimation, bool turnToFaceDirection, float delay)
    { 
        MoveToNewLocationGradually(newCell, time, showWalkingAnimation, turnToFaceDirection, delay, 0, true, false);
    }

    /// <summary>
    /// Moves to newCell over time seconds without the walking animation, facing the way it goes.
    /// With hasItFinishedMovingCallback the turn ends once the move is done.
    /// </summary>
    public void MoveToNewLocationGradually(Cell newCell, float time = 0.1f, bool hasItFinishedMovingCallback = false)
    {
        MoveToNewLocationGradually(newCell, time, false, true, 0, 0, false, hasItFinishedMovingCallback);
    }

    /// <summary>
    /// Fun coroutine that we can use to smoothly move the character to their new position over a short few seconds
    /// </summary>
    /// <param name="newCell">The new location for the unit (ie where you typically want the unit to go)</param>
    /// <param name="time">The time the move should take</param>
    /// <param name="showWalkingAnimation">Whether to show the walking animation</param>
    /// <param name="turnToFaceDirection">Whether to face in the direction on the x moving the unit</param>
    /// <param name="delay">How long to wait before moving the unit</param>
    public void MoveToNewLocationGradually(Cell newCell, float time, bool showWalkingAnimation, bool turnToFaceDirection, float delay, int endingDirectionFacing, bool isAKnockback) {
    	MoveToNewLocationGradually(newCell, time, showWalkingAnimation, turnToFaceDirection, delay, endingDirectionFacing, isAKnockback, false);
    }

    public void MoveToNewLocationGradually(Cell newCell, float time, bool showWalkingAnimation, bool turnToFaceDirection, float delay, int endingDirectionFacing, bool isAKnockback, bool endTurn)
    {
        // Outside active combat the move always runs; in combat the target must be free, valid,
        // the unit alive, and a knockback is refused if the class resists it.
        if (CombatEngineTIO.Instance.IsCombatActive == false || (newCell != null && !newCell.IsTaken && newCell.ValidHexInCombat && CharacterClass != null && CharacterClass.IsAlive && (!isAKnockback || !CharacterClass.ResistKnockback)))
        {
            StartCoroutine(_moveToNewLocationGradually(newCell, time, showWalkingAnimation, turnToFaceDirection, delay, endingDirectionFacing, endTurn));
        }
    }

    /// <summary>
    /// The actual coroutine for moving the player character to a new AbstractCell
    /// </summary>
    /// <param name="destinationCell">The AbstractCell that the player character is going to</param>
    /// <param name="time">The time it should take to move to the AbstractCell</param>
    /// <param name="showWalkingAnimation">Whether to show the walking animation or not</param>
    /// <param name="turnToFaceDirection">Whether to change the x scaling of the character to face in the direction they are moving</param>
    /// <param name="delay">A delay before moving to the next cell</param>
    /// <returns></returns>
    IEnumerator _moveToNewLocationGradually(Cell destinationCell, float time, bool showWalkingAnimation, bool turnToFaceDirection, float delay, int endingDirectionFacing, bool endTurn)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        // The facing test below compares against the current cell's position, not the transform,
        // so a unit mid-offset still faces by cell.
        Vector3 person1Pos = this.transform.position;

        Vector3 destination = destinationCell.transform.position;

        bool movingRight = destination.x > Cell.transform.position.x;

        if (turnToFaceDirection)
        {
            SetFacing(movingRight);
        }

        if (showWalkingAnimation)
        {
            SetAnimFloat("Speed", 1f);
        }

        if (time > 0)
        {
            Vector2Tween tween = new Vector2Tween();
            // The tween runs in 2D; z is handled separately because Update recomputes depth every
            // frame.
            tween.Start(this.transform.position, destination, time, ScaleFuncs.Linear);

            float rTime = 0f;

            List<Cell> cellsHit = new List<Cell>();
            cellsHit.Add(Cell);

            while (tween.State == TweenState.Running)
            {
                rTime += Time.deltaTime;

                tween.Update(Time.deltaTime);
                Vector2 newPos = tween.CurrentValue;

                // The z written here is overwritten by Update in combat, which sets depth from the
                // y position.
                this.transform.position = new Vector3(newPos.x, newPos.y, this.transform.position.z - 10f);
                rTime = 0f;

                // Also check to see if we're colliding with anything here.
                Cell c = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(transform.position, false);

                // Raises an enter event once per intermediate cell crossed; the start cell is
                // pre-added and the destination is raised after arrival.
                if (destinationCell != c && !cellsHit.Contains(c))
                {
                    EventManager.Instance.TriggerOnEnterCombatCellEvent(c, CharacterClass);
                    cellsHit.Add(c);
                }

                // With time zero or less the loop is skipped and the unit snaps to the destination
                // below.
                yield return 0;
            }

        }

        if (showWalkingAnimation)
        {
            SetAnimFloat("Speed", 0f);
        }

        if (endingDirectionFacing != 0)
        {
            // 1 faces right, any other non-zero value faces left, and 0 keeps the facing chosen
            // during the move.
            SetFacing(endingDirectionFacing == 1);
        }

        // Assumes every combat cell is a MyHexagon; another Cell type would throw on the next
        // line.
        MyHexagon mh = Cell as MyHexagon;
        mh.MarkAsTurnover();
        mh.HideAll();

        // A cell holding an obstacle stays taken after the unit leaves it.
        if (mh.Obstacle == null)
        {
            Cell.IsTaken = false;
        }

        // The exit event is raised for the old cell before Cell is reassigned, so listeners still
        // see the previous cell.
        EventManager.Instance.TriggerOnExitCombatCellEvent(Cell, CharacterClass);
        Cell = destinationCell;
        // A unit that died during the move does not occupy its destination.
        if (CharacterClass.IsAlive)
        {
            Cell.IsTaken = true;
        }

        // Snaps to the exact cell centre to remove any drift left by the tween.
        this.transform.position = Cell.transform.position; //These need to be synced up

        QuestAndDialogueLoader.Instance.WaitOnCharacterAnimToFinish = false;
        EventManager.Instance.TriggerOnEnterCombatCellEvent(Cell, CharacterClass);

        if (endTurn)
        {
            // The turn advances only after the move and cell events have finished.
            CombatEngineTIO.Instance.GoToNextTurn();
        }
    }

    /// <summary>
    /// Gets the general object that appears to housing the Stage Object
    /// </summary>
    /// <returns>The object that is the parent of the Stage Object</returns>
    public GameObject GetStageObject()
    {
        return gameObject;
    }

    /// <summary>
    /// Get's the position of the speech bubble on the stage objects.
    /// </summary>
    /// <returns>World coordinates of where the speech bubble should go</returns>
    public virtual Vector3 GetPositionOfSpeechBubble()
    {
        return this.GetStageRenderTransform().Find("SpeechBubble").position;
    }

    /// <summary>
    /// Gets the position of the render object. Useful if the parent Stage Object has 'variables'
    /// that we want to return the character end object. I think this also has a variable name for the
    /// parent.
    /// </summary>
    /// <returns></returns>
    public Transform GetStageRenderTransform()
    {
        // Assumes the render root is the first child of the stage object.
        return this.gameObject.transform.GetChild(0);
    }

    /// <summary>
    /// Returns the Stage Objects parent name - should do GetStageObject, I think.
    /// Funny the "FacePositionTrans" holds data on response banners from character
    /// </summary>
    /// <returns>StageObject</returns>
    public Transform GetStageObjectCharacterTransform()
    {
        return this.gameObject.transform;
    }

    /// <summary>
    /// Gets the localposition of the Stage Object, be useful if the Stage Object has
    /// parents its under
    /// </summary>
    /// <returns>Localposition of the stage object reached through the route, and then the stageobject</returns>
    public Vector3 GetStagePosition()
    {
        return this.GetStageObjectCharacterTransform().localPosition;
    }

    /// <summary>
    /// Camera position for zooming in focused triggers
    /// </summary>
    /// <returns>world position a camera can focus on for zooming and background effects</returns>
    public Vector3 GetCameraFocusPosition()
    {
        Vector3 pos = GetStageObjectCharacterTransform().position;
        // Lifts the focus point 50 units above the feet, towards the body.
        pos.y += 50f;
        return pos;
    }

    public virtual bool IsFacingRight { get { return transform.localScale.x > 0; } }

    /// <summary>
    /// Facing is encoded in the sign of localScale.x; magnitude is preserved so sprite size is
    /// unchanged.
    /// </summary>
    public void SetFacing(bool facingRight)
    {
        Vector3 scl = transform.localScale;

        if (facingRight)
        {
            scl.x = Mathf.Abs(scl.x);
        }
        else
        {
            scl.x = Mathf.Abs(scl.x) * -1;
        }

        transform.localScale = scl;
    }

    /// <summary>
    /// Gets the position of the stage object (whereever it has been moved to)
    /// </summary>
    /// <returns>World coordinates of the Stage Object</returns>
    public Vector3 GetPosition()
    {
        return this.GetStageObjectCharacterTransform().position;
    }

    /// <summary>
    /// Get the collision circle for the Stage Object - not sure whether this is
    /// required any more, given it may be more intuitive to use the Square grid for collisions
    /// </summary>
    /// <returns>Game object associated with the rigidbody of the unit that controls collisions</returns>
    public GameObject GetCollisionCircle()
    {
        Transform stageTransform = this.GetStageObjectCharacterTransform().Find("Render/Collision");

        if (stageTransform != null)
        {
            return stageTransform.gameObject;
        }

        return null;
    }

    /// <summary>
    /// This is clearly not used, but throw a warning if a player character tries to enable collision
    /// </summary>
    public void EnableCollision()
    {
        Debug.LogWarning("Trying to enable collision on a player character. We no longer need collision on players since removing walking around freeform in dungeons!");
    }

    public void SetMouseOverCollisionEnabled(bool enabled)
    {
        if (mMouseOverCollision)
        {
            mMouseOverCollision.SetActive(enabled);
        }
    }

    /// <summary>
    /// Disable the colliders for the character. Probably simply not using the game object and instead simply move it somewhere else
    /// (probably some place that has no collisions by default, nice and easy)
    /// </summary>
    public void DisableCollision()
    {
        GameObject stageCollider = this.GetCollisionCircle();

        if (stageCollider != null)
        {
            stageCollider.SetActive(false);
        }

        if (CombatEngineTIO.Instance.IsCombatActive)
        {
        }
    }

    /// <summary>
    /// get the animator object for model both the player character object and the npc character object
    /// either to change stages or perform npc animations
    /// </summary>
    /// <returns>The animator object from the characterstage object</returns>
    public Animator GetAnimator()
    {
        Transform animatorTransform = this.GetStageObject().transform.Find("Render/character");
        return animatorTransform.GetComponent<Animator>();
    }

    public void ShowOutline(bool visible)
    {
        ShowOutline(visible, Color.cyan, true);
    }

    /// <summary>
    /// Show/hide the outline for the character
    /// </summary>
    /// <param name="visible">Whether to show or hide the sprite outline</param>
    public void ShowOutline(bool visible, Color color, bool flash = false)
    {
        // Any previous outline is destroyed first, so a call with visible true replaces rather
        // than stacks outlines.
        Destroy(Outline);

        // Cyan marks the normal selection highlight in the turn order; other colors are passed as
        // a non-default highlight.
        GameObject.FindGameObjectWithTag("TurnOrder").GetComponent<TurnOrderUI>().SetHighlighted(CharacterClass, visible, color == Color.cyan);

        if (!visible)
        {
            mOutlineFlashing = false; // Ensure coroutine stops
        }
        else
        {
            Outline = GlobalPrefabs.Instance.CreateOutlineOnObject(CharacterObject.transform);
        }

        if (Outline != null)
        {
            SpriteOutliner outliner = Outline.GetComponent<SpriteOutliner>();
            outliner.SetColor(color);
        }

        if (mFlashRoutine != null)
        {
            StopCoroutine(mFlashRoutine);
            mFlashRoutine = null;
            mOutlineFlashing = false;
        }

        // The mOutlineFlashing check stops a second flash coroutine from starting while one is
        // already running.
        if (visible && flash && !mOutlineFlashing)
        {
            mFlashRoutine = StartCoroutine(FlashOutline(color));
        }
    }

    private bool mOutlineFlashing;
    private Coroutine mFlashRoutine;

    private IEnumerator FlashOutline(Color color)
    {
        mOutlineFlashing = true;
        SpriteOutliner spriteOutline = Outline.GetComponent<SpriteOutliner>();
        float timer = 0f;
        while (mOutlineFlashing)
        {
            timer += Time.deltaTime * 5f;
            // Power swings between 1.7 and 2.7 (2.2 plus or minus 0.5), with the phase advancing 5
            // radians per second.
            spriteOutline.SetPower(Mathf.Sin(timer) * .5f + 2.2f);
            yield return null;
        }
    }

    public bool ShowingFriendlyFireWarning { get; set; }

    private bool ActiveWarningShowingRoutine = false;

    public void ShowFriendlyFireWarning()
    {
        ShowingFriendlyFireWarning = true;
        // A running routine already watches ShowingFriendlyFireWarning, so setting it true is
        // enough to keep it going.
        if (!ActiveWarningShowingRoutine)
        {
            StartCoroutine(ShowFriendlyFireWarningAnim());
        }
    }

    private IEnumerator ShowFriendlyFireWarningAnim()
    {
        ActiveWarningShowingRoutine = true;

        GameObject.FindGameObjectWithTag("TurnOrder").GetComponent<TurnOrderUI>().SetHighlighted(CharacterClass, true, false);

        GameObject fillObject = GlobalPrefabs.Instance.CreateFillOnObject(CharacterObject.transform);
        SpriteOutliner fillOutline = fillObject.GetComponent<SpriteOutliner>();
        float timer = 0f;
        // Runs until something else sets ShowingFriendlyFireWarning false; then the fill and
        // highlight are removed.
        while (ShowingFriendlyFireWarning)
        {
            timer += Time.deltaTime * 8f;
            // Alpha oscillates between 0.25 and 0.75 at 8 radians per second.
            fillOutline.SetAlpha(Mathf.Sin(timer) * .25f + .5f);
            yield return null;
        }
        Destroy(fillObject);

        GameObject.FindGameObjectWithTag("TurnOrder").GetComponent<TurnOrderUI>().SetHighlighted(CharacterClass, false, false);

        ActiveWarningShowingRoutine = false;
    }

    public void PlaySoundBasedOnLastTriggerUsed()
    {
        bool playedSound = false;
        // A skill whose animation matches the last trigger plays its own audio and takes priority
        // over the trigger sound table.
        if (CharacterClass != null)
        {
            foreach (BaseSkill b in CharacterClass.GetSkills())
            {
                if (b.AnimationName == LastTriggerUsed)
                {
                    b.OnPlayAudio();
                    playedSound = true;
                    break;
                }
            }
        }

        if (!playedSound && LastTriggerUsed != null && LastTriggerUsed != string.Empty)
        {   
            if (SoundTriggerEvents.ContainsKey(LastTriggerUsed))
            {
                FModEvents e = SoundTriggerEvents[LastTriggerUsed];
                // FModEvents.Count is treated as "no sound" and never played.
                if (e != FModEvents.Count)
                {
                    FModSounds.Instance.PlayOneShot(e, transform.position);
                }
            }

        }

        // Cleared after every call so the same trigger does not replay its sound.
        LastTriggerUsed = string.Empty;
    }

    public void SetAnimFloat(string anim, float val)
    {
        Animator anims = GetAnimator();
        if (anims != null)
        {
            anims.SetFloat(anim, val);
        }
    }

    private GameObject OffScreenPointer;

    private void Update()
    {
        if (GameSceneManager.Instance.CurrentWorldState == WorldState.COMBAT)
        {
            // Depth is derived from local y so lower units draw in front; with y 100, offset O and
            // AdditionalZ 1, z is (50 + O) * 0.5 + 50.
            this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, 
                ((((this.transform.localPosition.y * .5f) + PropWithZ.OFFSET_VALUE)) * .5f) + (AdditionalZ*50f));


            //On and off screen target showing
            if (StateManager.Instance.CurrentGameState == GameState.Combat && mStageCenter != null && CharacterClass != null && CharacterClass.IsAlive)
            {
                // minimumX is the camera's left screen edge in world units; adding ScreenWidth
                // gives the right edge.
                float minimumX = CameraAnimManager.Instance.CameraPosition.x - Utility.ScreenWidth * .5f;
                if (transform.position.x > minimumX + Utility.ScreenWidth) //Off screen to the right show pointer
                {
                    if (OffScreenPointer == null)
                    {
                        GameObject prefab = CharacterClass.IsGoodGuy ? TioDungeons.Instance.CharacterPointerAllyPrefab : TioDungeons.Instance.CharacterPointerEnemyPrefab;
                        OffScreenPointer = GameObject.Instantiate(prefab, CombatEngineTIO.Instance.CombatUi);
                    }
                    var cRect = CombatEngineTIO.Instance.CombatUi.GetComponentInParent<Canvas>().GetComponent<RectTransform>();

                    Vector2 pos = Utility.GetScreenPosFromWorldPosWithCanvas(transform.position, cRect, false);
                    // Keeps the pointer 110 units from the right edge while following the
                    // character's screen height.
                    OffScreenPointer.GetComponent<RectTransform>().anchoredPosition = new Vector2(Utility.ScreenWidth - 110f, pos.y);
                }
                else if (transform.position.x - 50f < minimumX) //Doing 50f is cheating, but we grab it from left corner of the character and not the center (which is needed to be off screen)
                {
                    if (OffScreenPointer == null)
                    {
                        GameObject prefab = CharacterClass.IsGoodGuy ? TioDungeons.Instance.CharacterPointerAllyPrefab : TioDungeons.Instance.CharacterPointerEnemyPrefab;
                        OffScreenPointer = GameObject.Instantiate(prefab, CombatEngineTIO.Instance.CombatUi);
                        // Left-side pointers are mirrored on x, only at creation; a pointer
                        // created on the right and reused on the left keeps its right-facing
                        // scale.
                        OffScreenPointer.transform.localScale = new Vector3(-1f, 1f, 1f);
                    }
                    var cRect = CombatEngineTIO.Instance.CombatUi.GetComponentInParent<Canvas>().GetComponent<RectTransform>();

                    Vector2 pos = Utility.GetScreenPosFromWorldPosWithCanvas(transform.position, cRect, false);
                    OffScreenPointer.GetComponent<RectTransform>().anchoredPosition = new Vector2(110f + 50f, pos.y);
                }
                else
                {
                    if (OffScreenPointer != null)
                    {
                        GameObject.Destroy(OffScreenPointer);
                        OffScreenPointer = null;
                    }
                }
            }
            else
            {
                if (OffScreenPointer != null)
                {
                    GameObject.Destroy(OffScreenPointer);
                    OffScreenPointer = null;
                }
            }

            // Ctrl+Z is checked on every unit, but AttemptUndoMovement only acts for the unit
            // whose turn it is.
            if (CharacterClass != null && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Z))
            {
                AttemptUndoMovement();
            }


        }
    }

    public void AttemptUndoMovement()
    {
        if (StateManager.Instance.CurrentGameState == GameState.Combat && CombatEngineTIO.Instance.GetCurrentCharactersTurn() == CharacterClass && CharacterClass.CanUndoMovement && (CombatEngineTIO.Instance.CellGrid.CellGridState is CellGridStateWaitingForInput || CombatEngineTIO.Instance.CellGrid.CellGridState is CellGridStateAbilitySelected))
        {
            // Undo is refused mid-move and when no start cell was recorded for the turn.
            if (!isMoving && CellAtStartOfTurn != null)
            {
                CombatEngineTIO.Instance.RemoveMovedCharacter(CharacterClass);
                CanStillMove = true;
                Cell.MarkAsTurnover();
                // The current cell is freed before the start cell is claimed, so a unit that did
                // not move ends with its cell taken.
                Cell.IsTaken = false;
                Cell = CellAtStartOfTurn;
                Cell.IsTaken = true;
                Cell.MarkAsCurrentTurn();
                CharacterClass.StageObject.SetFacing(FacingRightOnStartOfTurn);

                transform.position = Cell.transform.position;

                // Returns the grid to unit-selected so the player can move again.
                CombatEngineTIO.Instance.CellGrid.CellGridState = new CellGridStateUnitSelected(CombatEngineTIO.Instance.CellGrid, this);
            }
        }
    }
}
