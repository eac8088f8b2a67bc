using UnityEngine;

/// <summary>
/// Data holder class to hold data for taunt, so we can clean up Taunt() call a bit
/// </summary>
public class TauntedData
{
    public BaseClass TauntedBy;
    public BaseClass Taunted;
    /// <summary>
    /// Range is only stored here.
    /// </summary>
    public int Range;
    int CurRound = 0;
    public TauntType Type;
    public int NumRoundsToLast = 1;

    /// <summary>
    /// Checks to see if character is being taunted for special cases with taunt.
    /// </summary>
    /// <returns>True, if character is taunted; false if he is not.</returns>
    public bool GetIsTaunted()
    {
        // Only ANY and TAKE_ATTACK_FROM_TARGET count as taunted. Every other type returns false.
        switch( Type ) {
            case TauntType.ANY:
                return true;
            case TauntType.TAKE_ATTACK_FROM_TARGET:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Taunted data has a current count on how many rounds it
    /// has lasted. This returns true to determine if it's done
    /// or not.
    /// </summary>
    /// <returns>true if taunted data is done, else false</returns>
    public bool AddTauntRoundCounter(){

        // Compares before incrementing: with NumRoundsToLast 1, the first call returns false and
        // the second returns true.
        if( CurRound++ >= NumRoundsToLast ) {
            return true;
        } else {
            return false;
        }

    }

}
