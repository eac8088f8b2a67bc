/*
 * Base for scripted-event text entries. Awake finds a TioScrollRect on the parent or up to four
 * further ancestors and caches this RectTransform.
 */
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
        var ancestor = transform.parent;
        if (ancestor != null)
        {
            for (int i = 0; i < 5; i++)
            {
                TioSR = ancestor.GetComponent<TioScrollRect>();
                if (TioSR != null || ancestor.parent == null)
                {
                    break;
                }
                ancestor = ancestor.parent;
            }
        }

        RT = GetComponent<RectTransform>();
    }
    /// <summary>
    /// Reads RT, so Awake must run first unless RT is assigned in the inspector.
    /// </summary>
    public float GetHeight()
    {
        return RT.sizeDelta.y;
    }
}
