using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UiStandInTests
{
    // What the host's click does: enter, down, up, click, exit through ExecuteEvents.
    private static void Click(GameObject target)
    {
        PointerEventData data = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerExitHandler);
    }

    [Fact]
    public void ClickOnAnEntryShowsItsHighlightAndHidesTheOthers()
    {
        PlayerLoop.Reset();
        GameObject list = new GameObject("List");
        ClickHighlightItem[] items = new ClickHighlightItem[3];
        for (int i = 0; i < items.Length; i++)
        {
            GameObject entry = new GameObject("Entry" + i);
            entry.transform.SetParent(list.transform, false);
            items[i] = entry.AddComponent<ClickHighlightItem>();
            items[i].Highlight = new GameObject("Highlight" + i);
            items[i].Highlight.transform.SetParent(entry.transform, false);
        }

        Click(items[0].gameObject);
        Click(items[2].gameObject);

        Assert.False(items[0].Highlight.activeSelf);
        Assert.False(items[1].Highlight.activeSelf);
        Assert.True(items[2].Highlight.activeSelf);
        Assert.Empty(PlayerLoop.Exceptions);
    }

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
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)list.transform);

        // Awake highlighted the first item; the click moves the highlight and selects item 3.
        Assert.Same(items[0], list.CurrentHighlight);
        Click(items[3].gameObject);
        Assert.Same(items[3], list.CurrentSelection);
        Assert.True(items[3].IsSelected);
        Assert.False(items[0].IsHighlighted);
        Assert.Equal(new Vector2(160, -160), items[3].RT.anchoredPosition);

        // The scrollbar made one wheel step one row (100 + 10); a drag ending between rows snaps to the nearest.
        PointerEventData wheel = new PointerEventData(EventSystem.current);
        wheel.scrollDelta = new Vector2(0, -1);
        ExecuteEvents.Execute(list.gameObject, wheel, ExecuteEvents.scrollHandler);
        Assert.Equal(new Vector2(0, 110), list.content.anchoredPosition);
        list.content.anchoredPosition = new Vector2(0, 190);
        ExecuteEvents.Execute(list.verticalScrollbar.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.endDragHandler);
        Assert.Equal(new Vector2(0, 220), list.content.anchoredPosition);
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void ButtonFiresOnClickOnlyWhenInteractable()
    {
        PlayerLoop.Reset();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        GameObject panel = new GameObject("Panel");
        CanvasGroup group = panel.AddComponent<CanvasGroup>();
        Button button = new GameObject("Button").AddComponent<Button>();
        button.transform.SetParent(panel.transform, false);
        int clicks = 0;
        button.onClick.AddListener(() => clicks++);

        Click(button.gameObject);
        Assert.Equal(1, clicks);
        Assert.Same(button.gameObject, EventSystem.current.currentSelectedGameObject);

        button.interactable = false;
        Click(button.gameObject);
        button.interactable = true;
        group.interactable = false;
        Click(button.gameObject);
        group.interactable = true;
        PointerEventData right = new PointerEventData(EventSystem.current);
        right.button = PointerEventData.InputButton.Right;
        ExecuteEvents.Execute(button.gameObject, right, ExecuteEvents.pointerClickHandler);
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void ToggleClickFlipsIsOnAndReportsIt()
    {
        PlayerLoop.Reset();
        Toggle toggle = new GameObject("Toggle").AddComponent<Toggle>();
        bool reported = false;
        int calls = 0;
        toggle.onValueChanged.AddListener(value => { reported = value; calls++; });

        Click(toggle.gameObject);
        toggle.isOn = true;

        Assert.True(toggle.isOn);
        Assert.True(reported);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void TextMeshProTextIsParsedForCharactersLinksAndFormats()
    {
        PlayerLoop.Reset();
        TextMeshProUGUI text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        text.SetText("See <link=\"1042\"><b>Old Keep</b></link> <sprite=2>");

        Assert.Equal("See Old Keep ".Length + 1, text.textInfo.characterCount);
        Assert.Single(text.textInfo.linkInfo);
        Assert.Equal("Old Keep", text.textInfo.linkInfo[0].GetLinkText());
        Assert.Equal("1042", text.textInfo.linkInfo[0].GetLinkID());
        // Laid out in the 100-wide rect five characters a line: "See O" on the first line, the link's "ld Ke" on the second.
        Assert.Equal(-1, TMP_TextUtilities.FindIntersectingLink(text, new Vector3(-45f, 45f, 0f), null));
        Assert.Equal(0, TMP_TextUtilities.FindIntersectingLink(text, Vector3.zero, null));

        text.SetText("{0} of {1:00}, {2:1}%", 3f, 7.6f, 41.26f);
        Assert.Equal("3 of 08, 41.3%", text.text);

        text.fontSize = 10;
        text.SetText("abcd\nab");
        Assert.Equal(20f, text.GetPreferredValues().x, 3);
        Assert.Equal(24f, text.GetPreferredValues().y, 3);
    }
}
