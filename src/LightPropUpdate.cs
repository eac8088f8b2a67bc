using UnityEngine;

public class LightPropUpdate : MonoBehaviour
{
    SpriteRenderer sprite;
    float AmbientIntensity;
    float baseAlpha;


    // Start is called before the first frame update
    void Start()
    {

        // The ambient intensity is cached here, so the check in Update never sees later light
        // changes.
        sprite = GetComponent<SpriteRenderer>();
        baseAlpha = sprite.color.a;

        AmbientIntensity = TioDungeons.Instance.AmbientLight.intensity;

        
    }

    private void Update()
    {


        // This runs every frame, and each frame sets the alpha from the alpha cached at start.
        if (AmbientIntensity > 0.6f)
        {
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, baseAlpha * 0.25f);
        }
    }
}
