using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A UI element that shows a hover text while the pointer is over it. The hover text follows the
/// cursor and removes itself when this element goes away.
/// </summary>
public class UiElementWithTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public const string HOVER_TEXT_PREFAB = "Prefabs/UI/TextInteraction/HoverText.prefab";

    public string Tooltip { get; private set; }

    private GameObject mHoverText;

    public void SetTooltip(string tooltip)
    {
        Tooltip = tooltip;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        HideTooltip();
        if (string.IsNullOrEmpty(Tooltip))
        {
            return;
        }

        GameObject canvas = GameObject.FindGameObjectWithTag("Canvas");
        mHoverText = Instantiate(Loader.Instance.LoadAsset(HOVER_TEXT_PREFAB), canvas != null ? canvas.transform : null);
        mHoverText.GetComponent<HoverText>().SetText(Tooltip, gameObject);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HideTooltip();
    }

    public void OnDisable()
    {
        HideTooltip();
    }

    private void HideTooltip()
    {
        if (mHoverText != null)
        {
            Destroy(mHoverText);
            mHoverText = null;
        }
    }
}
