namespace Tin
{
    /// <summary>
    /// A file's place and what was read of it: raw text, or data bytes from Data.GetFile. While
    /// SaveToPath is set, a download of it is also written to path.
    /// </summary>
    public class FileContent
    {
        public string path;
        public string raw;
        public byte[] data;
        public bool SaveToPath = true;

        public FileContent(string directory, string name)
        {
            path = directory + name;
        }
    }
}
