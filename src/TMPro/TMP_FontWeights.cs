using System;


namespace TMPro
{

    /// <summary>
    /// Structure defining the weight release for each of the font styles.
    /// </summary>
    [Serializable]
    public struct TMP_FontWeights
    {
        /// <summary>
        /// Holds one regular and one italic face for a single weight.
        /// </summary>
        public TMP_FontAsset regularTypeface;
        public TMP_FontAsset italicTypeface;
    }
}
