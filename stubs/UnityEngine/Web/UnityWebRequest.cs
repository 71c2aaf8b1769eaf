// Stands in for UnityEngine.Networking.UnityWebRequest and its download handler, sent over WebTransport.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        readonly string url, method;
        byte[] body;
        internal WebTransfer transfer;

        UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
            downloadHandler = new DownloadHandlerBuffer();
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET");
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, "POST");
            request.body = formData.data;
            foreach (var h in formData.headers)
                request.requestHeaders[h.Key] = h.Value;
            return request;
        }

        public DownloadHandler downloadHandler { get; set; }

        public void SetRequestHeader(string name, string value)
        {
            requestHeaders[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call reuses the running transfer and returns another operation on it;
            // Unity's SendWebRequest throws InvalidOperationException once the request has been
            // sent.
            if (transfer == null)
            {
                transfer = WebTransport.Start(url, method, body, requestHeaders);
                if (downloadHandler != null)
                    downloadHandler.transfer = transfer;
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        [Obsolete("Use SendWebRequest.")]
        public UnityWebRequestAsyncOperation Send()
        {
            return SendWebRequest();
        }

        internal bool isDone { get { return transfer != null && transfer.done; } }

        public long responseCode { get { return isDone ? transfer.responseCode : 0; } }

        public string error
        {
            get
            {
                if (!isDone || transfer.error == null)
                    return null;
                return transfer.networkError ? transfer.error : "HTTP/1.1 " + transfer.responseCode + " " + transfer.reason;
            }
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity's Dispose frees the resources the request
        /// holds.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        readonly UnityWebRequest webRequest;

        public override bool isDone { get { return webRequest.isDone; } }

        public override float progress { get { return isDone ? 1f : webRequest.transfer.progress; } }
    }

    public class DownloadHandler
    {
        internal WebTransfer transfer;

        bool done { get { return transfer != null && transfer.done; } }

        public string text { get { return done ? WebTransport.Decode(transfer.data) : null; } }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
