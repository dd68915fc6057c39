// Stand-in for UnityEngine.Font and CharacterInfo (with the text enums FontStyle, HorizontalWrapMode, VerticalWrapMode): a font
// keeps the glyph table it was given and answers glyph queries from it; nothing is rasterized.
using System;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum HorizontalWrapMode { Wrap, Overflow }
	public enum VerticalWrapMode { Truncate, Overflow }

	// One glyph: metrics in pixels at its size, and its texture coordinates in the font texture.
	[Serializable]
	public struct CharacterInfo
	{
		public int index;
		public int size;
		public FontStyle style;

		public int advance { get; set; }
		public int minX { get; set; }
		public int maxX { get; set; }
		public int minY { get; set; }
		public int maxY { get; set; }
		public int glyphWidth { get { return maxX - minX; } set { maxX = minX + value; } }
		public int glyphHeight { get { return maxY - minY; } set { maxY = minY + value; } }
		public Vector2 uvBottomLeft { get; set; }
		public Vector2 uvBottomRight { get; set; }
		public Vector2 uvTopLeft { get; set; }
		public Vector2 uvTopRight { get; set; }
	}

	public sealed class Font : Object
	{
		[SerializeField] CharacterInfo[] m_CharacterInfo = new CharacterInfo[0];
		[SerializeField] int m_FontSize;

		public Font() { }
		public Font(string name) { this.name = name; }

		// The glyphs the font holds (Unity: those currently in its texture).
		public CharacterInfo[] characterInfo { get { return m_CharacterInfo; } set { m_CharacterInfo = value ?? new CharacterInfo[0]; } }

		// Size the glyph table was made for (settable only in the stand-in, where the host makes fonts).
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

		// Finds the glyph for ch at the size and style; size 0 (asked or in the table) means the font's own size. False (and an empty info) when the table lacks it.
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
		{
			int wanted = size == 0 ? m_FontSize : size;
			foreach (CharacterInfo c in m_CharacterInfo)
			{
				if (c.index == ch && c.style == style && (c.size == 0 ? m_FontSize : c.size) == wanted)
				{
					info = c;
					return true;
				}
			}
			info = default(CharacterInfo);
			return false;
		}
	}
}
