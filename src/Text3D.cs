using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Renders a text to a 3D plane. Useful for 3D texts or texts that need to be positioned and rotated accurately. 
/// The text is left-aligned. The pivot parameter can be used to align the other corner points, for example
/// [0,.5] would position the plane on the middle of the left side of the text.
/// </summary>
[ExecuteInEditMode, RequireComponent (typeof (MeshFilter)), RequireComponent (typeof (MeshRenderer))]
public class Text3D : MonoBehaviour
{
    /// <summary>
    /// The text to be displayed by the 3D object. Use '\n' for linebreaks.
    /// </summary>
    [Multiline]
    public string text;

    /// <summary>
    /// The font used to render the text. The font material is also used as a default material for the object.
    /// </summary>
    public Font font;

    /// <summary>
    /// The desired font size in pixels.
    /// </summary>
    public int fontSize = 24;

    /// <summary>
    /// The number of pixels between lines. Can be negative.
    /// </summary>
    public int lineSpacing = 0;

    /// <summary>
    /// The number of pixels between characters. Can be negative.
    /// </summary>
    public int characterSpacing = 0;

    /// <summary>
    /// The size in pixels for which the text mesh is computed. The text mesh is then scaled (non-uniformly) to match the size of the Gfx2DRect
    /// </summary>
    [Tooltip("The size in pixels for which the text mesh is computed. The text mesh is then scaled (non-uniformly) to match the size of the Gfx2DRect")]
    public Vector2 virtualSize = new Vector2 (300, 100);

    /// <summary>
    /// The preferred mode for determining the virtual size. In fit mode, the virtualSize is overwritten with the required 
    /// spacing of the text itself.
    /// </summary>
    public PreferredSizeMode fitMode = PreferredSizeMode.free;

    /// <summary>
    /// Pivot of the mesh in normalized coordinates. 
    /// </summary>
    public Vector2 pivot;

    /// <summary>
    /// Horizontal alignment factor. 0 =&gt; left, 1 =&gt; right aligned.
    /// </summary>
    public Vector2 alignmentFactor;
	/// <summary>
   /// Specifies how text behaves when it overflows a given dimension.
   /// </summary>
   public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;
	/// <summary>
	/// Defines how the text behaves vertically when it overflows its bounds. Either overflow (Resizes the string height to fit) or truncate (Cuts off characters outside).
	/// </summary>
	public VerticalWrapMode verticalOverflow = VerticalWrapMode.Overflow;

    [Header("Colors")]
    public Color edgeColor = new Color (.1f, .1f, .1f);
    public Color gradientColor1 = new Color (.5f, .5f, .5f);
    public Color gradientColor2 = Color.white;

    /// <summary>
    /// Rebuilt on every ProcessText call; holds one entry per text line after wrapping, in
    /// top-to-bottom order.
    /// </summary>
    List<LineInfo> m_lineList;
    Vector3 m_textExtent;
    /// <summary>
    /// Glyph cache filled by GetLineExtent; AddWrappedLine and CreateMeshImpl read it by indexer,
    /// so every character must pass through GetLineExtent first or a KeyNotFoundException follows.
    /// </summary>
    Dictionary<char, CharacterInfo> m_charDic = new Dictionary<char, CharacterInfo>();
    float m_fontDescent;
    float m_fontAscent;

    /// <summary>
    /// One output line: its trimmed text and its (width, height, depth) in pixels, where depth
    /// carries the font size used as line advance.
    /// </summary>
    class LineInfo
    {
        public Vector2 extent;
        public string lineText;
    }

    public enum PreferredSizeMode
    {
        free,
        fit
    }
    
    /// <summary>
    /// Optionally an alternate material. If not assigned, a default material using the font's texture is used.
    /// </summary>
    public Material material;

    Material m_oldMaterial;
    string m_oldText;
    MeshFilter m_meshFilter;
    MeshRenderer m_meshRenderer;
    Mesh m_mesh;
    protected Vector3[] m_positions;
    protected Vector2[] m_uv1;
    protected Vector2[] m_uv2;
    protected Color[] m_color;
    protected int[] m_idx;

    /// <summary>
    /// Reuses each buffer when its length already matches, so repeated calls with the same counts
    /// allocate nothing; colours are always overwritten with the given colour.
    /// </summary>
    protected void AllocVertices (int nVtx, int nIdx, Color color)
    {
        if (m_positions == null || m_positions.Length != nVtx)
            m_positions = new Vector3 [nVtx];
        if (m_uv1 == null || m_uv1.Length != nVtx)
            m_uv1 = new Vector2 [nVtx];
        if (m_uv2 == null || m_uv2.Length != nVtx)
            m_uv2 = new Vector2 [nVtx];
        if (m_color == null || m_color.Length != nVtx)
            m_color = new Color [nVtx];
        
        for (int i = 0; i < nVtx; ++i)
            m_color [i] = color;

        if (m_idx == null || nIdx != m_idx.Length)
            m_idx = new int [nIdx];
    }

    public void CreateMesh ()
    {
        if (m_meshRenderer == null)
        {
            m_meshRenderer = GetComponent<MeshRenderer> ();
            if (m_meshRenderer == null)
                m_meshRenderer = gameObject.AddComponent<MeshRenderer> ();
        }

        if (m_meshFilter == null)
        {
            m_meshFilter = GetComponent<MeshFilter> ();
            if (m_meshFilter == null)
                m_meshFilter = gameObject.AddComponent<MeshFilter> ();
        }

        if (m_mesh == null)
            m_mesh = new Mesh ();

        // Fills m_positions, m_uv1 and m_idx; m_uv2 is left as it was, so its length may not match
        // the new vertex count.
        CreateMeshImpl ();

        // Triangles are cleared before vertices are replaced so Unity does not validate old
        // indices against a shorter vertex array.
        m_mesh.triangles = null;
        m_mesh.vertices = m_positions;
        m_mesh.uv = m_uv1;
        m_mesh.uv2 = m_uv2;
        m_mesh.colors = m_color;
        m_mesh.triangles = m_idx;
        m_meshFilter.mesh = m_mesh;
        m_mesh.RecalculateBounds ();

        m_meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        m_meshRenderer.receiveShadows = false;
        m_meshRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;

        // Runs after the mesh is assigned because UpdateTextColors writes colours and UV channels
        // 1 and 2 straight into m_mesh.
        PostCreate ();
    }

    /// <summary>
    /// Scans every glyph the font has loaded; with no glyphs both outputs stay 0, and the line
    /// height becomes 0.
    /// </summary>
    void GetTextParams (out float ascent, out float descent)
    {
        descent = 0f;
        ascent = 0f;
        foreach (var c in font.characterInfo)
        {
            descent = Mathf.Min (c.minY, descent);
            ascent = Mathf.Max (c.maxY, ascent);
        }
    }
    
    Vector3 GetLineExtent (string line)
    {
        float width = 0;
        // Scales font units to the requested size, e.g. ascent 20, descent -5, font.fontSize 50,
        // fontSize 24 gives (25 * 24) / 50 = 12 pixels.
        float height = (m_fontAscent - m_fontDescent) * fontSize / font.fontSize;
        float depth = fontSize;

        var chars = line.ToCharArray ();
        foreach (var c in chars)
        {
            CharacterInfo charInfo;
            if (!m_charDic.ContainsKey (c))
            {
                font.GetCharacterInfo (c, out charInfo);
                m_charDic.Add (c, charInfo);
            }
            else
            {
                charInfo = m_charDic [c];
            }

            // Spacing is added only between characters, not before the first, so "ab" with
            // advances 10 and 10 and spacing 2 at equal sizes measures 22.
            width += (charInfo.advance + (width > 0 ? characterSpacing : 0)) * ((float)fontSize) / font.fontSize;
        }

        return new Vector3 (width, height, depth);
    }

    /// <summary>
    /// Splits one line into lines no wider than virtualSize.x, preferring the last space and
    /// breaking inside a word when none exists; returns false once AddLine refuses a line.
    /// </summary>
    bool AddWrappedLine (string line)
    {
        float width = 0;
        float height = (m_fontAscent - m_fontDescent) * fontSize / font.fontSize;
        float depth = fontSize;

        var length = line.Length;
        int lastIndex = -1;
        int startIndex = 0;
        for (int i = 0; i < length; ++i)
        {
            var letter = line [i];
            var charInfo = m_charDic [letter];

            // Leading spaces of a fresh segment are skipped so they add no width.
            if (letter == ' ')
            {
                if (width == 0)
                    continue;
                lastIndex = i;
            }

            float advance = (charInfo.advance + (width > 0 ? characterSpacing : 0)) * ((float)fontSize) / font.fontSize;
            if (width + advance > virtualSize.x)
            {
                if (lastIndex < 0)
                {
                    //line too long even for empty line
                    if (i == startIndex)
                        return false;
					
                    //wrap inside word
                    var innerLine = line.Substring (startIndex, i - startIndex);
                    // Width here counts only the characters before i, which is exactly the emitted
                    // substring.
                    var extent = new Vector3 (width, height, depth);
                    if (!AddLine (innerLine, extent))
                        return false;

                    startIndex = i;
                    lastIndex = -1;
                    width = 0;
                    --i;
                }
                else
                {
                    //wrap at previous space
                    var wrappedLine = line.Substring (startIndex, lastIndex - startIndex).Trim ();
                    if (!AddLine (wrappedLine, GetLineExtent (wrappedLine)))
                        return false;

                    //now do wrap for the rest of the line
                    i = lastIndex;
                    startIndex = i;
                    lastIndex = -1;
                    width = 0;
                }
            }
            else
                width += advance;
        }
        var lastLine = line.Substring (startIndex).Trim ();
        return AddLine (lastLine, GetLineExtent (lastLine));
    }

    bool AddLine (string line, Vector3 extent)
    {
        //fail if text too long and we don't care about overflow
        if (m_textExtent.y + extent.y + lineSpacing > virtualSize.y && verticalOverflow == VerticalWrapMode.Truncate)
            return false;

        var info = new LineInfo ();
        info.lineText = line;
        info.extent = extent;
        m_lineList.Add (info);

        // The first line contributes its glyph height; each later one adds fontSize plus
        // lineSpacing, matching the per-line step in CreateMeshImpl.
        m_textExtent.y += m_textExtent.y == 0 ? extent.y : extent.z + lineSpacing;
        m_textExtent.x = Mathf.Max (m_textExtent.x, extent.x);
        
        return true;
    }

    void ProcessText ()
    {
        m_lineList = new List<LineInfo> ();

        // Must run before any GetLineExtent call, which reads m_fontAscent and m_fontDescent.
        GetTextParams (out m_fontAscent, out m_fontDescent);

        //convert \r\n into \n
        text = text.Replace ("\r\n", "\n");

        //parse lines
        string[] lines = text.Split (new char[] { '\n' });

        m_textExtent = Vector3.zero;
        // The cache is cleared each pass so glyph data from an earlier font or size is not reused.
        m_charDic = new Dictionary<char, CharacterInfo>();

        foreach (var line in lines)
        {
            var theLine = line.Trim ();
            var extent = GetLineExtent (theLine);
            //wrap lines longer than x
            if (horizontalOverflow == HorizontalWrapMode.Wrap && extent.x > virtualSize.x)
            {
                if (!AddWrappedLine (theLine))
                    break;
            }
            else if (!AddLine (theLine, extent))
                break;
        }
    }

    public void SetText (string newText)
    {
        text = newText;
        CreateMesh ();
    }

    /// <summary>
    /// Builds the quads in positions normalised to virtualSize, offset by pivot, so the mesh is
    /// later scaled to its final size.
    /// </summary>
    public void CreateMeshImpl ()
    {
        var pos = new List<Vector3> ();
        var uv = new List<Vector2> ();
        var idx = new List<int> ();

        // Fit mode measures the text without size limits and then takes its extent as the
        // virtual size.
        if (fitMode == PreferredSizeMode.fit)
        {
            virtualSize.x = float.MaxValue;
            virtualSize.y = float.MaxValue;
            ProcessText ();
            virtualSize.x = m_textExtent.x;
            virtualSize.y = m_textExtent.y;
        }
        else
            ProcessText ();
        //for alignment
        var top = (m_textExtent.y - fontSize * m_fontAscent / (font.fontSize)) / virtualSize.y;
        var bottom = (1.0f - fontSize * m_fontAscent / font.fontSize / virtualSize.y);
        var h = top + (bottom - top) * alignmentFactor.y - pivot.y;

        // First quad is a full-size backdrop with zero UVs, so vertex count is always 4 plus 4 per
        // character.
        AddQuad (pos, uv, idx, -pivot.x, (1.0f - pivot.x), -pivot.y, 1.0f - pivot.y, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero);

        foreach (var line in m_lineList)
        {
            // alignmentFactor.x of 0 gives left, 1 right, 0.5 centred; e.g. width 300 and line 200
            // at 0.5 starts at 50/300 = 0.167 before the pivot offset.
            float w = alignmentFactor.x * (virtualSize.x - line.extent.x) / virtualSize.x - pivot.x;
            var chars = line.lineText.ToCharArray ();
            for (int t = 0, s = line.lineText.Length; t < s; ++t)
            {
                var charInfo = m_charDic [chars [t]];

                var x = w;
                var xMax = w + charInfo.glyphWidth * ((float)fontSize) / (font.fontSize * virtualSize.x);

                w += (charInfo.advance + characterSpacing) * fontSize / (font.fontSize * virtualSize.x);

                var yMin = h + charInfo.minY * fontSize / (font.fontSize * virtualSize.y);
                var yMax = yMin + charInfo.glyphHeight * fontSize / (font.fontSize * virtualSize.y);

                AddQuad (pos, uv, idx, x, xMax, yMin, yMax, charInfo.uvBottomLeft, charInfo.uvBottomRight, charInfo.uvTopLeft, charInfo.uvTopRight);
            }
            h -= (fontSize + lineSpacing) / virtualSize.y;
        }

        m_positions = pos.ToArray ();
        m_uv1 = uv.ToArray ();
        m_idx = idx.ToArray ();
        // Cleared so UpdateTextColors allocates a buffer sized to the new vertex count.
        m_color = null;
    }

    /// <summary>
    /// Vertices go counter-clockwise from bottom-left; the index order 0,2,1 and 0,3,2 sets the
    /// winding that decides which face is visible.
    /// </summary>
    static void AddQuad (List<Vector3> pos, List<Vector2> uv, List<int> idx, float xMin, float xMax, float yMin, float yMax, Vector2 uvBottomLeft, Vector2 uvBottomRight, Vector2 uvTopLeft, Vector2 uvTopRight)
    {
        var nVertex = pos.Count;

        pos.Add (new Vector3 (xMin, yMin, 0));
        pos.Add (new Vector3 (xMax, yMin, 0));
        pos.Add (new Vector3 (xMax, yMax, 0));
        pos.Add (new Vector3 (xMin, yMax, 0));

        uv.Add (uvBottomLeft);
        uv.Add (uvBottomRight);
        uv.Add (uvTopRight);
        uv.Add (uvTopLeft);

        idx.Add (nVertex + 0);
        idx.Add (nVertex + 2);
        idx.Add (nVertex + 1);
        idx.Add (nVertex + 0);
        idx.Add (nVertex + 3);
        idx.Add (nVertex + 2);
    }

    /// <summary>
    /// Edge colour goes to vertex colours and the two gradient colours to UV channels 1 and 2, one
    /// copy per vertex, for the material's shader to read.
    /// </summary>
    void UpdateTextColors ()
    {
        if (m_mesh == null || m_positions == null)
            return;
        var length = m_positions.Length;

        var gradientData1UV = new List<Vector4>();
        var gradientData2UV = new List<Vector4>();

        if (m_color == null || length != m_color.Length)
            m_color = new Color[length];

        for (int i = 0, l = length; i < l; ++i)
        {
            m_color [i] = edgeColor;
            gradientData1UV.Add (new Vector4 (gradientColor1.r, gradientColor1.g, gradientColor1.b, gradientColor1.a));
            gradientData2UV.Add (new Vector4 (gradientColor2.r, gradientColor2.g, gradientColor2.b, gradientColor2.a));
        }

        m_mesh.colors = m_color;
        m_mesh.SetUVs (1, gradientData1UV);
        m_mesh.SetUVs (2, gradientData2UV);
    }

    public void PostCreate ()
    {
        UpdateTextColors ();
    }

    /// <summary>
    /// Sets the colors.
    /// </summary>
    /// <param name="_edgeColor">Edge color.</param>
    /// <param name="_gradientColor1">Gradient color 1.</param>
    /// <param name="_gradientColor2">Gradient color 2.</param>
    public void SetColors (Color _edgeColor, Color _gradientColor1, Color _gradientColor2)
    {
        edgeColor = _edgeColor;
        gradientColor1 = _gradientColor1;
        gradientColor2 = _gradientColor2;
        
        UpdateTextColors ();
    }

    void Update ()
    {
        // Any change of text, set in code or in the inspector, triggers a full rebuild on the next
        // frame, also in edit mode.
        if (m_oldText != text)
        {
            m_oldText = text;
            SetText (text);
        }

        if (m_oldMaterial != material)
        {
            // A null material is assigned as well.
            m_meshRenderer.material = material;
            m_oldMaterial = material;
        }
    }
}
