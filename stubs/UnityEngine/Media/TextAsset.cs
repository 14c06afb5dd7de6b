// Stand-in for UnityEngine's TextAsset (bytes of a text or binary asset).
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] raw;
        string decoded;

        public TextAsset(string text) { decoded = text ?? ""; raw = Encoding.UTF8.GetBytes(decoded); }
        public TextAsset(byte[] bytes) { raw = bytes ?? new byte[0]; }

        public byte[] bytes => raw;
        public string text => decoded ??= Decode(raw);

        internal static string Decode(byte[] b)
        {
            if (b == null || b.Length == 0) return "";
            using var r = new StreamReader(new MemoryStream(b), Encoding.UTF8, true);
            return r.ReadToEnd();
        }
    }
}
