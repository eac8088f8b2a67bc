// Stand-in for TextMeshPro's TMPro.TMP_TextUtilities (no engine here: the characters lie where the text's estimated layout puts
// them, and the point is taken in the canvas's units, the screen's pixels, as on a screen-space canvas; no camera is used).
using UnityEngine;

namespace TMPro
{
	public static class TMP_TextUtilities
	{
		// The index in text.textInfo.linkInfo of the link under position, or -1.
		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			Vector3 local = text.transform.InverseTransformPoint(position);
			TMP_TextInfo info = text.textInfo;
			for (int i = 0; i < info.linkCount; i++)
				for (int c = info.linkInfo[i].linkTextfirstCharacterIndex; c < info.linkInfo[i].linkTextfirstCharacterIndex + info.linkInfo[i].linkTextLength; c++)
				{
					TMP_CharacterInfo character = info.characterInfo[c];
					if (local.x >= character.bottomLeft.x && local.x <= character.topRight.x && local.y >= character.bottomLeft.y && local.y <= character.topRight.y)
						return i;
				}
			return -1;
		}
	}
}
