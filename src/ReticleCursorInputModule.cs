using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The EventSystem's input module for controller play: while the reticle is shown, the pointer is
/// the reticle, at TioInputManager.CursorPosition. In mouse mode the pointer is the mouse and this
/// module leaves it alone. A controller button switches to controller play, and the mouse moving
/// or clicking switches back. TioInputManager is fully loaded once it has found this module.
/// </summary>
public class ReticleCursorInputModule : BaseInputModule
{
    private PointerEventData mPointerData;
    private Vector3 mLastMousePosition;

    public override void Process()
    {
        for (KeyCode key = KeyCode.JoystickButton0; key <= KeyCode.JoystickButton19; key++)
        {
            TioInputManager.UsingController |= Input.GetKeyDown(key);
        }
        if (Input.mousePosition != mLastMousePosition || Input.GetMouseButtonDown(0))
        {
            TioInputManager.UsingController = false;
            mLastMousePosition = Input.mousePosition;
        }

        if (!TioInputManager.UsingController)
        {
            return;
        }

        TioInputManager manager = TioInputManager.Instance;
        if (manager == null || !manager.ReticleVisible)
        {
            return;
        }

        if (mPointerData == null)
        {
            mPointerData = new PointerEventData(eventSystem);
            mPointerData.position = manager.CursorPosition;
        }

        mPointerData.delta = manager.CursorPosition - mPointerData.position;
        mPointerData.position = manager.CursorPosition;
    }
}
