/*
 * Shows a popup that announces a new time modifier in the dungeon. SetTimeMod fills in the name,
 * description and icon and keeps the DungeonTime meter. Enabling the popup blurs the camera, hides
 * the reticle, takes solo input focus and moves the popup under a fresh UI blocker. Confirming
 * plays the close sound and sets the Animator's "Exit" trigger. OnExit then hands the icon to the
 * meter to animate and destroys the blocker along with the popup, whose OnDisable undoes the blur
 * and reticle change and clears the meter's TimeModPopup reference.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewTimeModPop : InputHandlerBase
{
    [SerializeField] public TextMeshProUGUI NameText;
    [SerializeField] public TextMeshProUGUI DescriptionText;
    [SerializeField] public Button ConfirmButton;
    [SerializeField] public Image Icon;
    private DungeonTime DungeonTimeMeter;
    private TimePartyModEnum Mod;

    /// <summary>
    /// Checked on both enable and disable, so a blur that was applied is also undone.
    /// </summary>
    protected bool DoBlurring = true;

    /// <summary>
    /// Only a controller press with a non-zero value submits the button and consumes the action.
    /// Every other case returns false.
    /// </summary>
    public bool HandleInput(TioInputAction action, float inputValue)
    {
        switch (action)
        {
            case TioInputAction.CONFIRM:
                if (TioInputManager.UsingController && inputValue != 0)
                {
                    ConfirmButton.OnSubmit(null);
                    return true;
                }
                break;
        }

        return false;
    }

    protected override void OnDisable()
    {
        if (DoBlurring)
        {
            CameraAnimManager.Instance.Effects.UnDoBlur();
        }

        base.OnDisable();
        TioInputManager.Instance.SetReticleVisible(true);
        TioDungeons.Instance.MapManager.DungeonTime.TimeModPopup = null;
    }

    public void OnConfirmClick()
    {
        FModSounds.Instance.PlayOneShot(FModEvents.TimeModPopupClose);
        this.GetComponent<Animator>().SetTrigger("Exit");
    }

    public void OnExit()
    {
        // Uses the meter and mod stored by SetTimeMod, so SetTimeMod must run before this.
        DungeonTimeMeter.AnimateInNewTimeMod(Icon.transform, Mod);
        // After OnEnable the parent is the UI blocker, so destroying it removes the popup too.
        Destroy(transform.parent.gameObject);
    }

    public override void OnEnable()
    {
        base.OnEnable();
        if (DoBlurring)
        {
            CameraAnimManager.Instance.Effects.DoBlur();
        }
        FModSounds.Instance.PlayOneShot(FModEvents.TimeModPopupShow);
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CONFIRM, HandleInput, this));
        TioInputManager.Instance.SetReticleVisible(false);
        HasSoloFocus = true;
        // Passing false keeps the popup's local layout under the new blocker.
        this.gameObject.transform.SetParent(GlobalPrefabs.Instance.CreateUiBlocker(), false);
    }

    public void SetTimeMod(TimePartyModifier mod, DungeonTime dungeonTimeMeter)
    {
        Mod = mod.ModEnum;
        DungeonTimeMeter = dungeonTimeMeter;
        NameText.SetText(mod.Name);
        DescriptionText.SetText(mod.Description + "\n\n" + mod.PlainText);
        // Loads the icon from the UiArt bundle by mod.Image and shows it through overrideSprite,
        // in place of the Image's own sprite.
        Sprite sprite = Loader.Instance.LoadSpriteAsset($"Art/UI/timeModIcons/{mod.Image}.png", BundleEnum.UiArt);
        Icon.overrideSprite = sprite;
    }
}
