/*
 * Hit effect whose Awake builds a palette swap from its sprite and two global magic effect
 * sprites.
 */
using UnityEngine;

class MagicHitEffect : AnimCallbackHelper
{
    PaletteSwap PaletteSwap;
    public SpriteRenderer Sprite;
    
    public void Awake() {

        // Sprite must already be assigned, for example in the inspector, before Awake runs.
        PaletteSwap = new PaletteSwap(Sprite, GlobalPrefabs.Instance.MagicEffectSprite, GlobalPrefabs.Instance.MagicEffectSpriteAlt);
    }

    public void SetType(DamageType t) {
        
       
    }
}
