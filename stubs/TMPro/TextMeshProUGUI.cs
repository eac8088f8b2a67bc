// Stand-in for TextMeshPro's TMPro.TextMeshProUGUI (no engine here: the canvas text; all of its work is in TMP_Text).
namespace TMPro
{
	public class TextMeshProUGUI : TMP_Text
	{
	}
}
