// Stand-in for TextMeshPro's TMPro.TMP_LinkInfo (no engine here): one <link="id">text</link> of a text.
namespace TMPro
{
	public struct TMP_LinkInfo
	{
		internal string linkID;
		internal string linkText;

		// Index of the link's first visible character in the text.
		public int linkTextfirstCharacterIndex;
		public int linkTextLength;

		public string GetLinkID()
		{
			return linkID ?? string.Empty;
		}

		public string GetLinkText()
		{
			return linkText ?? string.Empty;
		}
	}
}
