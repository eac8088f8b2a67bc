/*
 * Holds the start and end days of a non-aggression pact.
 */
using UnityEngine;

public class SimNonAgressionPact
{
    public int StartDate;
    public int EndDate;
}
