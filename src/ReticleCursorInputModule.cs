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
    private bool mReticleShown;

    public override void Process()
    {
        bool controllerPressed = false;
        for (KeyCode key = KeyCode.JoystickButton0; key <= KeyCode.JoystickButton19; key++)
        {
            controllerPressed |= Input.GetKeyDown(key);
        }
        bool mouseUsed = Input.mousePosition != mLastMousePosition || Input.GetMouseButtonDown(0);
        mLastMousePosition = Input.mousePosition;
        if (controllerPressed != TioInputManager.UsingController && (controllerPressed || mouseUsed))
        {
            TioInputManager.UsingController = controllerPressed;
        }
        // The scene's reticle is shown in controller play and hidden with the mouse.
        if (mReticleShown != TioInputManager.UsingController)
        {
            mReticleShown = TioInputManager.UsingController;
            TioInputManager.Instance.InitControllerCursor();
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
