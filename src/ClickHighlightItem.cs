using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A pickable entry among its siblings: clicking it shows its Highlight and hides the highlight of
/// the other entries under the same parent, so at most one is picked.
/// </summary>
public class ClickHighlightItem : MonoBehaviour, IPointerClickHandler
{
    public GameObject Highlight;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (transform.parent != null)
        {
            foreach (ClickHighlightItem other in transform.parent.GetComponentsInChildren<ClickHighlightItem>())
            {
                if (other != this && other.Highlight != null)
                {
                    other.Highlight.SetActive(false);
                }
            }
        }

        if (Highlight != null)
        {
            Highlight.SetActive(true);
        }
    }
}
