// Stand-in for the Unity engine's web requests (UnityEngine.Networking.UnityWebRequest and its
// handlers, and the older UnityEngine.WWW), written from the callers in this repository. Requests are
// real: HttpClient for http(s) (proxy from HTTP_PROXY/HTTPS_PROXY/NO_PROXY, read at each request) and
// file reads for file:// URLs and plain paths. As in Unity 2017, isError means a network error or a
// timeout, not an HTTP error status.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        volatile byte[] m_data;
        internal DownloadHandler() { }
        public byte[] data { get { return m_data; } }
        public string text { get { return m_data == null ? null : DecodeText(m_data); } }
        internal void Deliver(byte[] bytes) { m_data = bytes; }

        internal static string DecodeText(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }

    public class UploadHandler
    {
        internal UploadHandler() { }
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";

        readonly CancellationTokenSource m_abort = new CancellationTokenSource();
        AsyncOperation m_operation;
        volatile bool m_done, m_isError;
        volatile string m_error;
        internal volatile string m_reason;
        long m_responseCode;
        volatile float m_downloadProgress;

        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }
        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }

        /// <summary>
        /// The setters here have no sent check, so url, method and the handlers can still change
        /// after Send, and the background Run reads whatever they hold when it gets to them. Unity
        /// throws InvalidOperationException instead.
        /// </summary>
        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        /// <summary>Seconds; 0 means no timeout.</summary>
        public int timeout { get; set; }
        public bool isDone { get { return m_done; } }
        public bool isError { get { return m_isError; } }
        public string error { get { return m_error; } }
        public long responseCode { get { return Interlocked.Read(ref m_responseCode); } }
        public float downloadProgress { get { return m_downloadProgress; } }

        /// <summary>Starts the request; the operation turns done when the answer is in (or the request failed).</summary>
        public AsyncOperation Send()
        {
            if (m_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its properties cannot be altered");
            m_operation = new AsyncOperation();
            StandInPlayerLoop.BeginBackgroundWait();
            Task.Run(Run);
            return m_operation;
        }

        public void Abort() { if (!m_done) m_abort.Cancel(); }
        public void Dispose() { Abort(); }

        async Task Run()
        {
            try
            {
                string path = LocalPath(url);
                if (path != null) await ReadFile(path);
                else await Request();
            }
            catch (Exception e)
            {
                m_isError = true;
                m_error = m_abort.IsCancellationRequested ? "Request aborted"
                    : e is OperationCanceledException ? "Request timeout"
                    : e is HttpRequestException ? "Cannot connect to destination host"
                    : e is UriFormatException ? "Cannot resolve destination host" : e.Message;
            }
            finally
            {
                m_done = true;
                m_operation.Complete();
                StandInPlayerLoop.EndBackgroundWait();
            }
        }

        async Task ReadFile(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException("Cannot connect to destination host (no file " + path + ")");
            byte[] bytes = await File.ReadAllBytesAsync(path, m_abort.Token);
            Interlocked.Exchange(ref m_responseCode, 200);
            Finish(bytes);
        }

        async Task Request()
        {
            var request = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), new Uri(url));
            using (request)
            {
                if (uploadHandler != null && uploadHandler.data != null)
                {
                    request.Content = new ByteArrayContent(uploadHandler.data);
                    string type = uploadHandler.contentType ?? "application/octet-stream";
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                using (var timeoutCts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource())
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(timeoutCts.Token, m_abort.Token))
                using (var response = await StandInHttp.Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                {
                    m_reason = response.ReasonPhrase;
                    Interlocked.Exchange(ref m_responseCode, (long)response.StatusCode);
                    long? length = response.Content.Headers.ContentLength;
                    var body = new MemoryStream();
                    using (var stream = await response.Content.ReadAsStreamAsync(cts.Token))
                    {
                        var buffer = new byte[16384];
                        int n;
                        while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                        {
                            body.Write(buffer, 0, n);
                            if (length > 0) m_downloadProgress = Math.Min(1f, (float)body.Length / length.Value);
                        }
                    }
                    Finish(body.ToArray());
                }
            }
        }

        void Finish(byte[] bytes)
        {
            m_downloadProgress = 1f;
            if (downloadHandler != null) downloadHandler.Deliver(bytes);
        }

        /// <summary>The file a file:// URL or a plain rooted path names; null for other URLs.</summary>
        internal static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) throw new UriFormatException("empty url");
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return new Uri(url).LocalPath;
            if (url.IndexOf("://", StringComparison.Ordinal) < 0 && Path.IsPathRooted(url)) return url;
            return null;
        }
    }

    /// <summary>One client for every request; the proxy is taken from the environment at each request.</summary>
    static class StandInHttp
    {
        sealed class EnvironmentProxy : IWebProxy
        {
            public ICredentials Credentials { get; set; }
            static string Get(string name)
            {
                string v = Environment.GetEnvironmentVariable(name);
                return string.IsNullOrEmpty(v) ? Environment.GetEnvironmentVariable(name.ToLowerInvariant()) : v;
            }
            static string ProxyFor(Uri uri) { return Get(uri.Scheme == Uri.UriSchemeHttps ? "HTTPS_PROXY" : "HTTP_PROXY"); }
            public Uri GetProxy(Uri destination)
            {
                string p = ProxyFor(destination);
                if (string.IsNullOrEmpty(p)) return null;
                return new Uri(p.Contains("://") ? p : "http://" + p);
            }
            public bool IsBypassed(Uri host)
            {
                if (string.IsNullOrEmpty(ProxyFor(host))) return true;
                string noProxy = Get("NO_PROXY");
                if (string.IsNullOrEmpty(noProxy)) return false;
                foreach (var raw in noProxy.Split(','))
                {
                    string entry = raw.Trim();
                    if (entry.Length == 0) continue;
                    if (entry == "*") return true;
                    string h = host.Host;
                    string bare = entry.TrimStart('.');
                    if (string.Equals(h, bare, StringComparison.OrdinalIgnoreCase) || h.EndsWith("." + bare, StringComparison.OrdinalIgnoreCase)) return true;
                }
                return false;
            }
        }

        internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            Proxy = new EnvironmentProxy(),
            UseProxy = true,
            PooledConnectionIdleTimeout = TimeSpan.FromSeconds(2),
        }) { Timeout = Timeout.InfiniteTimeSpan };
    }
}

namespace UnityEngine
{
    /// <summary>The older web request: a GET (or a POST with data) that a coroutine can yield on.
    /// Unlike UnityWebRequest, an HTTP error status is reported in error (e.g. "404 Not Found").</summary>
    public class WWW : IEnumerator
    {
        readonly Networking.UnityWebRequest m_request;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            m_request = new Networking.UnityWebRequest(url, postData == null ? "GET" : "POST", new Networking.DownloadHandlerBuffer(),
                postData == null ? null : new Networking.UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" });
            m_request.Send();
        }

        public string url { get; private set; }
        public bool isDone { get { return m_request.isDone; } }
        public string error
        {
            get
            {
                if (!m_request.isDone) return null;
                if (m_request.isError) return m_request.error;
                long code = m_request.responseCode;
                return code >= 400 ? code + " " + m_request.m_reason : null;
            }
        }
        public string text { get { return isDone && m_request.downloadHandler.data != null ? Networking.DownloadHandler.DecodeText(m_request.downloadHandler.data) : ""; } }

        // yieldable: a coroutine waits until the request is done
        object IEnumerator.Current { get { return null; } }
        bool IEnumerator.MoveNext() { return !isDone; }
        void IEnumerator.Reset() { }
    }
}
