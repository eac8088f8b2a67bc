using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The EventSystem's input module for controller play: while the reticle is shown, the pointer is
/// the reticle, at TioInputManager.CursorPosition. In mouse mode the pointer is the mouse and this
/// module leaves it alone. TioInputManager is fully loaded once it has found this module.
/// </summary>
public class ReticleCursorInputModule : BaseInputModule
{
    private PointerEventData mPointerData;

    public override void Process()
    {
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
