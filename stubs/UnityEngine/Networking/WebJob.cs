// Stand-in plumbing behind WWW and UnityWebRequest: one HttpClient, the GAME_HOST_MAP host map, file reads, results posted to the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    internal static class HostMap
    {
        // GAME_HOST_MAP="host=ip:port,...,*=ip:port"; "*" maps every named (DNS) host that is not loopback.
        internal static Uri Apply(Uri uri, out string hostHeader)
        {
            hostHeader = null;
            string map = Environment.GetEnvironmentVariable("GAME_HOST_MAP");
            if (string.IsNullOrEmpty(map) || (uri.Scheme != "http" && uri.Scheme != "https")) return uri;
            string to = null, any = null;
            foreach (var part in map.Split(','))
            {
                int i = part.IndexOf('=');
                if (i <= 0) continue;
                string k = part.Substring(0, i).Trim(), v = part.Substring(i + 1).Trim();
                if (k == "*") any = v;
                else if (string.Equals(k, uri.Host, StringComparison.OrdinalIgnoreCase)) to = v;
            }
            if (to == null && uri.HostNameType == UriHostNameType.Dns && !uri.IsLoopback) to = any;
            if (string.IsNullOrEmpty(to)) return uri;
            hostHeader = uri.IsDefaultPort ? uri.Host : uri.Authority;
            // When GAME_HOST_MAP names a target, the request goes over plain http to that address,
            // even for an https URL, and the original host (with any non-default port) is sent as
            // the Host header; Unity itself connects to the host named in the URL.
            return new Uri("http://" + to + uri.PathAndQuery);
        }
    }

    internal sealed class WebJob
    {
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

        internal long code;
        internal string error;
        internal byte[] body = Array.Empty<byte>();
        internal volatile float up, down;
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        volatile bool aborted;

        internal static WebJob Start(string url, string method, byte[] data, Dictionary<string, string> headers, int timeoutSeconds, Action<WebJob> done)
        {
            var job = new WebJob();
            if (timeoutSeconds > 0) job.cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            Task.Run(async () =>
            {
                await job.Run(url, method, data, headers);
                Player.RunOnMainThread(() => done(job));
            });
            return job;
        }

        internal void Abort() { aborted = true; cts.Cancel(); }

        static string FilePath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string p = url.Substring(7);
                if (p.StartsWith("localhost/", StringComparison.OrdinalIgnoreCase)) p = p.Substring(9);
                return File.Exists(p) ? p : Uri.UnescapeDataString(p);
            }
            return url.Contains("://") || !Path.IsPathRooted(url) ? null : url;
        }

        async Task Run(string url, string method, byte[] data, Dictionary<string, string> headers)
        {
            try
            {
                string path = FilePath(url ?? "");
                if (path != null)
                {
                    if (!File.Exists(path)) { error = "Cannot connect to destination host"; return; }
                    body = await File.ReadAllBytesAsync(path, cts.Token);
                    code = 200; up = down = 1f;
                    return;
                }
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
                { error = "Malformed URL"; return; }
                var target = HostMap.Apply(uri, out string host);
                using var msg = new HttpRequestMessage(new HttpMethod(method ?? "GET"), target);
                if (host != null) msg.Headers.Host = host;
                if (data != null) msg.Content = new Upload(data, this);
                foreach (var kv in headers)
                {
                    if (kv.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                    {
                        if (msg.Content == null) continue;
                        msg.Content.Headers.Remove(kv.Key);
                        msg.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                    }
                    else if (!string.Equals(kv.Key, "Host", StringComparison.OrdinalIgnoreCase)) msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                }
                using var resp = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, cts.Token);
                up = 1f;
                code = (long)resp.StatusCode;
                long? len = resp.Content.Headers.ContentLength;
                using var s = await resp.Content.ReadAsStreamAsync(cts.Token);
                var ms = new MemoryStream();
                var buf = new byte[81920];
                int n;
                while ((n = await s.ReadAsync(buf, cts.Token)) > 0)
                {
                    ms.Write(buf, 0, n);
                    if (len > 0) down = Math.Min(1f, (float)ms.Length / len.Value);
                }
                body = ms.ToArray();
                down = 1f;
                if (code >= 400)
                    error = "HTTP/" + resp.Version.Major + "." + resp.Version.Minor + " " + code + " " + (resp.ReasonPhrase ?? ((HttpStatusCode)code).ToString());
            }
            catch (OperationCanceledException) { code = 0; error = aborted ? "Request aborted" : "Request timeout"; }
            catch (HttpRequestException e)
            {
                code = 0;
                error = e.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host" : "Cannot connect to destination host";
            }
            catch (Exception e) { code = 0; error = e.Message; }
        }

        sealed class Upload : HttpContent
        {
            readonly byte[] data;
            readonly WebJob job;
            internal Upload(byte[] data, WebJob job) { this.data = data; this.job = job; }
            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
            {
                for (int o = 0; o < data.Length; o += 65536)
                {
                    await stream.WriteAsync(data.AsMemory(o, Math.Min(65536, data.Length - o)));
                    job.up = (float)(o + Math.Min(65536, data.Length - o)) / data.Length;
                }
            }
            protected override bool TryComputeLength(out long length) { length = data.Length; return true; }
        }
    }
}
