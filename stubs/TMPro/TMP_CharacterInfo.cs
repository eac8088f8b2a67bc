// Stand-in for TextMeshPro's TMPro.TMP_CharacterInfo (no engine here: no glyphs): one visible character of a text, where the
// estimated layout puts it in the text's rect.
using UnityEngine;

namespace TMPro
{
	public struct TMP_CharacterInfo
	{
		public char character;
		public int lineNumber;
		// The corners of the character's box, in the text's local space.
		public Vector3 bottomLeft;
		public Vector3 topRight;
	}
}
