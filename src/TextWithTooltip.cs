using TMPro;
using UnityEngine;

/// <summary>
/// A text that shows a hover text of its own. Layouts read preferredWidth after ForceUpdate to fit
/// their boxes to the text.
/// </summary>
public class TextWithTooltip : UiElementWithTooltip
{
    [SerializeField]
    private TextMeshProUGUI Text;

    private TextMeshProUGUI TextComponent
    {
        get
        {
            if (Text == null)
            {
                Text = GetComponent<TextMeshProUGUI>();
            }
            return Text;
        }
    }

    public float preferredWidth
    {
        get { return TextComponent.preferredWidth; }
    }

    public void SetText(string text, string tooltip)
    {
        TextComponent.SetText(text);
        SetTooltip(tooltip);
    }

    public void ForceUpdate()
    {
        TextComponent.ForceMeshUpdate();
    }
}
