/*
 * Testing stages, a choice between stopping at the first error or collecting all errors, and a
 * callback for a status with a message.
 */
namespace ICSharpCode.SharpZipLib.Zip {
    public enum TestOperation {
        Initialising,
        EntryHeader,
        EntryData,
        EntryComplete,
        MiscellaneousTests,
        Complete
    }

    public enum TestStrategy {
        FindFirstError,
        FindAllErrors
    }

    public delegate void ZipTestResultHandler(TestStatus status, string message);
}
