/*
 * An empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;
using Yarn.Unity;

public class PlayerDialogueObject : MonoBehaviour {
}
