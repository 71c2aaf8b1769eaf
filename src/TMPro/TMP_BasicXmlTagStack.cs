using System;


namespace TMPro
{

    /// <summary>
    /// Structure used to track XML tag information such as attributes and location within text.
    /// </summary>
    public struct XML_TagAttribute
    {
        public int nameHashCode;
        public TagType valueType;
        /// <summary>
        /// Start index and length give the value's span in the source text.
        /// </summary>
        public int valueStartIndex;
        public int valueLength;
        public int valueHashCode;
    }


    public struct TagAttribute
    {
        public int startIndex;
        public int length;
        public int hashCode;
    }


    /// <summary>
    /// Type of Tag
    /// </summary>
    public enum TagType { None = 0x0, NumericalValue = 0x1, StringValue = 0x2, ColorValue = 0x4 }
}
