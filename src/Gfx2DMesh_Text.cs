using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text mesh laid out from the font's CharacterInfo, one quad per character, in coordinates
/// normalised to virtualSize so the rect's scale gives its final size. The edge colour goes to the
/// vertex colours and the two gradient colours to UV channels 1 and 2, for the text shader.
/// </summary>
[ExecuteInEditMode]
public class Gfx2DMesh_Text : Gfx2DMesh
{
	//-----------------------------
	#region Helper

	/// <summary>
	/// free: lay the text out in virtualSize as set; fit: virtualSize takes the size of the text
	/// itself (no wrapping); rect: virtualSize takes the rect size, so wrapping and truncation
	/// follow the rect.
	/// </summary>
	public enum PreferredSizeMode
	{
		free,
		fit,
		rect
	}

	/// <summary>
	/// One laid out line: its text and its (width, height, line pitch) in virtual units.
	/// </summary>
	protected class LineInfo
	{
		public Vector3 extent;
		public string lineText;
	}

	#endregion

	//-----------------------------
	#region Params

	[Multiline]
	public string text;
	public Font font;
	/// <summary>
	/// The desired font size in pixels.
	/// </summary>
	public int fontSize = 24;
	/// <summary>
	/// The number of pixels between lines and between characters. Can be negative.
	/// </summary>
	public int lineSpacing = 0;
	public int characterSpacing = 0;
	[Tooltip("The size in pixels for which the text mesh is computed. The text mesh is then scaled (non-uniformly) to match the size of the Gfx2DRect")]
	public Vector2 virtualSize = new Vector2(300, 100);
	public PreferredSizeMode fitMode = PreferredSizeMode.free;
	/// <summary>
	/// 0 => left/bottom, 1 => right/top aligned.
	/// </summary>
	public Vector2 alignmentFactor;
	public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;
	public VerticalWrapMode verticalOverflow = VerticalWrapMode.Overflow;

	[Header("Colors")]
	public Color edgeColor = new Color(.1f, .1f, .1f);
	public Color gradientColor1 = new Color(.5f, .5f, .5f);
	public Color gradientColor2 = Color.white;

	#endregion

	//-----------------------------
	#region Layout

	/// <summary>
	/// Rebuilt by each ProcessText, one entry per output line, top to bottom.
	/// </summary>
	protected List<LineInfo> m_lineList = new List<LineInfo>();
	protected Vector3 m_textExtent;
	protected float m_fontAscent;
	protected float m_fontDescent;
	/// <summary>
	/// Rect size the mesh was built for; in rect mode a new size rebuilds it.
	/// </summary>
	protected Vector2 m_crtRectSize;
	protected Vector3 dummyV3;

	Dictionary<char, CharacterInfo> m_charDic = new Dictionary<char, CharacterInfo>();
	string m_oldText;

	#endregion

	//-----------------------------
	#region Functions

	void Update()
	{
		// Texts written straight to the field, in code or in the inspector, are rebuilt here.
		if (m_oldText != text)
		{
			m_oldText = text;
			SetText(text);
		}
	}

	public void SetText(string newText)
	{
		text = newText;
		CreateMesh();
	}

	public virtual void SetColors(Color _edgeColor, Color _gradientColor1, Color _gradientColor2)
	{
		edgeColor = _edgeColor;
		gradientColor1 = _gradientColor1;
		gradientColor2 = _gradientColor2;
		UpdateTextColors();
	}

	public virtual void SetColors(TextColors colors)
	{
		SetColors(colors.edgeColor, colors.color1, colors.color2);
	}

	public override void SetAlpha(float fAlpha)
	{
		edgeColor.a = fAlpha;
		gradientColor1.a = fAlpha;
		gradientColor2.a = fAlpha;
		UpdateTextColors();
	}

	/// <summary>
	/// Glyph data of the font in font.fontSize units, cached until the next ProcessText.
	/// </summary>
	protected CharacterInfo GetCharacterInfo(char chr)
	{
		CharacterInfo charInfo;
		if (!m_charDic.TryGetValue(chr, out charInfo))
		{
			font.GetCharacterInfo(chr, out charInfo);
			m_charDic.Add(chr, charInfo);
		}
		return charInfo;
	}

	/// <summary>
	/// Ascent and descent over every glyph the font holds.
	/// </summary>
	void GetTextParams(out float ascent, out float descent)
	{
		ascent = 0f;
		descent = 0f;
		foreach (CharacterInfo c in font.characterInfo)
		{
			descent = Mathf.Min(c.minY, descent);
			ascent = Mathf.Max(c.maxY, ascent);
		}
	}

	/// <summary>
	/// Splits the text into lines, wrapping them to virtualSize.x; with bTruncate and vertical
	/// truncation, lines past virtualSize.y are dropped.
	/// </summary>
	protected void ProcessText(bool bTruncate)
	{
		m_lineList = new List<LineInfo>();
		m_textExtent = Vector3.zero;
		// Cleared each pass so glyphs of an earlier font are not reused.
		m_charDic.Clear();
		GetTextParams(out m_fontAscent, out m_fontDescent);

		string[] lines = (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
		foreach (string line in lines)
		{
			string theLine = line.Trim();
			Vector3 extent = GetLineExtent(theLine);
			// Fit mode takes the size of the text, so there is nothing to wrap to.
			if (fitMode != PreferredSizeMode.fit && horizontalOverflow == HorizontalWrapMode.Wrap && extent.x > virtualSize.x)
			{
				if (!AddWrappedLine(theLine, bTruncate))
					break;
			}
			else if (!AddLine(theLine, extent, bTruncate))
			{
				break;
			}
		}
	}

	protected virtual Vector3 GetLineExtent(string line)
	{
		float fWidth = 0;
		float fHeight = (m_fontAscent - m_fontDescent) * fontSize / (float)font.fontSize;
		int nChr = line.Length;
		for (int i = 0; i < nChr; ++i)
		{
			CharacterInfo charInfo = GetCharacterInfo(line[i]);
			// Spacing only between characters, not before the first one.
			fWidth += (charInfo.advance + ((fWidth > 0) ? characterSpacing : 0)) * fontSize / (float)font.fontSize;
		}
		dummyV3.Set(fWidth, fHeight, fontSize);
		return dummyV3;
	}

	/// <summary>
	/// Breaks the line at the last space that fits, or inside a word when there is none. Returns
	/// false when a character is wider than the box or a line is truncated.
	/// </summary>
	protected virtual bool AddWrappedLine(string line, bool bTruncate)
	{
		float fHeight = (m_fontAscent - m_fontDescent) * fontSize / (float)font.fontSize;
		float fWidth = 0;
		int iLastSpacing = -1;
		int iLineStart = 0;
		int nChr = line.Length;
		for (int iChr = 0; iChr < nChr; ++iChr)
		{
			char chr = line[iChr];
			if (chr == ' ')
			{
				// A line never starts with a space
				if (fWidth == 0)
				{
					iLineStart = iChr + 1;
					continue;
				}
				iLastSpacing = iChr;
			}

			float fChrWidth = (GetCharacterInfo(chr).advance + ((fWidth > 0) ? characterSpacing : 0)) * fontSize / (float)font.fontSize;
			if (fWidth + fChrWidth <= virtualSize.x)
			{
				fWidth += fChrWidth;
				continue;
			}

			if (iLastSpacing < 0)
			{
				// Can't break before the first character of a line: the text overflows
				if (iChr == iLineStart)
					return false;

				// Break inside the word, this character starts the next line
				dummyV3.Set(fWidth, fHeight, fontSize);
				if (!AddLine(line.Substring(iLineStart, iChr - iLineStart), dummyV3, bTruncate))
					return false;
				iLineStart = iChr;
				--iChr;
			}
			else
			{
				// Break at the last space, the next line starts after it
				string newLine = line.Substring(iLineStart, iLastSpacing - iLineStart).TrimEnd();
				if (!AddLine(newLine, GetLineExtent(newLine), bTruncate))
					return false;
				iChr = iLastSpacing;
				iLineStart = iLastSpacing + 1;
			}
			iLastSpacing = -1;
			fWidth = 0;
		}

		string lastLine = iLineStart < nChr ? line.Substring(iLineStart).Trim() : string.Empty;
		return AddLine(lastLine, GetLineExtent(lastLine), bTruncate);
	}

	protected virtual bool AddLine(string line, Vector3 extent, bool bTruncate)
	{
		if (bTruncate && verticalOverflow == VerticalWrapMode.Truncate && m_textExtent.y + extent.y + lineSpacing > virtualSize.y)
			return false;

		LineInfo lineInfo = new LineInfo();
		lineInfo.lineText = line;
		lineInfo.extent = extent;
		m_lineList.Add(lineInfo);
		// The first line adds its glyph height, later ones the line pitch plus spacing.
		m_textExtent.y += (m_textExtent.y == 0) ? extent.y : (extent.z + lineSpacing);
		m_textExtent.x = Mathf.Max(m_textExtent.x, extent.x);
		return true;
	}

	/// <summary>
	/// Streams are reused when the counts match; every quad must then be filled by AddQuad.
	/// </summary>
	protected void ResizeStreams(int nVertices, int nIndices)
	{
		if (m_positions == null || m_positions.Length != nVertices)
		{
			m_positions = new Vector3[nVertices];
		}
		if (m_uv1 == null || m_uv1.Length != nVertices)
		{
			m_uv1 = new Vector2[nVertices];
		}
		if (m_uv2 == null || m_uv2.Length != nVertices)
		{
			m_uv2 = new Vector2[nVertices];
		}
		if (m_idx == null || m_idx.Length != nIndices)
		{
			m_idx = new int[nIndices];
		}
	}

	protected void AddQuad(int iQuad, float xMin, float xMax, float yMin, float yMax, Vector2 uvBottomLeft, Vector2 uvBottomRight, Vector2 uvTopLeft, Vector2 uvTopRight)
	{
		int iVert = iQuad * 4;

		m_positions[iVert+0].Set(xMin, yMin, 0);
		m_positions[iVert+1].Set(xMax, yMin, 0);
		m_positions[iVert+2].Set(xMax, yMax, 0);
		m_positions[iVert+3].Set(xMin, yMax, 0);
		m_uv1[iVert+0] = uvBottomLeft;
		m_uv1[iVert+1] = uvBottomRight;
		m_uv1[iVert+2] = uvTopRight;
		m_uv1[iVert+3] = uvTopLeft;

		m_idx[iQuad*6 + 0] = iVert;
		m_idx[iQuad*6 + 1] = iVert + 2;
		m_idx[iQuad*6 + 2] = iVert + 1;
		m_idx[iQuad*6 + 3] = iVert;
		m_idx[iQuad*6 + 4] = iVert + 3;
		m_idx[iQuad*6 + 5] = iVert + 2;
	}

	public override void CreateMeshImpl()
	{
		if (Gfx2DMaskManager.Instance != null)
		{
			if (font == null)
				font = Gfx2DMaskManager.Instance.defaultFont;
			if (material == null)
				material = Gfx2DMaskManager.Instance.defaultTextMaterial;
		}

		Gfx2DRect rect2d = Rect2D;
		m_crtRectSize = rect2d.size;

		// Colours are rebuilt by UpdateTextColors for the new vertex count.
		m_color = null;
		if (font == null)
		{
			m_lineList = new List<LineInfo>();
			ResizeStreams(0, 0);
			return;
		}

		if (fitMode == PreferredSizeMode.fit)
		{
			ProcessText(false);
			virtualSize.x = m_textExtent.x;
			virtualSize.y = m_textExtent.y;
		}
		else
		{
			if (fitMode == PreferredSizeMode.rect)
			{
				virtualSize = rect2d.size;
			}
			ProcessText(true);
		}

		int nQuad = 0;
		foreach (LineInfo lineInfo in m_lineList)
		{
			nQuad += lineInfo.lineText.Length;
		}
		ResizeStreams(nQuad * 4, nQuad * 6);

		float fScale = fontSize / (float)font.fontSize;
		// Vertical alignment: 0 puts the block on the bottom of the box, 1 on the top
		float minBaselineY = (m_textExtent.y - fScale * m_fontAscent) / virtualSize.y;
		float maxBaselineY = 1.0f - fScale * m_fontAscent / virtualSize.y;
		float baselineY = minBaselineY + (maxBaselineY - minBaselineY) * alignmentFactor.y - rect2d.pivot.y;

		int iQuad = 0;
		foreach (LineInfo lineInfo in m_lineList)
		{
			// Horizontal alignment
			float baselineX = alignmentFactor.x * (virtualSize.x - lineInfo.extent.x) / virtualSize.x - rect2d.pivot.x;
			int nChr = lineInfo.lineText.Length;
			for (int i = 0; i < nChr; ++i)
			{
				CharacterInfo charInfo = GetCharacterInfo(lineInfo.lineText[i]);
				float minX = baselineX;
				float maxX = baselineX + charInfo.glyphWidth * fScale / virtualSize.x;
				baselineX += (charInfo.advance + characterSpacing) * fScale / virtualSize.x;

				float minY = baselineY + charInfo.minY * fScale / virtualSize.y;
				float maxY = minY + charInfo.glyphHeight * fScale / virtualSize.y;
				AddQuad(iQuad++, minX, maxX, minY, maxY, charInfo.uvBottomLeft, charInfo.uvBottomRight, charInfo.uvTopLeft, charInfo.uvTopRight);
			}
			// Move baseline down
			baselineY -= (fontSize + lineSpacing) / virtualSize.y;
		}
	}

	/// <summary>
	/// Edge colour to the vertex colours, gradient colours to UV channels 1 and 2, one copy per
	/// vertex.
	/// </summary>
	protected virtual void UpdateTextColors()
	{
		if (m_mesh == null)
		{
			CreateMesh();
			return;
		}

		int nVertices = m_positions == null ? 0 : m_positions.Length;
		if (m_color == null || m_color.Length != nVertices)
		{
			m_color = new Color[nVertices];
		}

		List<Vector4> gradientData1UV = new List<Vector4>(nVertices);
		List<Vector4> gradientData2UV = new List<Vector4>(nVertices);
		for (int i = 0; i < nVertices; ++i)
		{
			m_color[i] = edgeColor;
			gradientData1UV.Add(new Vector4(gradientColor1.r, gradientColor1.g, gradientColor1.b, gradientColor1.a));
			gradientData2UV.Add(new Vector4(gradientColor2.r, gradientColor2.g, gradientColor2.b, gradientColor2.a));
		}

		m_mesh.colors = m_color;
		m_mesh.SetUVs(1, gradientData1UV);
		m_mesh.SetUVs(2, gradientData2UV);
	}

	#endregion

	//-----------------------------
	// events
	public override void PostCreate()
	{
		base.PostCreate();
		m_oldText = text;
		UpdateTextColors();
	}

	//-----------------------------
	// updates
	public override void OnRefresh()
	{
		// In rect mode the layout follows the rect size, so a resized rect is laid out again.
		if (m_mesh == null || (fitMode == PreferredSizeMode.rect && !Gfx2DElement.EqualsV2(m_crtRectSize, Rect2D.size)))
		{
			CreateMesh();
		}
	}
}
