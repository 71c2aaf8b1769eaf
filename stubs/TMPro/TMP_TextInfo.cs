// Stand-in for TextMesh Pro's TMP_TextInfo and its per-character, per-line and per-word records (TMPro).
using UnityEngine;

namespace TMPro
{
    public struct TMP_Vertex
    {
        /// <summary>
        /// Only the position is kept here; TextMesh Pro's vertex also carries UV coordinates and a
        /// color.
        /// </summary>
        public Vector3 position;
    }

    public struct Extents
    {
        public Vector2 min;
        public Vector2 max;

        public Extents(Vector2 min, Vector2 max)
        {
            this.min = min;
            this.max = max;
        }
    }

    /// <summary>
    /// Only a subset of TextMesh Pro's per-character fields is present here.
    /// </summary>
    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public int lineNumber;
        public int pageNumber;
        public float ascender;
        public float descender;
        public Vector3 bottomLeft;
        public Vector3 topRight;
        public TMP_Vertex vertex_BR;
    }

    public struct TMP_LineInfo
    {
        public int characterCount;
        public int wordCount;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float lineHeight;
        public float ascender;
        public float descender;
        public float width;
        public Extents lineExtents;
    }

    public struct TMP_WordInfo
    {
        public int firstCharacterIndex;
        public int characterCount;
    }

    // As TextMesh Pro: the arrays keep their size between layouts, so entries past the counts are stale or empty.
    public class TMP_TextInfo
    {
        public int characterCount;
        public int wordCount;
        public int lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];
        public TMP_WordInfo[] wordInfo = new TMP_WordInfo[16];
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[2];

        public void Clear()
        {
            characterCount = 0;
            wordCount = 0;
            lineCount = 0;
        }

        internal static void Fit<T>(ref T[] array, int count)
        {
            if (array.Length > count)
                return;
            int size = array.Length;
            while (size <= count)
                size *= 2;
            System.Array.Resize(ref array, size);
        }
    }
}
