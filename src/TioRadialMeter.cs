using UnityEngine;

/// <summary>
/// A round meter whose fill shows a 0-1 fraction.
/// </summary>
public class TioRadialMeter : MonoBehaviour
{
}
