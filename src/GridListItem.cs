using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of the items in a grid or list of a scroll list (TioScrollRect). An item can be
/// highlighted (pointer over it or controller focus on it) and selected (picked). The pointer
/// highlights it on enter and selects it on click.
/// </summary>
public class GridListItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public delegate void OnItemSelected(GridListItem element);

    /// <summary>
    /// Shown while the item is highlighted.
    /// </summary>
    [SerializeField]
    protected GameObject HighlightVisual;

    /// <summary>
    /// Shown while the item is the current selection.
    /// </summary>
    [SerializeField]
    protected GameObject SelectedVisual;

    private RectTransform mRT;

    public RectTransform RT
    {
        get
        {
            if (mRT == null)
            {
                mRT = GetComponent<RectTransform>();
            }
            return mRT;
        }
    }

    public bool IsHighlighted { get; private set; }

    public bool IsSelected { get; private set; }

    public virtual void Awake()
    {
        mRT = GetComponent<RectTransform>();
    }

    public virtual void SetHighlight(bool visible)
    {
        SetHighlight(visible, false);
    }

    /// <summary>
    /// With updateFocusPos, highlighting also makes this the highlighted item of its scroll list,
    /// so controller focus moves on from here.
    /// </summary>
    public virtual void SetHighlight(bool visible, bool updateFocusPos)
    {
        IsHighlighted = visible;
        if (HighlightVisual != null)
        {
            HighlightVisual.SetActive(visible);
        }

        if (visible && updateFocusPos)
        {
            TioScrollRect scrollRect = GetComponentInParent<TioScrollRect>();
            if (scrollRect != null && scrollRect.CurrentHighlight != this)
            {
                scrollRect.SetCurHighlight(this);
            }
        }
    }

    /// <summary>
    /// Marks or unmarks this item as its list's current selection; the list calls it.
    /// </summary>
    public void SetCurSelection(bool selected)
    {
        IsSelected = selected;
        if (SelectedVisual != null)
        {
            SelectedVisual.SetActive(selected);
        }
    }

    /// <summary>
    /// Picks this item: it becomes the current selection of its scroll list.
    /// </summary>
    public virtual void OnSelect()
    {
        TioScrollRect scrollRect = GetComponentInParent<TioScrollRect>();
        if (scrollRect != null && scrollRect.CurrentSelection != this)
        {
            scrollRect.SetCurSelection(this);
        }
        else if (scrollRect == null)
        {
            SetCurSelection(true);
        }
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        SetHighlight(true, true);
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        SetHighlight(false);
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        OnSelect();
    }
}
