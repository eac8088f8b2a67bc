using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of stage and UI objects that show an item's name and description as a hover text while
/// the pointer is over them.
/// </summary>
public class ShowTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    protected Item ToolTipItemInfo;

    private GameObject mHoverText;

    public void SetToolTipItemInfo(Item item)
    {
        ToolTipItemInfo = item;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        HideTooltip();
        if (ToolTipItemInfo == null)
        {
            return;
        }

        GameObject canvas = GameObject.FindGameObjectWithTag("Canvas");
        mHoverText = Instantiate(Loader.Instance.LoadAsset(UiElementWithTooltip.HOVER_TEXT_PREFAB), canvas != null ? canvas.transform : null);
        mHoverText.GetComponent<HoverText>().SetText(ToolTipItemInfo.itemName + "\n\n" + ToolTipItemInfo.itemDesc, gameObject);
    }

    public void OnPointerExit(PointerEventData eventData)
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
