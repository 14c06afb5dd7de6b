// Stand-in for UnityEngine's AudioClip (decoded PCM samples from WAV or MP3; nothing is played).
using System;
using System.IO;
using System.Text;
using NLayer;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal sealed class Pcm { public float[] data; public int channels, frequency; }

        float[] data = Array.Empty<float>();
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0f : (float)samples / frequency;

        public bool GetData(float[] data, int offsetSamples)
        {
            if (this.data.Length == 0 || data == null) return false;
            long start = (long)offsetSamples * channels;
            for (int i = 0; i < data.Length; i++) data[i] = this.data[(start + i) % this.data.Length];
            return true;
        }

        internal static AudioClip FromBytes(string name, byte[] data) => FromPcm(name, Decode(data));

        internal static AudioClip FromPcm(string name, Pcm p)
        {
            if (p == null) return null;
            return new AudioClip { name = name ?? "", data = p.data, channels = p.channels, frequency = p.frequency, samples = p.data.Length / p.channels };
        }

        /// <summary>
        /// Only WAV (integer PCM or float) and MP3 are recognised, so Ogg Vorbis bytes, which Unity
        /// also loads as clips, give null here.
        /// </summary>
        internal static bool IsAudio(byte[] d) => IsWav(d) || IsMp3(d);
        static bool IsWav(byte[] d) => d != null && d.Length >= 12 && Encoding.ASCII.GetString(d, 0, 4) == "RIFF" && Encoding.ASCII.GetString(d, 8, 4) == "WAVE";
        static bool IsMp3(byte[] d) => d != null && d.Length >= 4 && ((d[0] == 'I' && d[1] == 'D' && d[2] == '3') || (d[0] == 0xFF && (d[1] & 0xE0) == 0xE0));

        // Thread-safe: no Object is made here, so background loads may call it.
        internal static Pcm Decode(byte[] d)
        {
            try { return IsWav(d) ? DecodeWav(d) : IsMp3(d) ? DecodeMp3(d) : null; }
            catch (Exception) { return null; }
        }

        static Pcm DecodeWav(byte[] d)
        {
            int format = 0, ch = 0, rate = 0, bits = 0, dataPos = -1, dataLen = 0, p = 12;
            while (p + 8 <= d.Length)
            {
                string id = Encoding.ASCII.GetString(d, p, 4);
                long len = BitConverter.ToUInt32(d, p + 4);
                p += 8;
                if (len > d.Length - p) len = d.Length - p;
                if (id == "fmt " && len >= 16)
                {
                    format = BitConverter.ToUInt16(d, p); ch = BitConverter.ToUInt16(d, p + 2);
                    rate = BitConverter.ToInt32(d, p + 4); bits = BitConverter.ToUInt16(d, p + 14);
                    if (format == 0xFFFE && len >= 26) format = BitConverter.ToUInt16(d, p + 24);
                }
                else if (id == "data") { dataPos = p; dataLen = (int)len; }
                p += (int)len + (int)(len & 1);
            }
            int bps = bits / 8;
            if (dataPos < 0 || ch <= 0 || rate <= 0 || bps <= 0) return null;
            if (!(format == 1 && bps <= 4 || format == 3 && (bps == 4 || bps == 8))) return null;
            int frames = dataLen / (bps * ch);
            var s = new float[frames * ch];
            for (int i = 0, o = dataPos; i < s.Length; i++, o += bps)
            {
                if (format == 3) s[i] = bps == 4 ? BitConverter.ToSingle(d, o) : (float)BitConverter.ToDouble(d, o);
                else if (bps == 1) s[i] = (d[o] - 128) / 128f;
                else if (bps == 2) s[i] = BitConverter.ToInt16(d, o) / 32768f;
                else if (bps == 3) s[i] = ((d[o] << 8 | d[o + 1] << 16 | d[o + 2] << 24) >> 8) / 8388608f;
                else s[i] = (float)(BitConverter.ToInt32(d, o) / 2147483648.0);
            }
            return new Pcm { data = s, channels = ch, frequency = rate };
        }

        static Pcm DecodeMp3(byte[] d)
        {
            using var mp = new MpegFile(new MemoryStream(d));
            var buf = new float[1 << 16];
            int n, total = 0;
            var all = new float[1 << 16];
            while ((n = mp.ReadSamples(buf, 0, buf.Length)) > 0)
            {
                if (total + n > all.Length) Array.Resize(ref all, Math.Max(all.Length * 2, total + n));
                Array.Copy(buf, 0, all, total, n);
                total += n;
            }
            int ch = mp.Channels;
            if (total < ch || ch <= 0 || mp.SampleRate <= 0) return null;
            Array.Resize(ref all, total - total % ch);
            return new Pcm { data = all, channels = ch, frequency = mp.SampleRate };
        }
    }
}
