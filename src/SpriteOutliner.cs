using UnityEngine;

/// <summary>
/// Drives the outline (or fill) drawn around a character sprite: its colour, its alpha and the
/// power (thickness) of the outline shader.
/// </summary>
public class SpriteOutliner : MonoBehaviour
{
    private SpriteRenderer mRenderer;

    private SpriteRenderer Renderer
    {
        get
        {
            if (mRenderer == null)
            {
                mRenderer = GetComponent<SpriteRenderer>();
            }
            return mRenderer;
        }
    }

    public void SetColor(Color color)
    {
        Renderer.color = color;
    }

    public void SetAlpha(float alpha)
    {
        Color color = Renderer.color;
        color.a = alpha;
        Renderer.color = color;
    }

    public void SetPower(float power)
    {
        if (Renderer.material != null)
        {
            Renderer.material.SetFloat("_Power", power);
        }
    }
}
