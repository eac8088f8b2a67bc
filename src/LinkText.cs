using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Makes the codex links (&lt;link&gt; tags) in a text clickable. While the pointer is over the text
/// the link under it is tracked; a click tells ClickCallback whether a link took the click, so the
/// owner only acts on clicks that were not on a link.
/// </summary>
public class LinkText : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private TextMeshProUGUI mText;

    public Action<bool> ClickCallback;

    private bool mPointerOver;

    /// <summary>
    /// The codex entry of the link under the pointer, or null.
    /// </summary>
    public TextLinkInfoDetails HoveredLink { get; private set; }

    void Awake()
    {
        if (mText == null)
        {
            mText = GetComponent<TextMeshProUGUI>();
        }
    }

    void Update()
    {
        if (mPointerOver)
        {
            HoveredLink = GetLinkUnderPointer();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        mPointerOver = true;
        HoveredLink = GetLinkUnderPointer();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mPointerOver = false;
        HoveredLink = null;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        TextLinkInfoDetails link = GetLinkUnderPointer();
        if (link != null)
        {
            CodexDatabase.Instance.ShowCodex();
        }
        if (ClickCallback != null)
        {
            ClickCallback(link != null);
        }
    }

    private TextLinkInfoDetails GetLinkUnderPointer()
    {
        if (mText == null)
        {
            return null;
        }
        int index = TMP_TextUtilities.FindIntersectingLink(mText, TioInputManager.Instance.CursorPosition, CameraAnimManager.GetCamera());
        if (index == -1)
        {
            return null;
        }
        return CodexDatabase.Instance.GetLinkInfo(mText.textInfo.linkInfo[index].GetLinkText());
    }
}
