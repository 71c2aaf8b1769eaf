// Stands in for Unity's native web transport: HttpClient for http(s) (redirected to BB_STORE_URL when set), file:// read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // One transfer. Fields are written on a pool thread and read by polling; done is written last.
    internal sealed class WebTransfer
    {
        public volatile bool done;
        public volatile float progress;
        public byte[] data;
        public long responseCode;
        public string reason;
        public string error;
        public bool networkError;
    }

    internal static class WebTransport
    {
        public const string StoreVariable = "BB_STORE_URL";
        // Unity's requests may wait without limit; here they end after this long so that none hangs offline.
        public const int TimeoutSeconds = 10;

        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly object gate = new object();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static int inFlight;
        static double lastPaced;

        // http(s) urls go to the store base url with their own path and query when BB_STORE_URL is set.
        public static string Resolve(string url)
        {
            string store = Environment.GetEnvironmentVariable(StoreVariable);
            if (string.IsNullOrEmpty(store) || !IsHttp(url))
                return url;
            int start = url.IndexOf("://", StringComparison.Ordinal) + 3;
            int end = url.IndexOfAny(new[] { '/', '?', '#' }, start);
            string rest = end < 0 ? "/" : url.Substring(end);
            int hash = rest.IndexOf('#');
            if (hash >= 0)
                rest = rest.Substring(0, hash);
            if (rest.StartsWith("?"))
                rest = "/" + rest;
            return store.TrimEnd('/') + rest;
        }

        public static bool IsHttp(string url)
        {
            return url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
        }

        public static WebTransfer Start(string url, string method, byte[] body, IDictionary<string, string> headers)
        {
            var t = new WebTransfer();
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                ReadFile(t, url);
                return t;
            }
            if (!IsHttp(url))
            {
                Finish(t, null, 0, null, "Cannot resolve destination host", true);
                return t;
            }
            string target = Resolve(url);
            lock (gate)
                inFlight++;
            WebPacer.Ensure();
            Task.Run(() => Send(t, target, method, body, headers == null ? null : new Dictionary<string, string>(headers)));
            return t;
        }

        static void ReadFile(WebTransfer t, string url)
        {
            string path = url.Substring("file://".Length);
            int query = path.IndexOfAny(new[] { '?', '#' });
            if (query >= 0)
                path = path.Substring(0, query);
            path = Uri.UnescapeDataString(path);
            if (path.Length > 2 && path[0] == '/' && path[2] == ':')
                path = path.Substring(1);
            try
            {
                byte[] bytes = File.ReadAllBytes(path);
                Finish(t, bytes, 0, null, null, false);
            }
            catch (Exception)
            {
                Finish(t, null, 0, null, "Couldn't open file " + path, true);
            }
        }

        static async Task Send(WebTransfer t, string url, string method, byte[] body, Dictionary<string, string> headers)
        {
            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(TimeoutSeconds)))
            {
                try
                {
                    var request = new HttpRequestMessage(new HttpMethod(method), url);
                    string contentType = null;
                    if (headers != null)
                        foreach (var h in headers)
                        {
                            if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                                contentType = h.Value;
                            else
                                request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        if (contentType != null)
                            request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token).ConfigureAwait(false))
                    {
                        long? length = response.Content.Headers.ContentLength;
                        var buffer = new MemoryStream();
                        using (var stream = await response.Content.ReadAsStreamAsync(cts.Token).ConfigureAwait(false))
                        {
                            var chunk = new byte[81920];
                            int read;
                            while ((read = await stream.ReadAsync(chunk, 0, chunk.Length, cts.Token).ConfigureAwait(false)) > 0)
                            {
                                buffer.Write(chunk, 0, read);
                                if (length > 0)
                                    t.progress = Math.Min(1f, buffer.Length / (float)length.Value);
                            }
                        }
                        int code = (int)response.StatusCode;
                        string error = code >= 400 ? code + " " + response.ReasonPhrase : null;
                        Finish(t, buffer.ToArray(), code, response.ReasonPhrase, error, false);
                    }
                }
                catch (OperationCanceledException)
                {
                    Finish(t, null, 0, null, "Request timeout", true);
                }
                catch (Exception)
                {
                    Finish(t, null, 0, null, "Cannot connect to destination host", true);
                }
                finally
                {
                    lock (gate)
                    {
                        inFlight--;
                        Monitor.PulseAll(gate);
                    }
                }
            }
        }

        // A Unity frame takes real time, so an answer comes within a bounded number of frames. Here
        // Host.Step runs frames as fast as it can, so while a request is in flight a frame is held to
        // at least dt of wall-clock time (or until no request is left in flight).
        internal static void Pace(float dt)
        {
            lock (gate)
            {
                double deadline = lastPaced + dt;
                while (inFlight > 0)
                {
                    double remaining = deadline - clock.Elapsed.TotalSeconds;
                    if (remaining <= 0)
                        break;
                    Monitor.Wait(gate, TimeSpan.FromSeconds(remaining));
                }
                lastPaced = clock.Elapsed.TotalSeconds;
            }
        }

        // UTF-8 without a leading byte order mark, as Unity's text properties give it.
        public static string Decode(byte[] data)
        {
            if (data == null)
                return string.Empty;
            int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, skip, data.Length - skip);
        }

        static void Finish(WebTransfer t, byte[] data, long code, string reason, string error, bool networkError)
        {
            t.data = data ?? new byte[0];
            t.responseCode = code;
            t.reason = reason;
            t.error = error;
            t.networkError = networkError;
            t.progress = 1f;
            t.done = true;
        }
    }
}

namespace UnityEngine
{
    // Calls WebTransport.Pace once a frame, from a hidden object kept across scene loads.
    internal class WebPacer : MonoBehaviour
    {
        static WebPacer pacer;

        internal static void Ensure()
        {
            if (pacer != null)
                return;
            GameObject go = new GameObject("[WebPacer]");
            DontDestroyOnLoad(go);
            pacer = go.AddComponent<WebPacer>();
        }

        void Update()
        {
            WebTransport.Pace(Time.unscaledDeltaTime);
        }
    }
}
