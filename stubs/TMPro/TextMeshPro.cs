// Stand-in for TextMeshPro's TMPro.TextMeshPro (no engine here: the text in the world; all of its work is in TMP_Text).
namespace TMPro
{
	public class TextMeshPro : TMP_Text
	{
	}
}
