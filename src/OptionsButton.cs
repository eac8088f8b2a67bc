/*
 * Menu buttons for the options screen, identified by an enum value. Hovering moves the parent
 * OptionsUi highlight to the button's enum position. Clicking resumes the game through the options
 * toggle, quits to desktop, or toggles the control-binding editor.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public enum OptionsEnumBtns
{
    RESUME_BTN,
    EXIT_TO_DESKTOP_BTN,
    KEYBOARD_BINDINGS
}

class OptionsButton : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public OptionsEnumBtns index = OptionsEnumBtns.RESUME_BTN;

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The enum's integer value doubles as the row index, so enum order must match the
        // on-screen order.
        transform.parent.GetComponent<OptionsUi>().HiliteIndex((int)index);
    }
    public void OnPointerDown(PointerEventData eventData)
    {

    }
    public void OnPointerUp(PointerEventData eventData)
    {

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        switch (index)
        {
            case OptionsEnumBtns.RESUME_BTN:
                SystemsManager.Instance.ShowHideOptions();
                break;
            case OptionsEnumBtns.EXIT_TO_DESKTOP_BTN:
                GameSceneManager.Instance.QuitGame();
                break;
            case OptionsEnumBtns.KEYBOARD_BINDINGS:
                SystemsManager.Instance.ShowHideEditControls();
                break;
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {

    }
}
