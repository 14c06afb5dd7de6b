// Stand-in for UnityEngine.Networking's UnityWebRequest, its async operation and download handlers (real HTTP over HttpClient, see WebJob).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        byte[] upload;
        string uploadType;
        WebJob job;
        UnityWebRequestAsyncOperation op;

        public UnityWebRequest(string url) : this(url, "GET") { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public float uploadProgress => isDone ? 1f : job == null ? 0f : job.up;
        public float downloadProgress => isDone ? 1f : job == null ? 0f : job.down;

        /// <summary>
        /// Headers set after SendWebRequest are stored but not sent, because the send copies them;
        /// Unity throws InvalidOperationException instead.
        /// </summary>
        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer(), upload = formData.data };
            foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, "PUT") { downloadHandler = new DownloadHandlerBuffer(), upload = bodyData, uploadType = "application/octet-stream" };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its state cannot be changed");
            op = new UnityWebRequestAsyncOperation { webRequest = this };
            var h = new Dictionary<string, string>(headers, StringComparer.OrdinalIgnoreCase);
            if (upload != null && uploadType != null && !h.ContainsKey("Content-Type")) h["Content-Type"] = uploadType;
            job = WebJob.Start(url, method, upload, h, timeout, j =>
            {
                responseCode = j.code;
                error = j.error;
                downloadHandler?.Receive(j.body);
                isDone = true;
                op.SetDone();
            });
            return op;
        }

        public void Abort() => job?.Abort();
        public void Dispose() { if (!isDone) Abort(); }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler
    {
        byte[] received;
        string decoded;
        internal void Receive(byte[] data) { received = data; decoded = null; }
        public byte[] data => received;
        public string text => decoded ??= TextAsset.Decode(received);
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }
}
