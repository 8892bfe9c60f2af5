// Stand-in for the Unity engine: WWW, WWWForm and UnityWebRequest over HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;
        public WWW(string url) { request = UnityWebRequest.Get(url); request.SendWebRequest(); }
        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            UploadHandler up = postData == null ? null : new UploadHandlerRaw(postData) { contentType = "application/x-www-form-urlencoded" };
            request = new UnityWebRequest(url, postData == null ? "GET" : "POST", new DownloadHandlerBuffer(), up);
            if (headers != null) foreach (var h in headers) request.SetRequestHeader(h.Key, h.Value);
            request.SendWebRequest();
        }

        public override bool keepWaiting => !isDone;
        public bool isDone => request.isDone;
        public string url => request.url;
        public float progress => request.downloadProgress;
        public float uploadProgress => request.uploadProgress;
        public ulong bytesDownloaded => request.downloadedBytes;
        // WWW reports HTTP failures as "404 Not Found"; network failures carry the UnityWebRequest message.
        public string error => !request.isDone ? null
            : request.result == UnityWebRequest.Result.ProtocolError ? request.responseCode + " " + request.reasonPhrase : request.error;
        public byte[] bytes => request.isDone ? request.downloadHandler.data ?? Array.Empty<byte>() : Array.Empty<byte>();
        public string text => request.isDone ? request.downloadHandler.text : "";
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (!request.isDone) return d;
                var got = request.GetResponseHeaders();
                if (got != null) foreach (var h in got) d[h.Key] = h.Value;
                if (request.statusLine != null) d["STATUS"] = request.statusLine;
                return d;
            }
        }
        public void Dispose() => request.Dispose();
        public static string EscapeURL(string s) => s == null ? null : Uri.EscapeDataString(s);
        public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
    }

    // Fields alone make a urlencoded body; with binary data, a multipart one.
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly MultipartFormDataContent multipart = new MultipartFormDataContent("----UnityStandIn" + Guid.NewGuid().ToString("N"));
        bool hasBinary;
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); multipart.Add(new StringContent(value ?? ""), fieldName); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            hasBinary = true;
            var part = new ByteArrayContent(contents ?? Array.Empty<byte>());
            part.Headers.ContentType = new MediaTypeHeaderValue(mimeType ?? "application/octet-stream");
            multipart.Add(part, fieldName, fileName ?? fieldName + ".dat");
        }
        HttpContent Content => hasBinary ? multipart : new FormUrlEncodedContent(fields);
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = Content.Headers.ContentType.ToString() };
        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                Content.CopyTo(ms, null, default);
                return ms.ToArray();
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => webRequest != null && webRequest.isDone;
        public override float progress => webRequest == null ? 0f : webRequest.isDone ? 1f : webRequest.downloadProgress;
    }

    // Runs on the thread pool via the shared HttpClient; scripts poll isDone (or yield the async operation) on the main thread.
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { AutomaticDecompression = DecompressionMethods.All }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly object gate = new object();
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders;
        CancellationTokenSource cts;
        UnityWebRequestAsyncOperation operation;
        volatile bool done;
        long received, expected = -1;
        volatile bool uploaded;
        internal string statusLine, reasonPhrase;

        public UnityWebRequest() : this(null, kHttpVerbGET) { }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method) { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            byte[] body = formData == null ? null : formData.data;
            if (body != null && body.Length > 0) r.uploadHandler = new UploadHandlerRaw(body) { contentType = formData.headers["Content-Type"] };
            return r;
        }
        public static UnityWebRequest Post(string uri, string postData)
        {
            // Unity escapes the string (all but '=' and '&') and sends it as a urlencoded form.
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (string.IsNullOrEmpty(postData)) return r;
            string escaped = string.Join("&", Array.ConvertAll(postData.Split('&'), p => string.Join("=", Array.ConvertAll(p.Split('='), Uri.EscapeDataString))));
            r.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(escaped)) { contentType = "application/x-www-form-urlencoded" };
            return r;
        }
        public static UnityWebRequest Post(string uri, string postData, string contentType) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType });

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value?.OriginalString; }
        public string method { get; set; }
        public int timeout { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone => done;
        public bool isModifiable => operation == null;
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref received);
        public ulong uploadedBytes => uploaded && uploadHandler?.data != null ? (ulong)uploadHandler.data.Length : 0;
        /// <summary>
        /// Upload progress only jumps from 0 to 1 once response headers arrive or the request ends,
        /// and uploadedBytes likewise goes straight from 0 to the full body length, unlike Unity,
        /// which reports partial upload progress while the body is being sent.
        /// </summary>
        public float uploadProgress => done || uploaded ? 1f : 0f;
        public float downloadProgress => done ? 1f : Interlocked.Read(ref expected) is long t && t > 0 ? Math.Min(1f, Interlocked.Read(ref received) / (float)t) : 0f;

        /// <summary>
        /// The stub accepts header changes after SendWebRequest, unlike Unity, which throws
        /// InvalidOperationException once the request has been sent. Whether a late header goes out
        /// here depends on whether the thread pool has already read the dictionary in RunAsync.
        /// </summary>
        public void SetRequestHeader(string name, string value) => requestHeaders[string.IsNullOrEmpty(name) ? throw new ArgumentException("Cannot set a Request Header with a null or empty name") : name] = value ?? "";
        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => responseHeaders != null && responseHeaders.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        // Requests sent and not yet finished, for the host's last frames at quit.
        static int s_Pending;
        internal static int Pending => Volatile.Read(ref s_Pending);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin a request more than once");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Interlocked.Increment(ref s_Pending);
            cts = new CancellationTokenSource();
            if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            CancellationToken token = cts.Token;
            Task.Run(() => RunAsync(token));
            return operation;
        }
        [Obsolete("Use SendWebRequest.")] public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public void Abort()
        {
            if (operation == null || done) return;
            Finish(Result.ConnectionError, "Request aborted");
            cts.Cancel();
        }
        public void Dispose()
        {
            Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }

        async Task RunAsync(CancellationToken token)
        {
            try
            {
                string u = url ?? throw new ArgumentException("URL is null");
                var target = new Uri(u.Contains("://") || Path.IsPathRooted(u) ? u : "http://" + u);
                if (target.IsFile)
                {
                    using var fs = new FileStream(target.LocalPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 65536, true);
                    uploaded = true; responseCode = 200;
                    responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["Content-Length"] = fs.Length.ToString() };
                    await Pump(fs, fs.Length, null, token);
                    return;
                }
                using var req = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), target);
                byte[] body = uploadHandler?.data;
                if (body != null) req.Content = new ByteArrayContent(body);
                foreach (var h in requestHeaders)
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                if (req.Content != null && !requestHeaders.ContainsKey("Content-Type"))
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                using var resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, token);
                uploaded = true;
                responseCode = (long)resp.StatusCode;
                reasonPhrase = resp.ReasonPhrase ?? resp.StatusCode.ToString();
                statusLine = "HTTP/" + resp.Version.Major + "." + resp.Version.Minor + " " + responseCode + " " + reasonPhrase;
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in resp.Headers) headers[h.Key] = string.Join(", ", h.Value);
                foreach (var h in resp.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                responseHeaders = headers;
                using var stream = await resp.Content.ReadAsStreamAsync(token);
                await Pump(stream, resp.Content.Headers.ContentLength ?? -1, resp.Content.Headers.ContentType?.CharSet, token);
            }
            catch (OperationCanceledException) { Finish(Result.ConnectionError, "Request timeout"); }
            catch (Exception e) { Finish(Result.ConnectionError, Describe(e)); }
        }

        async Task Pump(Stream stream, long length, string charset, CancellationToken token)
        {
            Interlocked.Exchange(ref expected, length);
            var dh = downloadHandler;
            if (!Handle(() => { dh?.Begin(length, charset); return true; })) return;
            var buffer = new byte[65536];
            int n;
            while ((n = await stream.ReadAsync(buffer.AsMemory(), token)) > 0)
            {
                if (!Handle(() => dh == null || dh.Receive(buffer, n))) return;
                Interlocked.Add(ref received, n);
            }
            if (responseCode >= 400) Finish(Result.ProtocolError, statusLine ?? "HTTP/1.1 " + responseCode);
            else Finish(Result.Success, null);
        }

        // Runs one download-handler step under the lock; handler failures end the request as DataProcessingError.
        bool Handle(Func<bool> step)
        {
            lock (gate)
            {
                if (done) return false;
                try { if (step()) return true; Finish(Result.DataProcessingError, "Download handler aborted the request"); }
                catch (Exception e) { Finish(Result.DataProcessingError, e.Message); }
                return false;
            }
        }

        void Finish(Result r, string message)
        {
            lock (gate)
            {
                if (done) return;
                result = r;
                error = message;
                try { if (r == Result.ConnectionError || r == Result.DataProcessingError) downloadHandler?.Fail(); else downloadHandler?.Complete(); }
                catch (Exception e) { result = Result.DataProcessingError; error = e.Message; }
                done = true;
                Interlocked.Decrement(ref s_Pending);
            }
        }

        static string Describe(Exception e)
        {
            // Unity's wording for the two common socket failures; other failures keep the exception message.
            for (var x = e; x != null; x = x.InnerException)
            {
                if (x is SocketException { SocketErrorCode: SocketError.ConnectionRefused }) return "Cannot connect to destination host";
                if (x is SocketException { SocketErrorCode: SocketError.HostNotFound or SocketError.TryAgain or SocketError.NoData }) return "Cannot resolve destination host";
            }
            return e.InnerException != null && e is HttpRequestException ? e.Message + " (" + e.InnerException.Message + ")" : e.Message;
        }
    }

    public class DownloadHandler : IDisposable
    {
        volatile bool finished;
        internal string charset;

        public bool isDone => finished;
        public byte[] data => GetData();
        public string text => GetText();
        protected virtual byte[] GetData() => null;
        protected virtual string GetText()
        {
            byte[] d = GetData();
            if (d == null || d.Length == 0) return "";
            Encoding enc = Encoding.UTF8;
            try { if (!string.IsNullOrEmpty(charset)) enc = Encoding.GetEncoding(charset.Trim('"')); } catch (ArgumentException) { }
            return enc.GetString(d);
        }
        protected virtual void ReceiveContentLengthHeader(ulong contentLength) { }
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;
        protected virtual void CompleteContent() { }
        protected virtual float GetProgress() => 0f;
        internal virtual void Begin(long length, string charset) { this.charset = charset; if (length >= 0) ReceiveContentLengthHeader((ulong)length); }
        internal bool Receive(byte[] buffer, int n) => ReceiveData(buffer, n);
        internal void Complete() { CompleteContent(); finished = true; }
        internal virtual void Fail() { finished = true; }
        public virtual void Dispose() { }
    }

    /// <summary>
    /// Both constructors ignore the preallocated buffer, so ReceiveData gets the request's own 64
    /// KB read buffer. Unity instead delivers data through the buffer given here.
    /// </summary>
    public class DownloadHandlerScript : DownloadHandler { public DownloadHandlerScript() { } public DownloadHandlerScript(byte[] preallocatedBuffer) { } }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream buffer = new MemoryStream();
        byte[] result;
        protected override bool ReceiveData(byte[] data, int dataLength) { lock (buffer) buffer.Write(data, 0, dataLength); return true; }
        protected override byte[] GetData() { lock (buffer) return isDone ? result ??= buffer.ToArray() : buffer.ToArray(); }
        public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        readonly bool append;
        FileStream file;
        public bool removeFileOnAbort { get; set; }

        public DownloadHandlerFile(string path) : this(path, false) { }
        public DownloadHandlerFile(string path, bool append)
        { this.path = Path.GetFullPath(string.IsNullOrEmpty(path) ? throw new ArgumentException("Path cannot be null or empty") : path); this.append = append; }
        internal override void Begin(long length, string charset)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path) ?? ".");
            file = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read);
            base.Begin(length, charset);
        }
        protected override bool ReceiveData(byte[] data, int dataLength) { file.Write(data, 0, dataLength); return true; }
        protected override void CompleteContent() { file?.Dispose(); file = null; }
        internal override void Fail() { file?.Dispose(); if (file != null && removeFileOnAbort) File.Delete(path); file = null; base.Fail(); }
        protected override byte[] GetData() => throw new NotSupportedException("Raw data access is not supported");
        protected override string GetText() => throw new NotSupportedException("String access is not supported");
        public override void Dispose() { file?.Dispose(); file = null; }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        /// <summary>
        /// Nothing in the stub ever sets this, so it stays 0, unlike Unity, which updates upload
        /// progress as the body is sent.
        /// </summary>
        public float progress { get; internal set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }
}
