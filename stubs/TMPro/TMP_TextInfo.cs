// Stand-in for TextMeshPro's TMPro.TMP_TextInfo (no engine here: no glyphs or meshes; the counts, characters and links of the
// parsed text).
namespace TMPro
{
	public class TMP_TextInfo
	{
		public int characterCount;
		public int lineCount;
		public int linkCount;
		public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
		public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
	}
}
