/*
 * Zip compression method codes with explicit numeric values, file update modes, and Zip64 usage
 * settings.
 */
namespace ICSharpCode.SharpZipLib.Zip {
    public enum CompressionMethod {
        Stored = 0,
        Deflated = 8,
        Deflate64 = 9,
        BZip2 = 11,
        WinZipAES = 99
    }

    public enum FileUpdateMode {
        Safe,
        Direct
    }

    public enum UseZip64 {
        Off,
        On,
        Dynamic
    }
}
