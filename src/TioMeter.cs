using TMPro;
using UnityEngine;

/// <summary>
/// A bar meter with a label, such as an experience bar: the fill shows a 0-1 fraction.
/// </summary>
public class TioMeter : MonoBehaviour
{
    /// <summary>
    /// The bar, scaled along x by the fill fraction.
    /// </summary>
    [SerializeField]
    private RectTransform Fill;

    [SerializeField]
    private TextMeshProUGUI Label;

    public float FillPercent { get; private set; }

    public void SetFillPercent(string label, float percent)
    {
        FillPercent = Mathf.Clamp01(percent);
        if (Fill != null)
        {
            Fill.localScale = new Vector3(FillPercent, 1f, 1f);
        }
        if (Label != null)
        {
            Label.SetText(label);
        }
    }
}
