/*
 * Holds one character's current and temporary hate values.
 */
using UnityEngine;

public class EnemyHateObject  {

    public float CurrentHate;
    public float TempHate;
    public BaseClass Character;
}
