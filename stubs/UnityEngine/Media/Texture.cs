// Stand-in for UnityEngine's Texture and Texture2D (real RGBA32 pixels in memory, PNG/JPG via Stb; nothing is drawn).
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] px; // RGBA, rows bottom-up as Unity's pixel coordinates

        public Texture2D(int width, int height) => Resize(width, height);

        void Resize(int w, int h)
        {
            if (w < 0 || h < 0) throw new ArgumentException("Texture2D: width and height must not be negative");
            width = w; height = h; px = new byte[w * h * 4];
        }

        static int Wrap(int v, int n) => ((v % n) + n) % n;
        /// <summary>
        /// Out-of-range coordinates always repeat here; Unity clamps or repeats them according to
        /// the texture's wrap mode.
        /// </summary>
        int Index(int x, int y) => (Wrap(y, height) * width + Wrap(x, width)) * 4;
        static byte B(float v) => (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);

        public Color GetPixel(int x, int y)
        {
            int i = Index(x, y);
            return new Color(px[i] / 255f, px[i + 1] / 255f, px[i + 2] / 255f, px[i + 3] / 255f);
        }

        public void SetPixel(int x, int y, Color c)
        {
            int i = Index(x, y);
            px[i] = B(c.r); px[i + 1] = B(c.g); px[i + 2] = B(c.b); px[i + 3] = B(c.a);
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < width * height)
                throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than array");
            for (int i = 0; i < width * height; i++) SetPixel(i % width, i / width, colors[i]);
        }

        /// <summary>
        /// Empty in this stub because SetPixel writes straight into the array that GetPixel reads;
        /// in Unity, Apply uploads the changes to the GPU.
        /// </summary>
        public void Apply() { }

        public bool LoadImage(byte[] data)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Width <= 0 || img.Height <= 0) return false;
            Resize(img.Width, img.Height);
            Flip(img.Data, px, width, height);
            return true;
        }

        public byte[] EncodeToPNG() => Encode((w, s, d) => w.WritePng(d, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s));

        public byte[] EncodeToJPG(int quality = 75) =>
            Encode((w, s, d) => w.WriteJpg(d, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s, Math.Clamp(quality, 1, 100)));

        byte[] Encode(Action<ImageWriter, Stream, byte[]> write)
        {
            var top = new byte[px.Length];
            Flip(px, top, width, height);
            using var ms = new MemoryStream();
            write(new ImageWriter(), ms, top);
            return ms.ToArray();
        }

        static void Flip(byte[] src, byte[] dst, int w, int h)
        {
            for (int y = 0; y < h; y++) Buffer.BlockCopy(src, y * w * 4, dst, (h - 1 - y) * w * 4, w * 4);
        }
    }
}
