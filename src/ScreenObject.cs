using UnityEngine;

/// <summary>
/// Base of objects placed on the stage (the visible scene) by code, such as ability art.
/// </summary>
public class ScreenObject : MonoBehaviour
{
}
