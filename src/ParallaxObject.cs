/*
 * Moves this object by the camera's movement since the last frame, reversed and scaled by
 * ParallaxValue, with the vertical part at three quarters, and eases it toward that target. The
 * static flag turns this on or off for every instance.
 */
using UnityEngine;

public class ParallaxObject : MonoBehaviour {

    public static bool UpdateParallax = false; 

    public float ParallaxValue = 16;
    private Vector3 previousCamPos;
    private Transform cam;


    public void Awake()
    {
        cam = Camera.main.transform;
        previousCamPos = cam.position;
    }

    public void Update()
    {   
        if (UpdateParallax)
        {
            var differX = (previousCamPos.x - cam.position.x) * ParallaxValue;
            var newX = transform.position.x + differX;

            var differY = (previousCamPos.y - cam.position.y) * ParallaxValue * 0.75f;
            var newY = transform.position.y + differY;
 
            transform.position = Vector3.Lerp(transform.position, new Vector3(newX, newY, transform.position.z), 0.8f * Time.deltaTime);
        }

        // The camera position is tracked even while parallax is off, so turning it back on causes
        // no jump.
        previousCamPos = cam.position;
    }
}
