/*
 * Scrolls a sprite's _BumpMap texture offset each frame at speedY units per second to animate a
 * water surface.
 */
using UnityEngine;

public class WaterEffectAnim : MonoBehaviour
{
    private Material mat;
    private float offsetX;
    private float offsetY;
    public float speedX = 1f;
    public float speedY = 1f;

    public void Start()
    {
        // The material is fetched once so that Update can change its offset every frame.
        mat = GetComponent<SpriteRenderer>().material;
    }

    void Update()
    {
        offsetY += Time.deltaTime * speedY;
        mat.SetTextureOffset("_BumpMap", new Vector2(offsetX, offsetY));
    }
}
