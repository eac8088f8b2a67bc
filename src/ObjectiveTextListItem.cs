/*
 * Lays out one objective row: a title, a details line under it and a pass or fail mark, and sizes
 * the row to fit both texts.
 */
using TMPro;
using UnityEngine;

public class ObjectiveTextListItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI Text;
    [SerializeField] private TextMeshProUGUI Details;

    [SerializeField] private GameObject SuccessImage;
    [SerializeField] private GameObject FailImage;

    public void SetQuestObjective(string text, string details, bool pass)
    {
        Text.SetText(text);
        Text.UpdateVertexData();

        RectTransform detailTransform = Details.GetComponent<RectTransform>();
        // For example, a title preferredHeight of 30 puts the details at (20, -35).
        detailTransform.anchoredPosition = new Vector2(20, -Text.preferredHeight - 5);

        Details.SetText(details);
        Details.UpdateVertexData();
        RectTransform rowRect = this.GetComponent<RectTransform>();
        // Continuing the example, a details height of 40 makes the row 35 + 40 = 75 tall. The
        // width stays the same.
        rowRect.sizeDelta = new Vector2(rowRect.sizeDelta.x, -detailTransform.anchoredPosition.y + Details.preferredHeight);

        // Exactly one of the two marks is shown.
        SuccessImage.SetActive(pass);
        FailImage.SetActive(!pass);
    }
}
