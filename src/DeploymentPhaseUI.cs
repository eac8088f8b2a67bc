/*
 * Overlay for the deployment phase. While enabled it registers a handler that ends deployment when
 * DEPLOYMENTPHASE_START is pressed, and it shows hints for dragging characters and starting
 * combat.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DeploymentPhaseUI :
    InputHandlerBase
{
    #region Input
    public bool HandleInput(TioInputAction action, float inputValue)
    {
        if (action != TioInputAction.DEPLOYMENTPHASE_START)
            return false;

        // Only a non-zero value ends deployment; a zero value or any other action is not consumed.
        if(inputValue != 0)
        {
            CombatEngineTIO.Instance.FinishedDeployment();
            return true; // Input consumed
        }

        return false;
    }
    #endregion

    public override void OnEnable()
    {
        base.OnEnable();

        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.DEPLOYMENTPHASE_START, HandleInput, this));

        Hints.Add(new HintObject(TioInputAction.CONFIRM, "Drag Character"));
        Hints.Add(new HintObject(TioInputAction.DEPLOYMENTPHASE_START, "Start Combat"));

        UpdateHints();

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }
}
