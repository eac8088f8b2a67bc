/*
 * An empty MonoBehaviour, useful only as a component on objects.
 */
using UnityEngine;

public class CombatAreaCollider : MonoBehaviour
{

}
