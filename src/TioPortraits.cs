/*
 * Draws a character portrait from ten stacked Image layers under one CanvasGroup. Enemies show a
 * single sprite on the base layer with every other layer hidden. Heroes turn all layers back on
 * and take each layer's sprite from the sprite set for their face type, using the hero's own index
 * for that layer. FadeInPortrait raises the group's alpha from 0 to 1 with a tween coroutine, so
 * all layers fade together.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TioPortraits : MonoBehaviour
{
    [SerializeField] private Image Base;
    [SerializeField] private Image Aging;
    [SerializeField] private Image Eyes;
    [SerializeField] private Image Scars;
    [SerializeField] private Image Tattoos;
    [SerializeField] private Image Eyebrows;
    [SerializeField] private Image Hair;
    [SerializeField] private Image Apparel;
    [SerializeField] private Image Headwear;
    [SerializeField] private Image FacialHair;
    [SerializeField] private CanvasGroup Group;

    public void Awake()
    {
    }

    /// <summary>
    /// Shows a single sprite on the base layer and hides all others; SetCharacter turns them
    /// back on when a hero is shown.
    /// </summary>
    public void SetImage(Sprite image)
    {
        Base.overrideSprite = image;
        Aging.enabled = false;
        Eyes.enabled = false;
        Scars.enabled = false;
        Tattoos.enabled = false;
        Eyebrows.enabled = false;
        Hair.enabled = false;
        Apparel.enabled = false;
        Headwear.enabled = false;
        FacialHair.enabled = false;
    }

    /// <summary>
    /// StartCoroutine needs this GameObject to be active. Alpha is set to 0 at once, so the full
    /// portrait does not show before the tween begins.
    /// </summary>
    public void FadeInPortrait()
    {
        Group.alpha = 0;
        StartCoroutine(_fadeIn());
    }

    private IEnumerator _fadeIn()
    {
        // Moves linearly from 0 to 1 over 0.65 seconds, advanced by each frame's delta time. About
        // 0.325 seconds in, alpha is 0.5.
        var fader = new TinyTween.FloatTween();
        fader.Start(0, 1, 0.65f, TinyTween.ScaleFuncs.Linear);
        while (fader.State == TinyTween.TweenState.Running)
        {
            fader.Update(Time.deltaTime);
            Group.alpha = fader.CurrentValue;
            yield return null;
        }
    }

    public void SetCharacter(BaseClass character)
    {
        // A null character falls back to the first roster member when one exists, calling this
        // method once more with that non-null character. The warning is logged in either case.
        if (character == null)
        {
            Debug.LogWarning("Need to figure out what to do for a council member that doesn't have a BaseClass associated with it");
            if (GuildManager.Instance.GetRoster()[0] != null)
            {
                SetCharacter(GuildManager.Instance.GetRoster()[0]);
            }
            return;
        }

        // Enemies skip the layered path and use PortraitImage alone.
        if (character is BaseEnemy)
        {
            SetImage(character.PortraitImage);
        } else
        {
            // The face type index picks the sprite set, and each layer's own customization index
            // picks the sprite within that set.
            PortraitDataObject portraits = DynamicDataManager.Instance.PortraitCustomizationImages[character.PortraitFaceTypeIndex];

            Aging.enabled = true;
            Eyes.enabled = true;
            Scars.enabled = true;
            Tattoos.enabled = true;
            Eyebrows.enabled = true;
            Hair.enabled = true;
            Apparel.enabled = true;
            Headwear.enabled = true;
            FacialHair.enabled = true;

            Base.overrideSprite = portraits.Images[PortraitLayerEnum.Base][character.PortraitCustomizations[PortraitLayerEnum.Base]];
            Aging.overrideSprite = portraits.Images[PortraitLayerEnum.Aging][character.PortraitCustomizations[PortraitLayerEnum.Aging]];
            Eyes.overrideSprite = portraits.Images[PortraitLayerEnum.Eyes][character.PortraitCustomizations[PortraitLayerEnum.Eyes]];
            Scars.overrideSprite = portraits.Images[PortraitLayerEnum.Scars][character.PortraitCustomizations[PortraitLayerEnum.Scars]];
            Tattoos.overrideSprite = portraits.Images[PortraitLayerEnum.Tattoos][character.PortraitCustomizations[PortraitLayerEnum.Tattoos]];
            Eyebrows.overrideSprite = portraits.Images[PortraitLayerEnum.Eyebrows][character.PortraitCustomizations[PortraitLayerEnum.Eyebrows]];
            // Any non-zero headwear index forces hair index 0. Headwear 2 with hair 5 gives hair
            // sprite 0, while headwear 0 keeps hair 5.
            Hair.overrideSprite = portraits.Images[PortraitLayerEnum.Hair][character.PortraitCustomizations[PortraitLayerEnum.Headwear] != 0 ? 0 : character.PortraitCustomizations[PortraitLayerEnum.Hair]];
            Apparel.overrideSprite = portraits.Images[PortraitLayerEnum.Apparel][character.PortraitCustomizations[PortraitLayerEnum.Apparel]];
            Headwear.overrideSprite = portraits.Images[PortraitLayerEnum.Headwear][character.PortraitCustomizations[PortraitLayerEnum.Headwear]];
            FacialHair.overrideSprite = portraits.Images[PortraitLayerEnum.FacialHair][character.PortraitCustomizations[PortraitLayerEnum.FacialHair]];
        }
    }
}
