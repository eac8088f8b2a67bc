// Stand-in for TextMeshPro's TMPro.TextAlignmentOptions (no engine here; only the alignments the code names).
namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft,
		Right
	}
}
