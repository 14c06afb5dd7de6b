// Stand-in for UnityEngine's WWW and WWWForm (a yieldable HTTP or file request over the same plumbing as UnityWebRequest).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebJob job;
        WebJob result;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var h = new Dictionary<string, string>(headers ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
            if (postData != null && !h.ContainsKey("Content-Type")) h["Content-Type"] = "application/x-www-form-urlencoded";
            job = WebJob.Start(url, postData == null ? "GET" : "POST", postData, h, 0, j => result = j);
        }

        public string url { get; }
        public override bool keepWaiting => result == null;
        public bool isDone => result != null;
        public float progress => result != null ? 1f : job.down;
        public string error => result?.error;
        public byte[] bytes => result?.body ?? Array.Empty<byte>();
        public string text => TextAsset.Decode(bytes);

        // A new texture per call, as in Unity; null when the request failed, a small placeholder when the bytes are no image.
        public Texture2D texture
        {
            get
            {
                if (result == null || result.error != null) return null;
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        /// <summary>
        /// threeD and stream are ignored, and the whole body is decoded at once; in Unity, stream
        /// lets playback start before the download ends.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD = false, bool stream = false) =>
            result == null ? null : AudioClip.FromBytes(Path.GetFileNameWithoutExtension(url.Split('?')[0]), bytes);

        public void Dispose() { if (result == null) job.Abort(); }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields)
                    sb.Append(sb.Length > 0 ? "&" : "").Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
