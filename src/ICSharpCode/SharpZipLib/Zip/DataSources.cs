/*
 * Stream providers for entry data: one keyed by entry and name, one without parameters.
 */
using System.IO;

namespace ICSharpCode.SharpZipLib.Zip {
    public interface IDynamicDataSource {
        Stream GetSource(ZipEntry entry, string name);
    }

    public interface IStaticDataSource {
        Stream GetSource();
    }
}
