using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One pickable place on a map picker, named by ElementName (a city name). Hovering and clicking
/// are passed to the map picker it sits in.
/// </summary>
public class MapPickerElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public string ElementName = string.Empty;

    public void OnPointerEnter(PointerEventData eventData)
    {
        MapPicker picker = GetComponentInParent<MapPicker>();
        if (picker != null)
        {
            picker.OnElementHighlighted(this);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        MapPicker picker = GetComponentInParent<MapPicker>();
        if (picker != null)
        {
            picker.OnElementHighlighted(null);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        MapPicker picker = GetComponentInParent<MapPicker>();
        if (picker != null)
        {
            picker.OnElementSelected(this);
        }
    }
}
