/*
 * Shrine dialogue button: a click clears its reactions, plays the click sound and hands its option
 * and close flag to ShrineUi.
 */
using UnityEngine.EventSystems;

public class ShrineTextChoice : ScriptedEventTextChoice, IPointerEnterHandler, IPointerExitHandler, IEventSystemHandler
{
    public override void OnClicked(bool used)
    {
        this.DestroyReactionObjects();
        FModSounds.Instance.PlayOneShot(FModEvents.ClickButton, null);
        this.UiRef.HandleOptionSelection(this.OptionData, this.ForceCloseOnPress);
    }

    public ShrineDataObject.ShrineOption OptionData;

    public ShrineUi UiRef;

    public bool ForceCloseOnPress;
}
