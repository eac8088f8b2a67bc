/// <summary>
/// An input hint a screen shows in the hint bar while it has input focus, such as CONFIRM "Select".
/// </summary>
public class HintObject
{
    public TioInputAction Input;
    public string Text;

    public HintObject(TioInputAction input, string text)
    {
        Input = input;
        Text = text;
    }
}
