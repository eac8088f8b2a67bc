/// <summary>
/// One registration made with TioInputManager.RegisterInput: the action, the handler it goes to
/// and the screen that owns it. A registration whose screen is destroyed is dropped.
/// </summary>
public class TioInputRegister
{
    public TioInputAction Action;
    public TioInputManager.InputHandler Callback;
    public InputHandlerBase Obj;
}
