// Stands in for UnityEngine.WWW: a download over WebTransport that a coroutine can yield on until done.
using System;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebTransfer transfer;
        AssetBundle bundle;
        bool bundleLoaded;

        public WWW(string url)
        {
            this.url = url;
            transfer = WebTransport.Start(url, "GET", null, null);
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            transfer = WebTransport.Start(url, "POST", form.data, form.headers);
        }

        public string url { get; private set; }

        public bool isDone { get { return transfer.done; } }

        public float progress { get { return transfer.progress; } }

        public override bool keepWaiting { get { return !transfer.done; } }

        public string error { get { return transfer.done ? transfer.error : null; } }

        public byte[] bytes { get { return transfer.done ? transfer.data : new byte[0]; } }

        public string text { get { return transfer.done ? WebTransport.Decode(transfer.data) : string.Empty; } }

        public AssetBundle assetBundle
        {
            get
            {
                if (!bundleLoaded && transfer.done)
                {
                    bundleLoaded = true;
                    bundle = AssetBundle.LoadFromMemory(transfer.data);
                }
                return bundle;
            }
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }

        /// <summary>
        /// Does nothing here; Unity's Dispose aborts the download.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
