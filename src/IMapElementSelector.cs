/*
 * Callbacks for map element selection and highlighting, given TextMeshPro text targets to fill.
 */
using TMPro;

public interface IMapElementSelector
{
	void MapElementSelected(MapPickerElement element);
	void MapElementHighlighted(MapPickerElement element, TextMeshProUGUI highlightText, TextMeshProUGUI toolTipText);
}
