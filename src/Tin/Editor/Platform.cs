namespace Tin.Editor
{
    public static class Platform
    {
        /// <summary>
        /// The currently available masks for platforms, in configurable order.
        /// </summary>
        public static PlatformMask[] Masks
        {
            // A new array is built on each read, so callers can reorder it without affecting later
            // reads.
            get { return new[] { PlatformMask.IOS, PlatformMask.Android, PlatformMask.OSX, PlatformMask.Windows }; }
        }
    }
}
