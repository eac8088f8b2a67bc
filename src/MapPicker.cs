using TMPro;
using UnityEngine;

/// <summary>
/// A map popup for choosing places: the screen that opened it (an IMapElementSelector among its
/// parents) is told of each highlighted and each picked element. With ShowHouseInfo the highlight
/// names the house ruling the place as well; with Pick2 the popup takes two picks before it
/// closes, otherwise one.
/// </summary>
public class MapPicker : MonoBehaviour
{
    public TextMeshProUGUI Description;

    public TextMeshProUGUI HighlightText;

    public TextMeshProUGUI ToolTipText;

    public bool ShowHouseInfo;

    public bool Pick2;

    private int mNumPicked;

    private IMapElementSelector Selector
    {
        get
        {
            if (transform.parent == null)
            {
                return null;
            }
            foreach (MonoBehaviour behaviour in transform.parent.GetComponentsInParent<MonoBehaviour>())
            {
                if (behaviour is IMapElementSelector)
                {
                    return behaviour as IMapElementSelector;
                }
            }
            return null;
        }
    }

    public void OnElementHighlighted(MapPickerElement element)
    {
        if (element == null)
        {
            if (HighlightText != null)
                HighlightText.SetText(string.Empty);
            if (ToolTipText != null)
                ToolTipText.SetText(string.Empty);
            return;
        }

        string text = element.ElementName;
        if (ShowHouseInfo)
        {
            CityDetails city = RealmSimManager.Instance.GetCityDetails(element.ElementName);
            if (city != null && city.Ruler != null)
            {
                text += " - " + city.Ruler.HouseName;
            }
        }
        if (HighlightText != null)
            HighlightText.SetText(text);

        IMapElementSelector selector = Selector;
        if (selector != null)
        {
            selector.MapElementHighlighted(element, HighlightText, ToolTipText);
        }
    }

    public void OnElementSelected(MapPickerElement element)
    {
        IMapElementSelector selector = Selector;
        if (selector != null)
        {
            selector.MapElementSelected(element);
        }

        ++mNumPicked;
        if (mNumPicked >= (Pick2 ? 2 : 1))
        {
            Destroy(gameObject);
        }
    }

    public void OnClosePressed()
    {
        Destroy(gameObject);
    }
}
