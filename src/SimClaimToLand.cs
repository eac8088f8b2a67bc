/*
 * Records a ruler's claim on a city, its type, and whether it is being pressed.
 */
using UnityEngine;

public class SimClaimToLand
{
    public ClaimToLandType ClaimType;
    public CityDetails ClaimedArea;
    public bool IsClaimBeingPressed;
    public RulerPerson PersonWithClaim;
}
