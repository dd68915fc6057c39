/*
 * Extends Unity's UI Text so that <a href> anchors show as colored, underlined, tappable links.
 * FormatOutputText turns each anchor into a color-tagged span and records which mesh vertices that
 * span covers. OnPopulateMesh draws the formatted string while leaving the raw text untouched,
 * then measures one rectangle per rendered line of each link from those vertices. CoCreateBoxes
 * later turns each rectangle into an underline Image child, and OnPointerDown hit-tests the same
 * rectangles to raise hyperlinkTapEvent with the href. The rectangles live in m_hyperlinksData,
 * which each format pass rebuilds.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Legal
{
    [ExecuteInEditMode]
    public class HyperText : Text, IPointerDownHandler
    {
        /// <summary>
        /// Group 1 is the href value, which may not contain '&gt;' or whitespace. Group 2 is the
        /// shown text, matched lazily up to the first closing tag; Singleline lets it span line
        /// breaks. For &lt;a href="x"&gt;Terms&lt;/a&gt;, group 1 is x and group 2 is Terms.
        /// </summary>
        private static readonly Regex s_hyperlinkRegexFormat = new Regex(@"<a href=""([^>\n\s]+)"">(.*?)(</a>)", RegexOptions.Singleline);
        /// <summary>
        /// Every HyperText instance shares this builder. FormatOutputText empties it at the start
        /// of each pass and reads it out before returning, so one pass must finish before another
        /// begins.
        /// </summary>
        private static readonly StringBuilder s_TextBuilder = new StringBuilder();

        private string fixedString;
        /// <summary>
        /// Raised with the href of the tapped link.
        /// </summary>
        public HrefClickEvent hyperlinkTapEvent;
        /// <summary>
        /// Each FormatOutputText pass rebuilds this as an ordered split of the raw text into plain
        /// runs and link runs.
        /// </summary>
        private List<TextFragment> textFragments;

        /// <summary>
        /// This color is used both in the color tag around link text and for the underline images;
        /// the default is opaque blue.
        /// </summary>
        public Color32 hyperlinkColor = new Color32(0x00, 0x00, 0xFF, 0xFF);
        /// <summary>
        /// The height of each underline image, in the text's local units.
        /// </summary>
        public float underlineThickness = 2f;
        /// <summary>
        /// The gap between the bottom of a link's box and the top of its underline.
        /// </summary>
        public float underlineOffset = 2f;
        /// <summary>
        /// The last text seen by ResetHyperlinksData; Update compares the current text against it
        /// to notice edits.
        /// </summary>
        string previousText = string.Empty;

        /// <summary>
        /// One link's href, its vertex range in the formatted mesh, and the rectangles it occupies,
        /// one per rendered line.
        /// </summary>
        [Serializable]
        public class HyperlinkData
        {
            /// <summary>
            /// These are the first and last vertex of the link text, assuming four vertices per
            /// character of the formatted string.
            /// </summary>
            public int startIndex;
            public int endIndex;
            public string name;
            /// <summary>
            /// OnPopulateMesh fills these in the text's local space, the space that OnPointerDown
            /// and CoCreateBoxes both use.
            /// </summary>
            public List<Rect> boxes = new List<Rect>();
        }

        [Serializable]
        public class HrefClickEvent : UnityEvent<string> { }

        private List<HyperlinkData> m_hyperlinksData = new List<HyperlinkData>();
        /// <summary>
        /// When true, each format pass appends fresh entries. When false, the pass rewrites the
        /// vertex ranges of the entries already listed, in match order. ResetHyperlinksData sets it
        /// back to true.
        /// </summary>
        public bool gatheringHyperlinkData = true;

        /// <summary>
        /// A slice of the raw text. Link fragments keep the whole anchor, its href and its shown
        /// text. Plain fragments have an empty hyperlink and hold the same string in originalText
        /// and alternateText.
        /// </summary>
        struct TextFragment
        {
            public string originalText;
            public string hyperlink;
            public string alternateText;
            public int startIndex;
            public int length;

            public override string ToString()
            {
                string fragInfo = string.Empty;
                fragInfo += "originalText: " + originalText + "\n";
                fragInfo += "hyperlink: " + hyperlink + "\n";
                fragInfo += "alternateText: " + alternateText + "\n";
                fragInfo += "startIndex: " + startIndex + "\n";
                fragInfo += "length: " + length;

                return fragInfo;
            }
        }

        /// <summary>
        /// Converts the press into the rect transform's local space, the same space the boxes were
        /// measured in. It fires only for the first box that contains the point, and no later links
        /// are checked.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            Vector2 localPosition = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localPosition);


            foreach (var link in m_hyperlinksData)
            {
                var boxes = link.boxes;
                for (var i = 0; i < boxes.Count; ++i)
                {
                    if (boxes[i].Contains(localPosition))
                    {
                        Debug.Log("tap on link " + link.name + " on box " + i);
                        hyperlinkTapEvent.Invoke(link.name);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the current text as seen and adopts any underline children already present, so the
        /// first box rebuild removes them instead of leaving duplicates.
        /// </summary>
        protected override void Start()
        {
            ResetHyperlinksData();
            RefreshUnderlineList();

            base.Start();
        }

        /// <summary>
        /// Replaces imageList with the Image of every child, nested ones included, that carries
        /// UnderlineHelper; these become the objects that ClearSprites destroys.
        /// </summary>
        void RefreshUnderlineList()
        {
            imageList.Clear();

            UnderlineHelper[] boxHelpers = GetComponentsInChildren<UnderlineHelper>();

            foreach (var helper in boxHelpers)
            {
                Image img = helper.GetComponent<Image>();

                if (img != null)
                {
                    imageList.Add(img);
                }
            }
        }

        /// <summary>
        /// This only resets the tracking state when the text changes; the vertex data itself is
        /// rebuilt through SetVerticesDirty and OnPopulateMesh.
        /// </summary>
        void Update()
        {
            if (previousText != text)
            {
                ResetHyperlinksData();
            }
        }

        /// <summary>
        /// Reformats right away so m_hyperlinksData holds fresh vertex ranges before the mesh is
        /// rebuilt; the returned string is not needed here.
        /// </summary>
        public override void SetVerticesDirty()
        {
            base.SetVerticesDirty();
            FormatOutputText();
        }

        /// <summary>
        /// Creates an underline child and adds it to imageList. Both anchors sit at the parent's
        /// center, so the offsets set in CoCreateBoxes give a fixed size that does not depend on
        /// the parent's size.
        /// </summary>
        RectTransform AddBox(Rect rect)
        {
            var obj = new GameObject("hyperBox");
            imageList.Add(obj.AddComponent<Image>());
            obj.AddComponent<UnderlineHelper>();

            var tr = obj.GetComponent<RectTransform>();
            tr.SetParent(transform, false);
            tr.anchorMin = Vector2.one * 0.5f;
            tr.anchorMax = Vector2.one * 0.5f;

            return tr;
        }

        /// <summary>
        /// The underline images this component owns; ClearSprites destroys their GameObjects.
        /// </summary>
        List<Image> imageList = new List<Image>();

        /// <summary>
        /// DestroyImmediate removes the objects at once, and this also works in edit mode, where
        /// this component runs.
        /// </summary>
        void ClearSprites()
        {
            foreach (var img in imageList)
            {
                DestroyImmediate(img.gameObject);
            }
            imageList.Clear();
        }

        /// <summary>
        /// Waits until the frame has finished rendering, then replaces all underline images with
        /// one per link box. The first pass appends images in box order, and the second walks the
        /// boxes in that same order. Because ClearSprites emptied the list first, imageList[k]
        /// matches the k-th box.
        /// </summary>
        public IEnumerator CoCreateBoxes()
        {
            yield return new WaitForEndOfFrame();

            var cnt = 0;

            ClearSprites();

            foreach (var link in m_hyperlinksData)
            {
                foreach (var b in link.boxes)
                {
                    AddBox(b);
                }
            }

            cnt = 0;

            foreach (var link in m_hyperlinksData)
            {
                foreach (var b in link.boxes)
                {
                    imageList[cnt].color = hyperlinkColor;
                    var tr = imageList[cnt++].GetComponent<RectTransform>();
                    // With a top-center pivot and offsets that give width b.size.x and height
                    // underlineThickness, the localPosition puts the bar's top edge
                    // underlineOffset below the box. For example, a box with center (10,5) and
                    // size (40,12), with offset 2 and thickness 2, gives position (10,-3); the box
                    // bottom is at -1, and the bar spans y -5 to -3.
                    tr.pivot = new Vector2(0.5f, 1);
                    tr.offsetMin = new Vector2(-b.size.x / 2, -underlineThickness);
                    tr.offsetMax = new Vector2(b.size.x / 2, 0);
                    tr.localPosition = b.center - Vector2.up * (underlineOffset + b.size.y / 2);
                }
            }
        }

        /// <summary>
        /// Grows the bounds to include every corner of the quad.
        /// </summary>
        void AddQuadToBounds(Vector3[] arrPos, ref Bounds bounds)
        {
            for (int i = 0; i < arrPos.Length; i++)
            {
                bounds.Encapsulate(arrPos[i]);
            }
        }

        /// <summary>
        /// Returns true only when every corner lies strictly below the bottom of the current
        /// bounds, which is taken to mean the quad starts a new line. For example, with
        /// bounds.min.y at 0, a quad spanning y -14 to -2 starts a new line, but one spanning -1 to
        /// 10 does not.
        /// </summary>
        bool IsQuadOnNextLine(Vector3[] arrPos, Bounds bounds)
        {
            for (int i = 0; i < arrPos.Length; i++)
            {
                if (arrPos[i].y >= bounds.min.y)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Starts from the first point with zero size, rather than from a default Bounds that would
        /// also enclose the origin. An empty array gives a zero-size bounds at the origin.
        /// </summary>
        Bounds CreateBounds(Vector3[] arrPos)
        {
            if (arrPos.Length <= 0) return new Bounds();
            Bounds bounds = new Bounds(arrPos[0], Vector3.zero);
            for (int i = 1; i < arrPos.Length; i++)
            {
                bounds.Encapsulate(arrPos[i]);
            }
            return bounds;
        }


        /// <summary>
        /// A scratch vertex and quad corners, reused for every quad read in OnPopulateMesh.
        /// </summary>
        UIVertex vert = new UIVertex();
        Vector3[] corners = new Vector3[4];

        /// <summary>
        /// The formatted string is swapped in only while the base class builds the mesh. The raw
        /// text is then restored, so the text property keeps its anchors.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vertexHelper)
        {
            var toFill = m_Text;
            m_Text = FormatOutputText();

            base.OnPopulateMesh(vertexHelper);

            m_Text = toFill;

            foreach (var link in m_hyperlinksData)
            {
                link.boxes.Clear();

                // A link whose first vertex lies past the generated vertices, such as text that
                // did not fit, keeps no boxes.
                if (link.startIndex >= vertexHelper.currentVertCount)
                {
                    continue;
                }

                var output = link.name;
               
                vertexHelper.PopulateUIVertex(ref vert, link.startIndex);

                var bounds = new Bounds(Vector3.zero, Vector3.zero);
                
                // Walks the link one quad of four vertices at a time. Quads on the same line merge
                // into one box, and a new box starts when a quad falls below the current one.
                for (int i = link.startIndex; i < link.endIndex; i += 4)
                {
                    if (i >= vertexHelper.currentVertCount)
                    {
                        break;
                    }

                    for (var j = 0; j < 4; ++j)
                    {
                        vertexHelper.PopulateUIVertex(ref vert, i + j);

                        corners[j] = vert.position;
                    }

                    // Bounds of almost zero size count as not started yet, so the next quad seeds
                    // them instead of being merged with the origin.
                    if (bounds.size.magnitude <= 0.01f)
                    {
                        bounds = CreateBounds(corners);
                        
                    }
                    else if (IsQuadOnNextLine(corners, bounds))
                    {
                        if (bounds.size.magnitude > 0.01f)
                        {
                            link.boxes.Add(new Rect(bounds.min, bounds.size));
                        }

                        bounds = CreateBounds(corners);
                    }
                    else
                    {
                        AddQuadToBounds(corners, ref bounds);
                    }
                }

                // Closes the box for the link's last line.
                if (bounds.size.magnitude > 0.01f)
                {
                    link.boxes.Add(new Rect(bounds.min, bounds.size));
                }

                foreach (var boxRect in link.boxes)
                {
                    output += "[" + boxRect.min + "->" + boxRect.max + "|" + boxRect.center + ": " + boxRect.size + "]; ";
                }

                Debug.Log(output);
            }

            // The underline images are recreated after each mesh build, from the boxes just
            // measured.
            StartCoroutine(CoCreateBoxes());
        }

        /// <summary>
        /// Rebuilds the link list and fragments from the raw text. It returns the text with each
        /// anchor replaced by its shown text wrapped in a color tag; text outside anchors is copied
        /// unchanged.
        /// </summary>
        protected string FormatOutputText()
        {
            m_hyperlinksData.Clear();
            s_TextBuilder.Length = 0;


            int indexText = 0;

            fixedString = text;

            var startIndex = 0;
            
            var cnt = 0;

            if (textFragments == null)
            {
                textFragments = new List<TextFragment>();
            }
            else
            {
                textFragments.Clear();
            }

            // The end index, in the raw text, of the last anchor handled; it is used to find the
            // plain gap before the next anchor.
            var totalUntilNow = 0;

            var originalText = string.Empty;
            var hyperlinkText = string.Empty;
            var alternateText = string.Empty;
            var tempStartIndex = 0;
            var tempLength = 0;

            // Check every hyperlink in the text
            for (Match match = s_hyperlinkRegexFormat.Match(fixedString); match.Success; match = match.NextMatch())
            {
                originalText = match.Groups[0].ToString();
                hyperlinkText = ( !string.IsNullOrEmpty(match.Groups[1].ToString()) ) ? match.Groups[1].ToString() : string.Empty;
                alternateText = match.Groups[2].ToString();
                tempStartIndex = match.Index;
                tempLength = match.Groups[0].Length;

                var fragment = CreateTextFragment(originalText, hyperlinkText, alternateText, tempStartIndex, tempLength);

                // Emits a plain fragment for any raw text between the previous anchor and this
                // one.
                if (totalUntilNow < fragment.startIndex)
                {
                    originalText = alternateText = fixedString.Substring(totalUntilNow, (fragment.startIndex - totalUntilNow));
                    hyperlinkText = string.Empty;
                    tempStartIndex = totalUntilNow;
                    tempLength = originalText.Length;

                    var auxilarFragment = CreateTextFragment(originalText, hyperlinkText, alternateText, tempStartIndex, tempLength);
                    textFragments.Add(auxilarFragment);
                }

                totalUntilNow = fragment.startIndex + fragment.length;

                textFragments.Add(fragment);

                s_TextBuilder.Append(fixedString.Substring(indexText, match.Index - indexText));
                s_TextBuilder.Append("<color=#" + ColorUtility.ToHtmlStringRGBA(hyperlinkColor) + ">");

                var hrefTag = match.Groups[1];

                if (gatheringHyperlinkData)
                {
                    // The range starts at the first shown character after the color tag and ends
                    // at the last vertex of that text's last character. For example, with "Hi "
                    // before an anchor showing "go" and the default color, the builder holds 3
                    // characters plus the 17-character <color=#0000FFFF> tag. That length of 20
                    // gives startIndex 80 and endIndex (20+2-1)*4+3 = 87.
                    var hyperlinkData = new HyperlinkData
                    {
                        startIndex = s_TextBuilder.Length * 4,
                        endIndex = (s_TextBuilder.Length + match.Groups[2].Length - 1) * 4 + 3,
                        name = hrefTag.Value
                    };

                    m_hyperlinksData.Add(hyperlinkData);
                }
                else if(m_hyperlinksData.Count > 0)
                {
                    m_hyperlinksData[cnt].startIndex = s_TextBuilder.Length * 4;
                    m_hyperlinksData[cnt].endIndex = (s_TextBuilder.Length + match.Groups[2].Length - 1) * 4 + 3;
                    ++cnt;
                }

                s_TextBuilder.Append(match.Groups[2].Value);
                s_TextBuilder.Append("</color>");

                // The next copy starts right after this anchor's closing tag.
                indexText = match.Index + match.Length;
            }

            // Adds the plain text after the last anchor as a final fragment, or the whole text
            // when there are no anchors.
            if (totalUntilNow < fixedString.Length)
            {
                originalText = alternateText = fixedString.Substring(totalUntilNow, fixedString.Length - totalUntilNow);
                hyperlinkText = string.Empty;
                tempStartIndex = totalUntilNow;
                tempLength = originalText.Length;

                var auxilarFragment = CreateTextFragment(originalText, hyperlinkText, alternateText, tempStartIndex, tempLength);
                textFragments.Add(auxilarFragment);
            }

            s_TextBuilder.Append(fixedString.Substring(indexText, fixedString.Length - indexText));

            return s_TextBuilder.ToString();
        }

        private TextFragment CreateTextFragment(string originalText, string hyperlinkText, string alternateText, int startIndex, int length)
        {
            var fragment = new TextFragment();

            fragment.originalText = originalText;
            fragment.hyperlink = hyperlinkText;
            fragment.alternateText = alternateText;
            fragment.startIndex = startIndex;
            fragment.length = length;

            return fragment;
        }

        /// <summary>
        /// Records the current text as seen and switches back to appending new link entries.
        /// </summary>
        private void ResetHyperlinksData()
        {
            previousText = text;
            gatheringHyperlinkData = true;
        }
    }
}
