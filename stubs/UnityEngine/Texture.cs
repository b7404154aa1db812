// Stand-in for the Unity engine (UnityEngine): textures with blank pixels, PNG size reading and PNG writing.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>Pixels kept bottom row first, as Unity does; nothing is drawn, so ReadPixels reads a black screen.</summary>
    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }
        Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The mipChain argument is ignored, so no mip levels exist here, whereas Unity creates a
        /// mip chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { name = ""; this.format = format; Resize(width, height); }
        void Resize(int w, int h) { width = w; height = h; _pixels = new Color[w * h]; }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x < width && destY + y < height) _pixels[(destY + y) * width + destX + x] = Color.black;
        }
        /// <summary>
        /// Apply does nothing, so makeNoLongerReadable has no effect and the pixels stay readable,
        /// whereas in Unity passing true frees the CPU copy of the pixels.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// <summary>Takes the size from a PNG's IHDR; the pixels stay blank.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            // Only PNG data is accepted here, whereas Unity's LoadImage also decodes JPG.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P' || data[2] != (byte)'N' || data[3] != (byte)'G' || data[12] != (byte)'I' || data[15] != (byte)'R') return false;
            Resize((int)BE(data, 16), (int)BE(data, 20));
            return true;
        }

        public byte[] EncodeToPNG()
        {
            int ch = format == TextureFormat.RGB24 ? 3 : 4;
            var raw = new byte[(width * ch + 1) * height];
            int k = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[k++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color c = _pixels[y * width + x];
                    raw[k++] = ToByte(c.r); raw[k++] = ToByte(c.g); raw[k++] = ToByte(c.b);
                    if (ch == 4) raw[k++] = ToByte(c.a);
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
            var ihdr = new byte[13];
            PutBE(ihdr, 0, (uint)width); PutBE(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = (byte)(ch == 4 ? 6 : 2);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte ToByte(float v) { return (byte)Math.Round(Mathf.Clamp01(v) * 255f); }
        static uint BE(byte[] d, int i) { return (uint)(d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]); }
        static void PutBE(byte[] d, int i, uint v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            var n = new byte[4];
            PutBE(n, 0, (uint)data.Length); s.Write(n, 0, 4);
            s.Write(body, 0, body.Length);
            PutBE(n, 0, Crc(body)); s.Write(n, 0, 4);
        }

        static uint Crc(byte[] d)
        {
            uint c = 0xFFFFFFFF;
            foreach (byte b in d)
            {
                c ^= b;
                for (int i = 0; i < 8; i++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return ~c;
        }
    }
}
