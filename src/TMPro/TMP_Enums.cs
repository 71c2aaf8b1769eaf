/*
 * Text layout structs and option enums: page and sprite bookkeeping, caret side, alignment,
 * texture mapping, sorting, masking, tag units, and render flags. Horizontal alignment values use
 * bits 0x1 to 0x20 and vertical ones use 0x100 to 0x2000, so one of each can be OR-ed into a
 * single value without overlap.
 */
using UnityEngine;


namespace TMPro
{
    /// <summary>
    /// Character index range of a page, plus its ascender, baseline and descender.
    /// </summary>
    public struct TMP_PageInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }


    /// <summary>
    /// Ties a sprite index to a character index and a vertex index.
    /// </summary>
    public struct TMP_SpriteInfo
    {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }


    public enum TMP_TextElementType { Character, Sprite }


    public enum CaretPosition { None, Left, Right }


    /// <summary>
    /// Establishes the Horizontal Alignment Options
    /// </summary>
    public enum _HorizontalAlignmentOptions { Left = 0x1, Center = 0x2, Right = 0x4, Justified = 0x8, Flush = 0x10, Geometry = 0x20 }


    /// <summary>
    /// Establishes the Vertical Alignment Options
    /// </summary>
    public enum _VerticalAlignmentOptions { Top = 0x100, Middle = 0x200, Bottom = 0x400, Baseline = 0x800, Geometry = 0x1000, Capline = 0x2000 }


    public enum TextureMappingOptions { Character, Line, Paragraph, MatchAspect }


    /// <summary>
    /// Sorting Order for the geometry of the text object.
    /// </summary>
    public enum VertexSortingOrder { Normal, Reverse }


    public enum Compute_DistanceTransform_EventTypes { Processing, Completed }


    public enum MaskingOffsetMode { Percentage, Pixel }


    public enum MaskingTypes { MaskOff, MaskHard, MaskSoft }


    public enum TagUnits { Pixels, FontUnits, Percentage }


    /// <summary>
    /// DontRender clears all bits, while Render sets the low eight bits, 0xFF.
    /// </summary>
    public enum TextRenderFlags { DontRender = 0x0, Render = 0xFF }
}
