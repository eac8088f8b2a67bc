using TMPro;
using UnityEngine;

/// <summary>
/// Lets the player change a guild member's portrait: the face type and the colour palette, shown
/// on the screen's portrait as they change. It takes the input over the screen it opened from, and
/// Cancel closes it, as the other screens put over a guild screen do.
/// </summary>
public class CharacterCustomizerScreen : InputHandlerBase
{
    [SerializeField]
    private TioPortraits Portrait;

    [SerializeField]
    private TextMeshProUGUI NameText;

    public BaseClass Character { get; private set; }

    public void SetCharacter(BaseClass character)
    {
        Character = character;
        if (NameText != null)
        {
            NameText.SetText(character.CharacterInfo.FirstLastName);
        }
        RefreshPortrait();
    }

    public void OnNextFace()
    {
        Character.PortraitFaceTypeIndex = Mathf.Min(DynamicDataManager.Instance.PortraitCustomizationImages.Count - 1, Character.PortraitFaceTypeIndex + 1);
        RefreshPortrait();
    }

    public void OnPreviousFace()
    {
        Character.PortraitFaceTypeIndex = Mathf.Max(0, Character.PortraitFaceTypeIndex - 1);
        RefreshPortrait();
    }

    public void OnNextPalette()
    {
        ++Character.CurrentPaletteIndex;
        RefreshPortrait();
    }

    public void OnPreviousPalette()
    {
        Character.CurrentPaletteIndex = Mathf.Max(0, Character.CurrentPaletteIndex - 1);
        RefreshPortrait();
    }

    public override void OnEnable()
    {
        base.OnEnable();
        AddCloseOnCancel();
        HasSoloFocus = true;
    }

    protected override void OnCloseButton()
    {
        OnClose();
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }

    private void RefreshPortrait()
    {
        if (Portrait != null)
        {
            Portrait.SetCharacter(Character);
        }
    }
}
