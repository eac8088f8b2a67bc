// Stand-in for TextMeshPro's TMPro.TMP_TextUtilities (no engine here: nothing is laid out on screen, so no link lies under any point).
using UnityEngine;

namespace TMPro
{
	public static class TMP_TextUtilities
	{
		// The index in text.textInfo.linkInfo of the link under position, or -1.
		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			return -1;
		}
	}
}
