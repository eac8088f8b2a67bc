using UnityEngine;

public class LightProp : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

        // Requires a SpriteRenderer on the same object. Without one, prop is null and the color
        // access below throws.
        SpriteRenderer prop = GetComponent<SpriteRenderer>();


        // Checked once at start; later changes in ambient light are ignored.
        if (TioDungeons.Instance.AmbientLight.intensity > 0.6f)
        {
            prop.color = new Color(prop.color.r, prop.color.g, prop.color.b, prop.color.a*5.25f);
        }
    }
}
