/*
 * Builds a 210 by 110 TioScrollRect inside PlayerLoop.Build. It holds a two-column GridLayoutGroup
 * of six 100 by 100 GridListItems with 10 spacing, which makes three rows, plus a TioScrollbar.
 * The test then checks that a click selects an item and moves the highlight to it, and that wheel
 * and ended-drag scrolling land on whole rows.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class GridListTests
{
    [Fact]
    public void ClickInAGridListSelectsTheItemAndAnEndedDragSnapsToARow()
    {
        PlayerLoop.Reset();
        TioScrollRect list = null;
        GridListItem[] items = new GridListItem[6];
        PlayerLoop.Build(() =>
        {
            list = new GameObject("List").AddComponent<TioScrollRect>();
            ((RectTransform)list.transform).sizeDelta = new Vector2(210, 110);
            GameObject content = new GameObject("Content");
            content.transform.SetParent(list.transform, false);
            ((RectTransform)content.transform).sizeDelta = new Vector2(210, 330);
            GridLayoutGroup grid = content.AddComponent<GridLayoutGroup>();
            grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            grid.constraintCount = 2;
            grid.cellSize = new Vector2(100, 100);
            grid.spacing = new Vector2(10, 10);
            for (int i = 0; i < items.Length; i++)
            {
                GameObject item = new GameObject("Item" + i);
                item.transform.SetParent(content.transform, false);
                items[i] = item.AddComponent<GridListItem>();
            }
            list.content = (RectTransform)content.transform;
            GameObject bar = new GameObject("Scrollbar");
            bar.transform.SetParent(list.transform, false);
            list.verticalScrollbar = bar.AddComponent<UnityEngine.UI.TioScrollbar>();
        });
        // Forces the GridLayoutGroup to place the items now, so their anchored positions are set
        // before they are read.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)list.transform);

        // Awake highlighted the first item; the click moves the highlight and selects item 3.
        Assert.Same(items[0], list.CurrentHighlight);
        GameHost.Click(items[3].gameObject);
        Assert.Same(items[3], list.CurrentSelection);
        Assert.True(items[3].IsSelected);
        Assert.False(items[0].IsHighlighted);
        // Item 3 sits in row 1, column 1 of the two-column grid, so its centre is 100 + 10 + 50 =
        // 160 across and 160 down.
        Assert.Equal(new Vector2(160, -160), items[3].RT.anchoredPosition);

        // The scrollbar made one wheel step one row (100 + 10); a drag ending between rows snaps to the nearest.
        PointerEventData wheel = new PointerEventData(EventSystem.current);
        wheel.scrollDelta = new Vector2(0, -1);
        ExecuteEvents.Execute(list.gameObject, wheel, ExecuteEvents.scrollHandler);
        Assert.Equal(new Vector2(0, 110), list.content.anchoredPosition);
        list.content.anchoredPosition = new Vector2(0, 190);
        // The end-drag goes to the scrollbar, not the list. Rows start at 0, 110 and 220, and 190
        // is 30 from 220 but 80 from 110, so the content snaps to 220.
        ExecuteEvents.Execute(list.verticalScrollbar.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.endDragHandler);
        Assert.Equal(new Vector2(0, 220), list.content.anchoredPosition);
        Assert.Empty(PlayerLoop.Exceptions);
    }
}
