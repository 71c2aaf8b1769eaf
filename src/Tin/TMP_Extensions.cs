/*
 * Extension methods that read a TextMeshProUGUI's generated text info: its first and last line,
 * word and character, and one word's bounds. The last-item methods index by the stored counts,
 * since the info arrays can be longer than their filled part, and need at least one item, because
 * a count of zero gives index -1 and the access throws. wordBounds walks a word's characters and
 * returns the world-space rectangle of its visible part.
 */
using UnityEngine;
using TMPro;

namespace Tin
{
    public static class TMP_Extensions
    {
        public static TMP_LineInfo firstLine(this TextMeshProUGUI t)
        {
            return t.textInfo.lineInfo[0];
        }

        public static TMP_LineInfo lastLine(this TextMeshProUGUI t)
        {
            return t.textInfo.lineInfo[t.textInfo.lineCount - 1];
        }

        public static TMP_WordInfo firstWord(this TextMeshProUGUI t)
        {
            return t.textInfo.wordInfo[0];
        }

        public static TMP_WordInfo lastWord(this TextMeshProUGUI t)
        {
            return t.textInfo.wordInfo[t.textInfo.wordCount - 1];
        }

        public static TMP_CharacterInfo firstCharacter(this TextMeshProUGUI t)
        {
            return t.textInfo.characterInfo[0];
        }

        public static TMP_CharacterInfo lastCharacter(this TextMeshProUGUI t)
        {
            return t.textInfo.characterInfo[t.textInfo.characterCount - 1];
        }

        public static Rect wordBounds(this TextMeshProUGUI textMesh, int num)
        {
            TMP_TextInfo textInfo = textMesh.textInfo;
            Transform trans = textMesh.transform;

            // Out-of-range indexes are clamped, so with three words num 7 reads word 2 and num -2
            // reads word 0.
            num = Mathf.Clamp(num, 0, textInfo.wordCount - 1);

            // get the word and keep track of if we've found it's first character yet
            TMP_WordInfo info = textInfo.wordInfo[num];

            bool foundFirstCharacter = false;

            Vector3 bl = Vector3.zero, tl = Vector3.zero, br = Vector3.zero, tr = Vector3.zero;

            // track the maximum height & depth of the word (use highest and lowest extents)
            float maxHeight = -Mathf.Infinity;
            // Starting at the extremes lets the first character's ascender and descender replace
            // them; both are tracked over every character looked at, visible or not.
            float maxDepth = Mathf.Infinity;

            for (var i = 0; i < info.characterCount; i++)
            {
                // the current index of the character
                int index = info.firstCharacterIndex + i;

                // A character counts as visible only within maxVisibleCharacters and
                // maxVisibleLines and, in page overflow mode, on the shown page; pageNumber counts
                // from 0 and pageToDisplay from 1, hence the + 1.
                var charInfo = textInfo.characterInfo[index];
                var lineNumber = charInfo.lineNumber;
                // this character is visible iff...
                bool isVisible = (index < textMesh.maxVisibleCharacters && charInfo.lineNumber < textMesh.maxVisibleLines && (textMesh.overflowMode != TextOverflowModes.Page || charInfo.pageNumber + 1 == textMesh.pageToDisplay));

                // update max height/depth
                maxHeight = Mathf.Max(maxHeight, charInfo.ascender);
                maxDepth = Mathf.Min(maxDepth, charInfo.descender);

                // Only the first visible character fixes the left edge; hidden leading characters
                // are skipped.
                if (!foundFirstCharacter && isVisible) // found new first character
                {
                    foundFirstCharacter = true;
                    // do the left side points
                    bl = new Vector3(charInfo.bottomLeft.x, charInfo.descender, 0);
                    tl = new Vector3(charInfo.bottomLeft.x, charInfo.ascender, 0);

                    if (info.characterCount == 1)
                    {
                        foundFirstCharacter = false;

                        // transform the local space points to global points
                        tl = trans.TransformPoint(new Vector3(tl.x, maxHeight, 0));
                        bl = trans.TransformPoint(new Vector3(bl.x, maxDepth, 0));
                        br = trans.TransformPoint(new Vector3(charInfo.topRight.x, maxDepth, 0));
                        tr = trans.TransformPoint(new Vector3(charInfo.topRight.x, maxHeight, 0));

                        return new Rect(bl.x, br.y, tr.x - bl.x, tr.y - bl.y);
                    }
                }

                // Left and right x come from the first and last visible characters, while top and
                // bottom use the highest ascender and lowest descender seen so far, all mapped
                // into world space by the text's transform.
                if (foundFirstCharacter && i == info.characterCount - 1) // last char of the word
                {
                    foundFirstCharacter = false;

                    // transform the local space points to global points
                    tl = trans.TransformPoint(new Vector3(tl.x, maxHeight, 0));
                    bl = trans.TransformPoint(new Vector3(bl.x, maxDepth, 0));
                    br = trans.TransformPoint(new Vector3(charInfo.topRight.x, maxDepth, 0));
                    tr = trans.TransformPoint(new Vector3(charInfo.topRight.x, maxHeight, 0));

                    // The Rect's position is its bottom-left corner, and the z of the transformed
                    // points is dropped.
                    return new Rect(bl.x, br.y, tr.x - bl.x, tr.y - bl.y);
                }
                else if (foundFirstCharacter && lineNumber != textInfo.characterInfo[index + 1].lineNumber) // last visible char of a line
                {
                    // When the word wraps, the rectangle stops at the end of its first visible
                    // line; index + 1 stays inside the word because the last character was handled
                    // above.
                    foundFirstCharacter = false;

                    // transform the local space points to global points
                    tl = trans.TransformPoint(new Vector3(tl.x, maxHeight, 0));
                    bl = trans.TransformPoint(new Vector3(bl.x, maxDepth, 0));
                    br = trans.TransformPoint(new Vector3(charInfo.topRight.x, maxDepth, 0));
                    tr = trans.TransformPoint(new Vector3(charInfo.topRight.x, maxHeight, 0));

                    return new Rect(bl.x, br.y, tr.x - bl.x, tr.y - bl.y);
                }
            }

            // Reached when none of the word's characters is visible.
            return new Rect(Vector2.zero, Vector2.zero);
        }
    }
}
