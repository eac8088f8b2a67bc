using UnityEngine;
using TMPro;
using Text = TMPro.TextMeshProUGUI;

public class ScriptedEventTextBase : MonoBehaviour
{
    [SerializeField]
    protected Text Text;
    public RectTransform RT;
    public TioScrollRect TioSR;
    public virtual bool IsAnimating { get; set; }

    public virtual void Awake()
    {
        IsAnimating = false;
        // Looks up to five ancestors for the nearest TioScrollRect and stops early at the root.
        var test1 = transform.parent;
        if (test1 != null)
        {
            for (int i = 0; i < 5; i++)
            {
                TioSR = test1.GetComponent<TioScrollRect>();
                if (TioSR != null || test1.parent == null)
                {
                    break;
                }
                test1 = test1.parent;
            }
        }

        RT = GetComponent<RectTransform>();
    }
    /// <summary>
    /// Returns the size delta, which is the real height only when the anchors do not stretch
    /// vertically.
    /// </summary>
    public float GetHeight()
    {
        return RT.sizeDelta.y;
    }
}
