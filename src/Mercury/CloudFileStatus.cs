/*
 * States a cloud file can be in: empty, downloading, ready, or error.
 */
namespace Mercury {
    public enum CloudFileStatus {
        Empty,
        Downloading,
        Ready,
        Error
    }
}
