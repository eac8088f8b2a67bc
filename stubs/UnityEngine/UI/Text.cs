// Stand-in for Unity's UnityEngine.UI.Text (no engine here: no font; sizes are estimated from the length of the text without its rich-text tags and fontSize).
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		// Estimated glyph advance and line height, as fractions of fontSize.
		private const float CharWidth = 0.5f;
		private const float LineHeight = 1.2f;

		private static readonly Regex RichTextTag = new Regex("<[^<>]*>");

		private string m_Text = string.Empty;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? string.Empty; }
		}

		public int fontSize { get; set; } = 14;

		private string[] Lines()
		{
			return RichTextTag.Replace(m_Text, string.Empty).Split('\n');
		}

		public virtual float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in Lines())
					longest = Mathf.Max(longest, line.Length);
				return longest * fontSize * CharWidth;
			}
		}

		// Lines wider than the rect wrap onto further lines.
		public virtual float preferredHeight
		{
			get
			{
				float width = rectTransform != null ? rectTransform.rect.width : 0f;
				int lines = 0;
				foreach (string line in Lines())
				{
					float lineWidth = line.Length * fontSize * CharWidth;
					lines += width > 0f && lineWidth > width ? Mathf.CeilToInt(lineWidth / width) : 1;
				}
				return lines * fontSize * LineHeight;
			}
		}
	}
}
