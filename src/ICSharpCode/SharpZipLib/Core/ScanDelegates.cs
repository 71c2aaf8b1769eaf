/*
 * Handler signatures for scan events: file processing and completion, directory processing, file
 * and directory failures, and progress, each taking a sender and its event arguments.
 */
namespace ICSharpCode.SharpZipLib.Core {
    public delegate void CompletedFileHandler(object sender, ScanEventArgs e);

    public delegate void DirectoryFailureHandler(object sender, ScanFailureEventArgs e);

    public delegate void FileFailureHandler(object sender, ScanFailureEventArgs e);

    public delegate void ProcessDirectoryHandler(object sender, DirectoryEventArgs e);

    public delegate void ProcessFileHandler(object sender, ScanEventArgs e);

    public delegate void ProgressHandler(object sender, ProgressEventArgs e);
}
