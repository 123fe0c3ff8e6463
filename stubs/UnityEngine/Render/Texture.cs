// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture: sizes and (for Texture2D) a plain pixel array.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, RGB565 = 4, ARGB4444 = 5 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        internal int widthValue, heightValue;
        public int width { get { return widthValue; } }
        public int height { get { return heightValue; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        static Texture2D white;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// Format and mipmap are ignored in this stub; in Unity they set the texture's format and
        /// its mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            widthValue = width; heightValue = height;
        }

        public static Texture2D whiteTexture { get { return white ?? (white = Filled(Color.white)); } }
        static Texture2D Filled(Color c) { var t = new Texture2D(4, 4, TextureFormat.RGBA32, false); var p = new Color[16]; for (int i = 0; i < 16; i++) p[i] = c; t.SetPixels(p); return t; }

        internal override Object CloneObject()
        {
            var t = (Texture2D)ShallowClone();
            if (pixels != null) t.pixels = (Color[])pixels.Clone();
            return t;
        }

        Color[] Pixels { get { return pixels ?? (pixels = new Color[widthValue * heightValue]); } }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < widthValue && y < heightValue) Pixels[y * widthValue + x] = color; }
        public Color GetPixel(int x, int y)
        {
            if (widthValue == 0 || heightValue == 0) return default(Color);
            x = Mathf.Clamp(x, 0, widthValue - 1); y = Mathf.Clamp(y, 0, heightValue - 1);
            return Pixels[y * widthValue + x];
        }
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != widthValue * heightValue) throw new ArgumentException("SetPixels: array size does not match the texture");
            pixels = (Color[])colors.Clone();
        }
        public void Apply() { }

        /// <summary>Copies the given area of RenderTexture.active (never drawn, so cleared) into the texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, default(Color));
        }

        /// <summary>Encodes the pixels as an 8-bit RGBA PNG.</summary>
        public byte[] EncodeToPNG()
        {
            int w = widthValue, h = heightValue;
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++)
                {
                    Color32 c = GetPixel(x, y);
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            Be(ihdr, 0, w); Be(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Be(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            Be(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc32.Update(Crc32.Update(0xFFFFFFFFu, head, 4, 4), data, 0, data.Length) ^ 0xFFFFFFFFu;
            var c = new byte[4];
            Be(c, 0, (int)crc);
            s.Write(c, 0, 4);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        /// <summary>
        /// Depth and format are ignored in this stub; Unity keeps them as the texture's depth
        /// buffer and format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            widthValue = width; heightValue = height;
        }

        public static RenderTexture active { get; set; }
        public int antiAliasing { get; set; } = 1;
        public void Release() { }
        public void DiscardContents() { }
    }

    /// <summary>CRC-32 (the PNG and zip one), also behind Animator.StringToHash.</summary>
    internal static class Crc32
    {
        static readonly uint[] table = MakeTable();
        static uint[] MakeTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }
        internal static uint Update(uint crc, byte[] data, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++) crc = table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }
        internal static uint Compute(byte[] data) { return Update(0xFFFFFFFFu, data, 0, data.Length) ^ 0xFFFFFFFFu; }
        internal static uint Of(string s) { var b = System.Text.Encoding.UTF8.GetBytes(s); return Update(0xFFFFFFFFu, b, 0, b.Length) ^ 0xFFFFFFFFu; }
    }
}
