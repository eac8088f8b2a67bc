/*
 * Holds one bounty against the player: the people carrying it, its reward, its expiry day, and the
 * events to spawn after a bribe or on expiry. It also turns the stored per-person amount into a
 * bribe cost.
 */
using System.Collections.Generic;

public class BountyAgainstPlayer
{
    public int BribeMultiplier;
    public string BountyDescription;
    public List<BountyOnPerson> Characters = new List<BountyOnPerson>();
    public List<BountyOnPerson> HadBountyRemoved = new List<BountyOnPerson>();
    public string BountyCreator;
    public BountySource Source;
    public BountySeverity Severity;
    public bool CanBeBribed = true;
    public bool IsBountyInfoKnown = false;
    /// <summary>
    /// Stays -1 until AddBounty sets an absolute day.
    /// </summary>
    public int ExpirationDate = -1;
    public string EventToSpawnAfterBribing;
    public string EventToSpawnAfterExpiration;
    public List<Kingdom> EffectedKingdoms = new List<Kingdom>();

    /// <summary>
    /// Needs at least one character. For example, amount 50 with multiplier 3 gives 150.
    /// </summary>
    public int GetBribeAmount()
    {
        return Characters[0].Amount * BribeMultiplier;
    }

    public int GetBribeAmount(BaseClass character)
    {
        for (int i = 0; i < Characters.Count; i++)
        {
            // Characters are matched with ==, and the method returns 0 when none matches.
            if(Characters[i].Character == character)
            {
                return Characters[i].Amount * BribeMultiplier;
            }
        }

        return 0;
    }
}
