// Stand-in for UnityEngine.UI.Text: holds its string and lays it out as one quad per character, so vertex i*4..i*4+3 belongs
// to character i, tags included, as Unity's generator did.
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		static readonly Regex s_Tag = new Regex(@"\G</?(b|i|size|color|material|quad)(=[^>]*)?>");

		[SerializeField] int m_FontSize = 14;
		[SerializeField] protected string m_Text = string.Empty;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? string.Empty;
				if (m_Text == v) return;
				m_Text = v;
				SetVerticesDirty();
			}
		}

		// Left-aligned lines from the top-left of the rect, broken at '\n' only. Rich-text tags take zero-width quads; a character
		// is drawn half the font size wide.
		protected override void OnPopulateMesh(VertexHelper toFill)
		{
			toFill.Clear();
			string s = m_Text ?? string.Empty;
			Rect r = rectTransform != null ? rectTransform.rect : new Rect(0f, 0f, 0f, 0f);
			Color32 c = color;
			float x = r.xMin, baseline = r.yMax - m_FontSize;
			int tagEnd = -1;
			for (int i = 0; i < s.Length; i++)
			{
				if (i > tagEnd && s[i] == '<')
				{
					Match m = s_Tag.Match(s, i);
					if (m.Success) tagEnd = i + m.Length - 1;
				}
				float x0 = x, x1 = x, y0 = baseline, y1 = baseline;
				if (i <= tagEnd) { }
				else if (s[i] == '\n') { x = r.xMin; baseline -= m_FontSize; }
				else
				{
					x1 = x + m_FontSize * 0.5f; y1 = baseline + m_FontSize;
					x = x1;
				}
				int n = toFill.currentVertCount;
				toFill.AddVert(new Vector3(x0, y1), c, new Vector4(0f, 1f));
				toFill.AddVert(new Vector3(x1, y1), c, new Vector4(1f, 1f));
				toFill.AddVert(new Vector3(x1, y0), c, new Vector4(1f, 0f));
				toFill.AddVert(new Vector3(x0, y0), c, new Vector4(0f, 0f));
				toFill.AddTriangle(n, n + 1, n + 2);
				toFill.AddTriangle(n + 2, n + 3, n);
			}
		}
	}
}
