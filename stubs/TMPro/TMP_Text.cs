// Stand-in for TextMesh Pro's TMP_Text and TextMeshProUGUI (TMPro): a fixed-width line model, so that textInfo's lines and pages agree with the rect.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextOverflowModes { Overflow = 0, Ellipsis = 1, Masking = 2, Truncate = 3, ScrollRect = 4, Page = 5, Linked = 6 }

    public abstract class TMP_Text : MaskableGraphic
    {
        // Every character takes CharWidth x fontSize across; a line is LineHeight x fontSize high plus lineSpacing.
        internal const float CharWidth = 0.5f;
        internal const float LineHeight = 1.2f;

        static readonly HashSet<string> RichTags = new HashSet<string> {
            "b", "i", "u", "s", "color", "size", "link", "align", "font", "mark", "alpha", "nobr", "sup", "sub",
            "style", "indent", "line-height", "line-indent", "cspace", "mspace", "voffset", "width", "margin", "pos",
            "lowercase", "uppercase", "smallcaps", "allcaps", "material", "gradient", "rotate", "font-weight"
        };

        string m_Text = "";
        TMP_FontAsset m_Font;
        float m_FontSize = 36f;
        float m_LineSpacing;
        TextOverflowModes m_OverflowMode;
        [System.NonSerialized]
        TMP_TextInfo m_TextInfo;
        bool m_Dirty = true;
        Rect m_LaidOutRect;
        int m_HeldFrame = -1;
        int m_HeldCanvasUpdate;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; SetVerticesDirty(); }
        }

        public TMP_FontAsset font
        {
            get { return m_Font; }
            set { m_Font = value; SetVerticesDirty(); }
        }

        public float fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; SetVerticesDirty(); }
        }

        public float lineSpacing
        {
            get { return m_LineSpacing; }
            set { m_LineSpacing = value; SetVerticesDirty(); }
        }

        public TextOverflowModes overflowMode
        {
            get { return m_OverflowMode; }
            set { m_OverflowMode = value; SetVerticesDirty(); }
        }

        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }

        /// <summary>
        /// These three are stored but never read by Generate, so nothing is hidden in this stub,
        /// while TextMesh Pro hides characters, lines and pages beyond them.
        /// </summary>
        public int maxVisibleCharacters { get; set; } = 99999;
        public int maxVisibleLines { get; set; } = 99999;
        public int pageToDisplay { get; set; } = 1;

        // Laid out again on first use after a change, as the canvas update would; a layout made by
        // GetTextInfo stands until the frame ends or Canvas.ForceUpdateCanvases runs.
        public TMP_TextInfo textInfo
        {
            get
            {
                bool held = m_HeldFrame == Time.frameCount && m_HeldCanvasUpdate == Canvas.updateCount;
                if (m_TextInfo == null || ((m_Dirty || LayoutRect() != m_LaidOutRect) && !held))
                    ForceMeshUpdate();
                return m_TextInfo;
            }
        }

        /// <summary>
        /// This only marks the layout stale and does not call the base, so no canvas rebuild is
        /// queued, while TextMesh Pro queues one for its mesh.
        /// </summary>
        public override void SetVerticesDirty()
        {
            m_Dirty = true;
        }

        /// <summary>
        /// The font is never read in this stub, so this only marks the layout stale, while TextMesh
        /// Pro reloads the font asset.
        /// </summary>
        public void UpdateFontAsset()
        {
            SetVerticesDirty();
        }

        public void ForceMeshUpdate()
        {
            if (m_TextInfo == null)
                m_TextInfo = new TMP_TextInfo();
            m_Dirty = false;
            m_HeldFrame = -1;
            Generate(m_Text);
        }

        // As TextMesh Pro: lays out the given string into this component's textInfo; the text itself stays.
        public TMP_TextInfo GetTextInfo(string text)
        {
            if (m_TextInfo == null)
                m_TextInfo = new TMP_TextInfo();
            m_HeldFrame = Time.frameCount;
            m_HeldCanvasUpdate = Canvas.updateCount;
            Generate(text ?? "");
            return m_TextInfo;
        }

        Rect LayoutRect()
        {
            RectTransform rt = rectTransform;
            return rt == null ? new Rect(0f, 0f, 0f, 0f) : rt.rect;
        }

        struct Glyph
        {
            public char c;
            public int index;
            public int align;
        }

        // Visible characters of the source; rich-text tags are dropped and <align=...> is noted per character.
        static List<Glyph> Parse(string source)
        {
            List<Glyph> glyphs = new List<Glyph>();
            int align = 0;
            for (int i = 0; i < source.Length; i++)
            {
                char c = source[i];
                if (c == '<')
                {
                    int end = source.IndexOf('>', i + 1);
                    if (end > i)
                    {
                        string inner = source.Substring(i + 1, end - i - 1);
                        bool closing = inner.StartsWith("/");
                        string tag = closing ? inner.Substring(1) : inner;
                        int cut = tag.IndexOfAny(new char[] { '=', ' ' });
                        string tagName = (cut < 0 ? tag : tag.Substring(0, cut)).ToLowerInvariant();
                        // Only the listed tag names and <#...> colours are dropped as markup, and
                        // any other tag is shown as text. A <sprite=...> tag, for one, lays out
                        // here as its own characters, where TextMesh Pro draws a sprite.
                        if (RichTags.Contains(tagName) || (tagName.StartsWith("#") && !closing))
                        {
                            if (tagName == "align")
                            {
                                string value = closing || cut < 0 ? "" : tag.Substring(cut + 1).Trim('"', ' ').ToLowerInvariant();
                                align = value == "center" ? 1 : value == "right" ? 2 : 0;
                            }
                            i = end;
                            continue;
                        }
                    }
                }
                glyphs.Add(new Glyph { c = c, index = i, align = align });
            }
            return glyphs;
        }

        // The characters a reader sees, for the host's screen listing.
        internal static string PlainText(string text)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (Glyph g in Parse(text))
                sb.Append(g.c);
            return sb.ToString();
        }

        static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '\'' || c == '\u2019' || c == '-';
        }

        void Generate(string source)
        {
            TMP_TextInfo info = m_TextInfo;
            info.Clear();
            Rect rect = LayoutRect();
            m_LaidOutRect = rect;

            List<Glyph> glyphs = Parse(source);
            int n = glyphs.Count;
            if (n == 0)
                return;

            float size = m_FontSize;
            float charW = size * CharWidth;
            float lineH = size * LineHeight;
            float pitch = lineH + m_LineSpacing;
            float xMin = rect.xMin;
            float yMax = rect.yMax;
            float areaW = rect.width;
            float areaH = rect.height;
            int perLine = charW > 0f && areaW >= charW ? (int)(areaW / charW) : int.MaxValue;

            // Lines and columns: whitespace may hang past the edge; a word that passes it moves to the next
            // line, and a word longer than a line is cut.
            int[] line = new int[n];
            int[] col = new int[n];
            int curLine = 0, curCol = 0, lineStart = 0, breakAt = -1;
            // Wrapping always happens here, with no setting to turn it off, while TextMesh Pro
            // wraps only when word wrapping is enabled.
            for (int k = 0; k < n; k++)
            {
                char c = glyphs[k].c;
                if (c == '\n')
                {
                    line[k] = curLine;
                    col[k] = curCol;
                    curLine++;
                    curCol = 0;
                    lineStart = k + 1;
                    breakAt = -1;
                    continue;
                }
                if (char.IsWhiteSpace(c))
                {
                    line[k] = curLine;
                    col[k] = curCol++;
                    breakAt = k + 1;
                    continue;
                }
                if (curCol >= perLine)
                {
                    curLine++;
                    curCol = 0;
                    if (breakAt > lineStart)
                    {
                        for (int m = breakAt; m < k; m++)
                        {
                            line[m] = curLine;
                            col[m] = curCol++;
                        }
                        lineStart = breakAt;
                    }
                    else
                        lineStart = k;
                    breakAt = -1;
                }
                line[k] = curLine;
                col[k] = curCol++;
            }
            int lineCount = curLine + 1;

            int linesPerPage = int.MaxValue;
            // Of the overflow modes, only Page changes the layout. Ellipsis and Truncate keep
            // every line here, where TextMesh Pro cuts the text at the rect.
            if (m_OverflowMode == TextOverflowModes.Page)
                linesPerPage = areaH >= lineH && pitch > 0f ? (int)((areaH - lineH) / pitch) + 1 : 1;

            TMP_TextInfo.Fit(ref info.characterInfo, n);
            TMP_TextInfo.Fit(ref info.lineInfo, lineCount);
            info.characterCount = n;
            info.lineCount = lineCount;

            // Lines, with their offset for <align>.
            int g = 0;
            for (int l = 0; l < lineCount; l++)
            {
                TMP_LineInfo li = new TMP_LineInfo();
                li.firstCharacterIndex = g;
                int firstVisible = -1, lastVisible = -1;
                while (g < n && line[g] == l)
                {
                    if (!char.IsWhiteSpace(glyphs[g].c))
                    {
                        if (firstVisible < 0)
                            firstVisible = g;
                        lastVisible = g;
                    }
                    g++;
                }
                li.lastCharacterIndex = g - 1;
                li.characterCount = g - li.firstCharacterIndex;
                // As TextMesh Pro, a line takes the alignment in force at its end.
                int lineAlign = glyphs[Mathf.Max(g - 1, 0)].align;
                float top = yMax - (l % linesPerPage) * pitch;
                li.lineHeight = lineH;
                li.ascender = top;
                li.descender = top - lineH;
                li.width = areaW;
                float contentW = lastVisible < 0 ? 0f : (col[lastVisible] + 1) * charW;
                float offset = lineAlign == 1 ? (areaW - contentW) / 2f : lineAlign == 2 ? areaW - contentW : 0f;
                float left = xMin + offset + (firstVisible < 0 ? 0f : col[firstVisible] * charW);
                li.lineExtents = new Extents(new Vector2(left, li.descender), new Vector2(xMin + offset + contentW, li.ascender));
                info.lineInfo[l] = li;

                for (int k = li.firstCharacterIndex; k <= li.lastCharacterIndex; k++)
                {
                    float x = xMin + offset + col[k] * charW;
                    float w = glyphs[k].c == '\n' ? 0f : charW;
                    TMP_CharacterInfo ci = new TMP_CharacterInfo();
                    ci.character = glyphs[k].c;
                    ci.index = glyphs[k].index;
                    ci.lineNumber = l;
                    ci.pageNumber = l / linesPerPage;
                    ci.ascender = li.ascender;
                    ci.descender = li.descender;
                    ci.bottomLeft = new Vector3(x, li.descender, 0f);
                    ci.topRight = new Vector3(x + w, li.ascender, 0f);
                    // Of the four corner vertices only vertex_BR is filled and the others keep
                    // their default, unlike TextMesh Pro, which sets all four.
                    ci.vertex_BR.position = new Vector3(x + w, li.descender, 0f);
                    info.characterInfo[k] = ci;
                }
            }

            // Words: runs of letters, digits, apostrophes and hyphens.
            for (int k = 0; k < n; k++)
            {
                if (!IsWordChar(glyphs[k].c) || (k > 0 && IsWordChar(glyphs[k - 1].c)))
                    continue;
                int last = k;
                while (last + 1 < n && IsWordChar(glyphs[last + 1].c))
                    last++;
                TMP_TextInfo.Fit(ref info.wordInfo, info.wordCount);
                info.wordInfo[info.wordCount++] = new TMP_WordInfo { firstCharacterIndex = k, characterCount = last - k + 1 };
                info.lineInfo[line[k]].wordCount++;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
