/*
 * Callback that receives the tar archive, the entry involved, and a progress message.
 */
namespace ICSharpCode.SharpZipLib.Tar {
    public delegate void ProgressMessageHandler(TarArchive archive, TarEntry entry, string message);
}
