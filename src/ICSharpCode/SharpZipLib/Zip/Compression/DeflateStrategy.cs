/*
 * Deflate compression strategies: default, filtered, or Huffman coding only.
 */
namespace ICSharpCode.SharpZipLib.Zip.Compression {
    public enum DeflateStrategy {
        Default,
        Filtered,
        HuffmanOnly
    }
}
