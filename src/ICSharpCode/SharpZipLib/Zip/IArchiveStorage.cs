/*
 * Storage abstraction for archive updates: temporary output converted to final, temporary copies
 * or direct-update streams, and the exposed update mode.
 */
using System.IO;

namespace ICSharpCode.SharpZipLib.Zip {
    public interface IArchiveStorage {
        FileUpdateMode UpdateMode { get; }
        Stream GetTemporaryOutput();
        Stream ConvertTemporaryToFinal();
        Stream MakeTemporaryCopy(Stream stream);
        Stream OpenForDirectUpdate(Stream stream);
        void Dispose();
    }
}
