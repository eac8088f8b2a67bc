/*
 * Plain data holder pairing a city with a float distance.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CityDistanceObject
{
    public float Distance;
    public CityDetails City;
}
