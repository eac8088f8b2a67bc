using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every screen that takes input. A screen registers its actions with TioInputManager in
/// OnEnable and keeps each registration in Inputs; OnDisable removes them all again. Hints are
/// the hint-bar entries the screen shows while it has input focus. With HasSoloFocus set, screens
/// registered before this one get no input while it is up.
/// </summary>
public class InputHandlerBase : MonoBehaviour, InputHandlerBaseInterface
{
    private List<TioInputRegister> mInputs = new List<TioInputRegister>();
    private List<HintObject> mHints = new List<HintObject>();

    public List<TioInputRegister> Inputs
    {
        get { return mInputs; }
        set { mInputs = value; }
    }

    public List<HintObject> Hints
    {
        get { return mHints; }
        set { mHints = value; }
    }

    public bool HasSoloFocus { get; set; }

    public virtual void OnEnable()
    {
        if (Inputs == null)
        {
            Inputs = new List<TioInputRegister>();
        }
    }

    protected virtual void OnDisable()
    {
        RemoveRegisteredInputs();
    }

    /// <summary>
    /// Unregisters every input this screen registered and empties Inputs.
    /// </summary>
    public void RemoveRegisteredInputs()
    {
        if (Inputs == null)
        {
            return;
        }

        // The manager can be gone while the game shuts down; its registry goes with it.
        TioInputManager manager = TioInputManager.Instance;
        if (manager != null)
        {
            foreach (TioInputRegister input in Inputs)
            {
                manager.RemoveRegisteredInput(input);
            }
        }
        Inputs.Clear();
    }

    /// <summary>
    /// Puts this screen's hints on the hint bar, replacing any hint already shown for the same
    /// action.
    /// </summary>
    public void UpdateHints()
    {
        if (Hints == null)
        {
            return;
        }

        foreach (HintObject hint in Hints)
        {
            TioInputManager.Instance.RemoveHint(hint.Input);
            TioInputManager.Instance.AddHint(hint.Input, hint.Text);
        }
    }

    /// <summary>
    /// Registers CANCEL so that it closes the screen through OnCloseButton.
    /// </summary>
    public void AddCloseOnCancel()
    {
        Inputs.Add(TioInputManager.Instance.RegisterInput(TioInputAction.CANCEL, CloseOnCancel, this));
    }

    private bool CloseOnCancel(TioInputAction action, float inputValue)
    {
        if (action == TioInputAction.CANCEL && inputValue != 0)
        {
            OnCloseButton();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Called when the screen is asked to close (CANCEL after AddCloseOnCancel, or its close
    /// button). Each screen closes itself in its override.
    /// </summary>
    protected virtual void OnCloseButton()
    {
    }

    /// <summary>
    /// Called by a list item of this screen when the player picks it.
    /// </summary>
    public virtual void SelectItem(GridListItem item)
    {
    }
}
