// Stand-in for the Unity engine (UnityEngine): Texture, Texture2D, RenderTexture, Sprite, ImageConversion.
// Not the engine; written for this project's scripts. Nothing is drawn: a texture is a plain block of
// pixels (blank unless set); EncodeToPNG writes a real PNG of those pixels and LoadImage reads PNG
// (8-bit, non-interlaced) back, and takes only the size of a JPEG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// The mipChain argument is ignored and no mip levels exist here, unlike Unity, where true
    /// builds a mip chain; the format is kept only to choose RGB or RGBA output in EncodeToPNG.
    /// </summary>
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ETC2_RGB = 45 }

    public class Texture : Object
    {
        protected int m_width, m_height;
        public int width => m_width;
        public int height => m_height;
    }

    public class Texture2D : Texture
    {
        // Rows from the bottom up, as in the engine: pixel (x, y) is m_pixels[y * width + x].
        Color32[] m_pixels;
        TextureFormat m_format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_format = textureFormat;
            Allocate(width, height);
        }

        void Allocate(int w, int h) { m_width = Math.Max(0, w); m_height = Math.Max(0, h); m_pixels = new Color32[m_width * m_height]; }

        /// <summary>
        /// Empty here because the pixels live only in memory, while Unity's Apply uploads changed
        /// pixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>Copies the area of RenderTexture.active (or of the screen, which is black: nothing is drawn) to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                {
                    int dx = destX + i, dy = destY + j;
                    if (dx < 0 || dy < 0 || dx >= m_width || dy >= m_height) continue;
                    // With no active RenderTexture this writes opaque black, unlike Unity, which
                    // copies the rendered screen.
                    m_pixels[dy * m_width + dx] = rt != null ? rt.Pixel(sx + i, sy + j) : new Color32(0, 0, 0, 255);
                }
        }

        public byte[] EncodeToPNG() => Png.Encode(m_pixels, m_width, m_height, HasAlpha(m_format));
        static bool HasAlpha(TextureFormat f) => f != TextureFormat.RGB24 && f != TextureFormat.ETC2_RGB;

        /// <summary>Takes the size (and, for PNG, the pixels) of a PNG or JPEG image; false when the bytes are neither.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            if (Png.TryDecode(data, out int w, out int h, out Color32[] px))
            {
                m_width = w; m_height = h; m_pixels = px ?? new Color32[w * h];
                return true;
            }
            // A JPEG gives only its size, with blank pixels, unlike Unity, which decodes its
            // pixels.
            if (Png.TryJpegSize(data, out w, out h)) { Allocate(w, h); return true; }
            return false;
        }
    }

    public class RenderTexture : Texture
    {
        Color32[] m_pixels;

        public RenderTexture(int width, int height, int depth)
        {
            m_width = width; m_height = height;
            m_pixels = new Color32[Math.Max(0, width) * Math.Max(0, height)];
        }

        /// <summary>The target that ReadPixels copies from; null is the screen.</summary>
        public static RenderTexture active { get; set; }

        /// <summary>
        /// Empty here, while in Unity Release frees the texture's GPU memory.
        /// </summary>
        public void Release() { }

        internal Color32 Pixel(int x, int y) => x >= 0 && y >= 0 && x < m_width && y < m_height ? m_pixels[y * m_width + x] : new Color32(0, 0, 0, 255);
        internal void Fill(Color32 c) { for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = c; }
    }

    public class Sprite : Object
    {
        Texture2D m_texture;

        /// <summary>
        /// The rect and pivot are ignored, unlike Unity, whose sprite keeps them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { m_texture = texture };

        public Texture2D texture => m_texture;
    }

    // PNG writing and reading (zlib through System.IO.Compression) and the size of a JPEG.
    static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] s_crcTable;

        static uint Crc(byte[] type, byte[] data)
        {
            if (s_crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                s_crcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in type) crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            foreach (byte b in data) crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        static void BE(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static uint BE(byte[] d, int o) => (uint)(d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3]);

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            BE(s, (uint)data.Length); s.Write(t, 0, 4); s.Write(data, 0, data.Length); BE(s, Crc(t, data));
        }

        public static byte[] Encode(Color32[] px, int w, int h, bool alpha)
        {
            int bpp = alpha ? 4 : 3;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + w * bpp];
                for (int y = h - 1; y >= 0; y--) // PNG rows go top-down
                {
                    row[0] = 0;
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = px[y * w + x]; int o = 1 + x * bpp;
                        row[o] = c.r; row[o + 1] = c.g; row[o + 2] = c.b; if (alpha) row[o + 3] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            var ihdr = new MemoryStream();
            BE(ihdr, (uint)w); BE(ihdr, (uint)h);
            ihdr.WriteByte(8); ihdr.WriteByte((byte)(alpha ? 6 : 2)); ihdr.WriteByte(0); ihdr.WriteByte(0); ihdr.WriteByte(0);
            var png = new MemoryStream();
            png.Write(Signature, 0, 8);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        /// <summary>True for a PNG; pixels are null when its kind is not read here (the size is still given).</summary>
        public static bool TryDecode(byte[] d, out int w, out int h, out Color32[] px)
        {
            w = h = 0; px = null;
            if (d.Length < 33) return false;
            for (int i = 0; i < 8; i++) if (d[i] != Signature[i]) return false;
            w = (int)BE(d, 16); h = (int)BE(d, 20);
            int depth = d[24], type = d[25], interlace = d[28];
            int ch = type == 0 ? 1 : type == 2 ? 3 : type == 4 ? 2 : type == 6 ? 4 : 0;
            // A PNG that is not 8-bit or is interlaced loads with its size but blank pixels,
            // unlike Unity, which decodes it.
            if (depth != 8 || ch == 0 || interlace != 0) return true;
            try
            {
                var idat = new MemoryStream();
                for (int o = 8; o + 8 <= d.Length;)
                {
                    int len = (int)BE(d, o); string t = System.Text.Encoding.ASCII.GetString(d, o + 4, 4);
                    if (t == "IDAT") idat.Write(d, o + 8, len);
                    if (t == "IEND") break;
                    o += 12 + len;
                }
                idat.Position = 0;
                var inflated = new MemoryStream();
                using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(inflated);
                byte[] raw = inflated.ToArray();
                int stride = w * ch;
                var prev = new byte[stride]; var cur = new byte[stride];
                var result = new Color32[w * h];
                for (int row = 0, p = 0; row < h; row++)
                {
                    int filter = raw[p++];
                    for (int i = 0; i < stride; i++)
                    {
                        int a = i >= ch ? cur[i - ch] : 0, b = prev[i], c = i >= ch ? prev[i - ch] : 0, x = raw[p++];
                        switch (filter)
                        {
                            case 1: x += a; break;
                            case 2: x += b; break;
                            case 3: x += (a + b) / 2; break;
                            case 4: { int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c); x += pa <= pb && pa <= pc ? a : pb <= pc ? b : c; break; }
                        }
                        cur[i] = (byte)x;
                    }
                    int y = h - 1 - row;
                    for (int i = 0; i < w; i++)
                    {
                        int o = i * ch;
                        result[y * w + i] = ch == 1 ? new Color32(cur[o], cur[o], cur[o], 255)
                                          : ch == 2 ? new Color32(cur[o], cur[o], cur[o], cur[o + 1])
                                          : new Color32(cur[o], cur[o + 1], cur[o + 2], ch == 4 ? cur[o + 3] : (byte)255);
                    }
                    var swap = prev; prev = cur; cur = swap;
                }
                px = result;
            }
            catch (Exception) { px = null; }
            return true;
        }

        public static bool TryJpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int o = 2; o + 9 < d.Length;)
            {
                if (d[o] != 0xFF) { o++; continue; }
                int m = d[o + 1];
                if (m == 0xFF) { o++; continue; }
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { o += 2; continue; }
                int len = d[o + 2] << 8 | d[o + 3];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = d[o + 5] << 8 | d[o + 6]; w = d[o + 7] << 8 | d[o + 8];
                    return w > 0 && h > 0;
                }
                o += 2 + len;
            }
            return false;
        }
    }
}
