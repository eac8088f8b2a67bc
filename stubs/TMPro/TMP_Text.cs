// Stand-in for TextMeshPro's TMPro.TMP_Text (no engine here: no font or mesh; the text is parsed for its visible characters and
// links, and sizes and the characters' places are estimated from the character count and fontSize).
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		// Estimated glyph advance and line height, as fractions of fontSize.
		private const float CharWidth = 0.5f;
		private const float LineHeight = 1.2f;

		// A sprite is one character; <br> is a line break; any other tag shows nothing.
		private static readonly Regex Tag = new Regex("<(/?)([a-zA-Z-]*)(?:=\"?([^\"<>]*)\"?)?[^<>]*>");
		private static readonly Regex FormatItem = new Regex(@"\{(\d)(?::([0-9.#]+))?\}");

		private string m_Text = string.Empty;
		private string m_Parsed = string.Empty;
		private TMP_TextInfo m_TextInfo = new TMP_TextInfo();

		public float fontSize = 36f;
		public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
		public int maxVisibleCharacters = 99999;

		// Left, top, right and bottom insets from the rect.
		public Vector4 margin;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				m_Text = value ?? string.Empty;
				Parse();
			}
		}

		public float alpha
		{
			get { return color.a; }
			set
			{
				Color c = color;
				c.a = value;
				color = c;
			}
		}

		public TMP_TextInfo textInfo
		{
			get { return m_TextInfo; }
		}

		public void SetText(string sourceText)
		{
			text = sourceText;
		}

		public void SetText(string sourceText, float arg0)
		{
			text = Format(sourceText, arg0, 0f, 0f);
		}

		public void SetText(string sourceText, float arg0, float arg1)
		{
			text = Format(sourceText, arg0, arg1, 0f);
		}

		public void SetText(string sourceText, float arg0, float arg1, float arg2)
		{
			text = Format(sourceText, arg0, arg1, arg2);
		}

		// {n} writes argument n as it is (10.75), {n:00} or {n:000.0} pads and rounds it to that pattern (11, 010.8),
		// and {n:2} rounds it to that many decimals (10.75 -> 10.75, 3.14159 -> 3.14).
		private static string Format(string pattern, float arg0, float arg1, float arg2)
		{
			if (pattern == null)
				return string.Empty;
			float[] args = { arg0, arg1, arg2 };
			return FormatItem.Replace(pattern, m =>
			{
				int index = m.Groups[1].Value[0] - '0';
				if (index > 2)
					return m.Value;
				float value = args[index];
				string spec = m.Groups[2].Value;
				if (spec.Length == 0)
					return value.ToString(CultureInfo.InvariantCulture);
				if (spec.Length == 1 && spec[0] >= '1' && spec[0] <= '9')
					return value.ToString("F" + spec, CultureInfo.InvariantCulture);
				return value.ToString(spec, CultureInfo.InvariantCulture);
			});
		}

		// Builds the visible text and the text info (characters and links) from the text.
		private void Parse()
		{
			List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
			StringBuilder visible = new StringBuilder();
			int linkStart = -1;
			string linkID = null;
			int position = 0;
			foreach (Match tag in Tag.Matches(m_Text))
			{
				visible.Append(m_Text, position, tag.Index - position);
				position = tag.Index + tag.Length;

				bool closing = tag.Groups[1].Value == "/";
				string name = tag.Groups[2].Value.ToLowerInvariant();
				if (name == "sprite" && !closing)
					visible.Append('\uFFFC');
				else if (name == "br" && !closing)
					visible.Append('\n');
				else if (name == "link" && !closing)
				{
					linkStart = visible.Length;
					linkID = tag.Groups[3].Value;
				}
				else if (name == "link" && closing && linkStart >= 0)
				{
					TMP_LinkInfo link = new TMP_LinkInfo();
					link.linkID = linkID;
					link.linkText = visible.ToString(linkStart, visible.Length - linkStart);
					link.linkTextfirstCharacterIndex = linkStart;
					link.linkTextLength = visible.Length - linkStart;
					links.Add(link);
					linkStart = -1;
				}
			}
			visible.Append(m_Text, position, m_Text.Length - position);
			m_Parsed = visible.ToString();

			m_TextInfo = new TMP_TextInfo();
			m_TextInfo.characterCount = m_Parsed.Length;
			m_TextInfo.linkInfo = links.ToArray();
			m_TextInfo.linkCount = links.Count;
			m_TextInfo.lineCount = Measure(WrapWidth()).lines;
			m_TextInfo.characterInfo = Layout();
		}

		// Where each visible character lies in the rect: lines from the top left, each character one estimated advance
		// wide, a line broken at a newline or where the next character passes the rect's width.
		private TMP_CharacterInfo[] Layout()
		{
			var characters = new TMP_CharacterInfo[m_Parsed.Length];
			Rect rect = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
			float width = WrapWidth(), advance = fontSize * CharWidth, height = fontSize * LineHeight;
			int line = 0, column = 0;
			for (int i = 0; i < m_Parsed.Length; i++)
			{
				if (m_Parsed[i] != '\n' && column > 0 && width > 0f && (column + 1) * advance > width)
				{
					line++;
					column = 0;
				}
				float x = rect.xMin + margin.x + column * advance, top = rect.yMax - margin.y - line * height;
				characters[i] = new TMP_CharacterInfo { character = m_Parsed[i], lineNumber = line,
					bottomLeft = new Vector3(x, top - height, 0f), topRight = new Vector3(m_Parsed[i] == '\n' ? x : x + advance, top, 0f) };
				if (m_Parsed[i] == '\n')
				{
					line++;
					column = 0;
				}
				else
					column++;
			}
			return characters;
		}

		// Width of the widest line, the number of lines and their height once wrapped to width (no wrapping when width <= 0).
		private (float width, int lines, float height) Measure(float width)
		{
			if (m_Parsed.Length == 0)
				return (0f, 0, 0f);
			float widest = 0f;
			int lines = 0;
			foreach (string line in m_Parsed.Split('\n'))
			{
				float lineWidth = line.Length * fontSize * CharWidth;
				if (width > 0f && lineWidth > width)
				{
					lines += Mathf.CeilToInt(lineWidth / width);
					widest = width;
				}
				else
				{
					lines += 1;
					widest = Mathf.Max(widest, lineWidth);
				}
			}
			return (widest, lines, lines * fontSize * LineHeight);
		}

		private float WrapWidth()
		{
			return rectTransform != null ? rectTransform.rect.width - margin.x - margin.z : 0f;
		}

		public float preferredWidth
		{
			get { return Measure(0f).width + margin.x + margin.z; }
		}

		public float preferredHeight
		{
			get { return Measure(WrapWidth()).height + margin.y + margin.w; }
		}

		public Vector2 GetPreferredValues()
		{
			return new Vector2(preferredWidth, preferredHeight);
		}

		// The size of the text as laid out in the rect, centred on the rect's origin.
		public Bounds textBounds
		{
			get
			{
				var size = Measure(WrapWidth());
				return new Bounds(Vector3.zero, new Vector3(size.width, size.height, 0f));
			}
		}

		// Lays the text out again now, so textInfo follows the text and the rect's current width.
		public void ForceMeshUpdate()
		{
			Parse();
		}

		// Pushes changed vertex colours or positions to the mesh; there is no mesh here.
		public void UpdateVertexData()
		{
		}
	}
}
