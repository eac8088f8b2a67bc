/*
 * Plain data naming and describing a culture.
 */
using UnityEngine;

public class CultureDetails
{
    public string Name;
    public string Description;
}
