using UnityEngine;

/// <summary>
/// Recolours a sprite through its palette-swap material: the base palette and the alternate
/// palettes (one row per palette index) are handed to the material, and ChangePalette picks the
/// row to draw with (0 is the sprite's own colours).
/// </summary>
public class PaletteSwap
{
    private SpriteRenderer mRenderer;
    private Texture2D mPalette;
    private Texture2D mPaletteAlt;

    public int CurrentPaletteIndex { get; private set; }

    public PaletteSwap(SpriteRenderer renderer, Texture2D palette, Texture2D paletteAlt)
    {
        mRenderer = renderer;
        mPalette = palette;
        mPaletteAlt = paletteAlt;
        if (mRenderer != null && mRenderer.material != null)
        {
            mRenderer.material.SetTexture("_Palette", mPalette);
            mRenderer.material.SetTexture("_PaletteAlt", mPaletteAlt);
        }
    }

    public PaletteSwap(SpriteRenderer renderer, Sprite palette, Sprite paletteAlt)
        : this(renderer, palette == null ? null : palette.texture, paletteAlt == null ? null : paletteAlt.texture)
    {
    }

    public void ChangePalette(int index)
    {
        CurrentPaletteIndex = index;
        if (mRenderer != null && mRenderer.material != null)
        {
            mRenderer.material.SetInt("_PaletteIndex", index);
        }
    }
}
