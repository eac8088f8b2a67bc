/*
 * Declares ScoutingUi, a MonoBehaviour with no members of its own.
 */
using UnityEngine;

public class ScoutingUi : MonoBehaviour
{
    
}
