/*
 * Tracks one downloadable file by id, holding its bytes or text, its manifest and paths, a status
 * that starts as Empty, and a completion callback.
 */
using System;

namespace Mercury
{
    public class CloudFile
    {
        public string id;
        public byte[] data;
        public string manifest;
        public string text;
        public string manifest_path;
        public string file_path;
        public CloudFileStatus Status;
        public Action<CloudFile> action;

        // Constructors
        public CloudFile(string i)
        {
            id = i;
            Status = CloudFileStatus.Empty;
        }

        public bool Downloading()
        {
            return Status == CloudFileStatus.Downloading;
        }

        /// <summary>
        /// Hands the file to the callback if one is set.
        /// </summary>
        public void SendOutput()
        {
            if (action != null)
            {
                action(this);
            }
        }

        public bool NoData()
        {
            return text == null && data == null;
        }
    }
}
