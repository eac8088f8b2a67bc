/*
 * ScrollRect for grid navigation by keyboard or gamepad, with pointer dragging switched off. Focus
 * moves by adding one cell-plus-spacing step to the highlighted item's anchored position and then
 * picking the nearest child. A highlighted item and a separately chosen selection are tracked, and
 * SelectItem acts on the selection. Scrolling moves content by whole rows and happens only when
 * content carries a GridLayoutGroup.
 */
using UnityEngine;

public class TioScrollRect : UnityEngine.UI.ScrollRect
{
	private UnityEngine.UI.GridLayoutGroup Grid;
	public GridListItem CurrentHighlight;
	public GridListItem CurrentSelection;
	/// <summary>
	/// Stays zero unless Awake finds a grid that already has children.
	/// </summary>
	private Vector2 spacing = Vector2.zero;
	

    // Use to override behavior with mouse clicks
    public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    { }
    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    { }
    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    { }

    /// <summary>
    /// Without a grid, the highlighted item's own size is used, so a highlight must exist in that
    /// case.
    /// </summary>
    private Vector2 cellSize
    {
        get
        {
            if ( Grid == null )
                return CurrentHighlight.RT.sizeDelta;
            else
                return Grid.cellSize;
        }
    }

    public Vector2 GetSize()
    {
        return transform.parent.GetComponent<RectTransform>().sizeDelta;
    }

    protected override void Awake()
	{
		base.Awake();
		Grid = content.GetComponent<UnityEngine.UI.GridLayoutGroup>();
        // Highlights the first child and takes the grid spacing only if children already exist
        // when Awake runs.
        if (Grid != null && content.childCount > 0)
        {
            CurrentHighlight = content.GetChild(0).GetComponent<GridListItem>();
            if (CurrentHighlight != null)
            {
                CurrentHighlight.SetHighlight(true);
            }
            spacing = Grid.spacing;
        }
	}

	/// <summary>
	/// Selects the first child and forces its highlight; an empty list does nothing.
	/// </summary>
	public void SetCurSelection()
	{
        if (content.childCount > 0)
        {
            GridListItem item = content.GetChild(0).GetComponent<GridListItem>();
            SetCurSelection(item);
            item.SetHighlight(true, /*forceSelect*/ true);
        }
	}

    public Vector2 GetFocusPosition()
    {
        if (CurrentHighlight != null)
        {
            return CurrentHighlight.GetComponent<RectTransform>().anchoredPosition;
        }

        return Vector2.zero;
    }

	/// <summary>
	/// The old selection's flag is switched off and the new one's on. Passing null clears the
	/// selection.
	/// </summary>
	public void SetCurSelection(GridListItem item)
	{
		if(CurrentSelection != null)
		{
			CurrentSelection.SetCurSelection(false);
		}
		
		CurrentSelection = item;

		if(CurrentSelection != null)
		{
			CurrentSelection.SetCurSelection(true);
		}
	}
	
	/// <summary>
	/// Only the old highlight is turned off; the new item's own highlight state is left unchanged.
	/// </summary>
	public void SetCurHighlight(GridListItem item)
	{
		if(CurrentHighlight != null)
		{
			CurrentHighlight.SetHighlight(false);
		}

        CurrentHighlight = item;
	}
	
	// Calls functl that occur when you set a "Select".
	public void SelectItem()
	{
		if(CurrentSelection != null)
		{
			CurrentSelection.OnSelect();
		}
	}
	
	public void FocusOnPosition(Vector2 pos)
	{
        // Recursive scrolling: each call moves one row toward pos until it lies between the
        // viewport top and one row above its bottom. Without a Grid, ForceScrollRect does
        // nothing, so no scrolling is attempted.
        if (Grid == null)
            return;
        // Example: viewport height 400 and row step 110 give a lower bound of -290. An item at y
        // -500 with content at 0 scrolls twice, to content y 220, where -280 lies inside the band.
        if (pos.y + content.anchoredPosition.y > 0)
        {
            ForceScrollRect(-1);
            FocusOnPosition(pos);
        }
        else if (pos.y + content.anchoredPosition.y < -viewport.rect.height + (cellSize.y + spacing.y))
        {
            ForceScrollRect(1);
            FocusOnPosition(pos);
        }		
	}

    /// <summary>
    /// Picks the child nearest the target position and stops early on an exact match. If every
    /// child is 99999 or more away, child 0 wins. Returns whether the highlight changed. A step
    /// past the grid edge can land back on the current item and return false.
    /// </summary>
    public bool FocusBasedOnPosition(Vector2 position)
    {
        GridListItem oldItem = CurrentHighlight;
        float best = 99999;
        int bestIndex = 0;
        for (int i=0; i < content.childCount; ++i)
        {
            Vector2 c = content.GetChild(i).GetComponent<GridListItem>().RT.anchoredPosition;
            float dist = Vector2.Distance(position, c);
            if (dist < best)
            {
                best = dist;
                bestIndex = i;
                if (position == c)
                    break;
            }
        }

        if (content.childCount > 0)
        {
            if (CurrentHighlight != null)
            {
                CurrentHighlight.SetHighlight(false);
            }
            CurrentHighlight = content.GetChild(bestIndex).GetComponent<GridListItem>();
            CurrentHighlight.SetHighlight(true);
        }

        return (oldItem != CurrentHighlight);
    }

    public bool ChangeGridFocus(Vector2 change)
	{
        // With no highlight, the first move only selects the first child and returns true, even
        // when the list is empty.
        if (CurrentHighlight == null)
        {
            SetCurSelection();
            return true;
        }

		// Example: cell 100×50 with spacing 10×5 gives the step (110, 55); a change of (1, 0)
		// targets x + 110.
		Vector2 offset = new Vector2(cellSize.x + spacing.x, cellSize.y + spacing.y);
        return FocusBasedOnPosition((CurrentHighlight == null) ? Vector2.zero : CurrentHighlight.RT.anchoredPosition + (offset * change));
	}
	
	// Use for instances where the grid cell list is not the current focus of inputs, but needs to scroll with inputs.
	public void ForceScrollRect(int rowChange)
	{
		if(Grid != null)
		{
			// A positive rowChange raises content by one row step; a negative one lowers it.
			float amt = cellSize.y + spacing.y;
			content.anchoredPosition += new Vector2(0f, amt * rowChange);
		}
	}

    /// <summary>
    /// Same direction mapping as the party screen; positive vertical input steps one row lower.
    /// </summary>
    public bool HandleInput(TioInputAction action, float inputValue)
    {
        switch(action)
        {
            case TioInputAction.MOVE_HORIZ:
                if (inputValue != 0)
                    return ChangeGridFocus(new Vector2(inputValue > 0 ? 1 : -1, 0));
                break;
            case TioInputAction.MOVE_VERT:
                if (inputValue != 0)
                    return ChangeGridFocus(new Vector2( 0, inputValue > 0 ? -1 : 1));
                break;
        }

        return false;
    }
}
