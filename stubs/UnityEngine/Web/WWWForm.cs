// Stands in for UnityEngine.WWWForm: form fields and files, url-encoded or multipart like Unity's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        class Part
        {
            public string name, fileName, mimeType;
            public byte[] data;
        }

        readonly List<Part> parts = new List<Part>();
        readonly string boundary = "----" + Guid.NewGuid().ToString("N");
        bool containsFiles;

        public void AddField(string fieldName, string value)
        {
            // A null value becomes an empty field here, whereas Unity's AddField passes the value
            // to Encoding.GetBytes, which throws ArgumentNullException on null.
            parts.Add(new Part { name = fieldName, data = Encoding.UTF8.GetBytes(value ?? string.Empty), mimeType = "text/plain; charset=\"utf-8\"" });
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            containsFiles = true;
            parts.Add(new Part { name = fieldName, data = contents ?? new byte[0], fileName = fileName ?? fieldName + ".dat", mimeType = mimeType ?? "application/octet-stream" });
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var h = new Dictionary<string, string>();
                h["Content-Type"] = containsFiles ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                if (!containsFiles)
                {
                    var sb = new StringBuilder();
                    foreach (var p in parts)
                    {
                        if (sb.Length > 0) sb.Append('&');
                        sb.Append(Uri.EscapeDataString(p.name)).Append('=').Append(Uri.EscapeDataString(Encoding.UTF8.GetString(p.data)));
                    }
                    return Encoding.UTF8.GetBytes(sb.ToString());
                }
                foreach (var p in parts)
                {
                    var head = new StringBuilder();
                    head.Append("--").Append(boundary).Append("\r\n");
                    head.Append("Content-Disposition: form-data; name=\"").Append(p.name).Append('"');
                    if (p.fileName != null)
                        head.Append("; filename=\"").Append(p.fileName).Append('"');
                    head.Append("\r\nContent-Type: ").Append(p.mimeType).Append("\r\n\r\n");
                    Write(ms, head.ToString());
                    ms.Write(p.data, 0, p.data.Length);
                    Write(ms, "\r\n");
                }
                Write(ms, "--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }

        static void Write(MemoryStream ms, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            ms.Write(b, 0, b.Length);
        }
    }
}
