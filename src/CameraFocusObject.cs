using UnityEngine;

/// <summary>
/// One queued camera animation: a pan to pos held for focusLength seconds, optionally with a
/// shake whose intensity falls by shakeDecay each frame. With endOnShake the animation ends when
/// the shake dies out instead of on the timer. The camera manager fills startPos and startQuat
/// when it starts the animation.
/// </summary>
public class CameraFocusObject
{
    public Vector3 pos;
    public float panSpeed;
    public float focusLength;
    public float shakeIntensity;
    public float shakeDecay;
    public bool endOnShake;
    public bool isRunning;
    public Vector3 startPos;
    public Quaternion startQuat;

    public CameraFocusObject(Vector3 position, float panSpeed, float focusLength)
        : this(position, panSpeed, focusLength, 0f, 0f, false)
    {
    }

    public CameraFocusObject(Vector3 position, float panSpeed, float focusLength, float shakeIntensity, float shakeDecay, bool endOnShake)
    {
        this.pos = position;
        this.panSpeed = panSpeed;
        this.focusLength = focusLength;
        this.shakeIntensity = shakeIntensity;
        this.shakeDecay = shakeDecay;
        this.endOnShake = endOnShake;
    }
}
