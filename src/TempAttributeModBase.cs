/*
 * Base for temporary effects that last a number of rounds and can run extra per-tick effects
 * through an event. The constructor subscribes to element-cast events, and Shutdown unsubscribes
 * and clears the per-tick event, so every instance made with a character should be shut down. The
 * turn logic works in two steps: ProcessNextTurn triggers the per-tick effect, and
 * ProcessEndOfTurn advances the round counter and reports expiry.
 */
using UnityEngine;

public class TempAttributeModBase  {

    public delegate void ExtraEffectPerTick( BaseClass character, TempAttributeModBase burn );
    public event ExtraEffectPerTick TriggerExtraEffectPerTick;

    protected string mResourceIcon;
    protected string mName;
    protected string mDescription;

    protected int mRoundsToLast;
    protected int mCurrentRound;

    protected BaseClass mCharacter;
    protected BaseClass mSecondaryCharacter;

    protected string mResourcePrefab = string.Empty;

    public TempAttributeModBase() {
        // Does not subscribe to events or set a character, so Character stays null.
        Debug.LogWarning( "We made a temp attribute mod but didn't assign a character in the constructor" );
    }

    public TempAttributeModBase( BaseClass character, BaseClass secondaryCharacter, int roundsTolast ) {
        Value = 0;
        mCharacter = character;
        mRoundsToLast = roundsTolast;
        mSecondaryCharacter = secondaryCharacter;
	    EventManager.Instance.OnCastElementTypeOnCell += OnElementCastOnCell;
    }

    public virtual int Value { get; set; }
    public BaseClass Character { get { return mCharacter; } }
    public BaseClass SecondaryCharacter { get { return mSecondaryCharacter; } }
    public int RoundsToLast { get { return mRoundsToLast; } }
    public int CurrentRound { get { return mCurrentRound; } set {mCurrentRound = value;} }

    public virtual bool OnDamageReceived() { return false; }

    public virtual void Shutdown() {
        // Dropping every per-tick subscriber keeps handlers from holding on to a finished effect.
        TriggerExtraEffectPerTick = null;
	    EventManager.Instance.OnCastElementTypeOnCell -= OnElementCastOnCell;
    }

    /// <summary>
    /// A hook for subclasses; it does nothing by default.
    /// </summary>
    protected virtual void OnElementCastOnCell( Cell cell, ElementType element ) {
    }

    /// <summary>
    /// Can override this to do things like
    /// play an animation at specific times
    /// If you don't want any particular
    /// effect, simply call the base class
    /// to do what it normally does
    /// </summary>
    /// <param name="character">character to play action on - so go character.StageObject.PlayAnimation( "burnAnim" );</param>
    /// <returns>true if condition is complete</returns>
    public virtual bool ProcessNextTurn( BaseClass character ){

        // The base only raises the extra-effect event and never reports completion.
        if( TriggerExtraEffectPerTick != null ){ TriggerExtraEffectPerTick( character, this ); }
        return false;
    }

    public virtual bool ProcessEndOfTurn() {

        // A duration of -1 means the effect never expires through this method.
        if( mRoundsToLast == -1 ) { return false; }

        ++mCurrentRound;
        // With mRoundsToLast 3, successive calls return false, false, then true.
        if( mCurrentRound < mRoundsToLast ) { return false; }

        return true;
    }

    public string Name {
        get { return mName; }
    }

    public virtual string Description {
        get { return mDescription; }
    }

    public string ResourceIcon {
        get { return mResourceIcon; }
    }

    public string ResourcePrefab {
        get { return mResourcePrefab; }
    }

}
