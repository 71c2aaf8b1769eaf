/*
 * Predicate contract that decides whether a given name passes a scan filter.
 */
namespace ICSharpCode.SharpZipLib.Core {
    public interface IScanFilter {
        bool IsMatch(string name);
    }
}
