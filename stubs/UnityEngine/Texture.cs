// Stand-in for the Unity engine (Texture, Texture2D, RenderTexture): textures keep their pixels in memory; nothing is uploaded or drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        internal int texWidth, texHeight;
        internal Color[] texels;

        public virtual int width { get { return texWidth; } }
        public virtual int height { get { return texHeight; } }

        internal Color[] Texels
        {
            get
            {
                if (texels == null || texels.Length != texWidth * texHeight) texels = new Color[texWidth * texHeight];
                return texels;
            }
        }

        // Bilinear sample at a normalised coordinate, clamped at the edges, as a GPU blit reads.
        internal Color Sample(float u, float v)
        {
            if (texWidth <= 0 || texHeight <= 0) return new Color(0f, 0f, 0f, 0f);
            Color[] px = Texels;
            float x = Mathf.Clamp(u * texWidth - 0.5f, 0f, texWidth - 1);
            float y = Mathf.Clamp(v * texHeight - 0.5f, 0f, texHeight - 1);
            int x0 = (int)x, y0 = (int)y;
            int x1 = Math.Min(x0 + 1, texWidth - 1), y1 = Math.Min(y0 + 1, texHeight - 1);
            float fx = x - x0, fy = y - y0;
            Color bottom = Color.Lerp(px[y0 * texWidth + x0], px[y0 * texWidth + x1], fx);
            Color top = Color.Lerp(px[y1 * texWidth + x0], px[y1 * texWidth + x1], fx);
            return Color.Lerp(bottom, top, fy);
        }
    }

    public class Texture2D : Texture
    {
        TextureFormat textureFormat;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            texWidth = width;
            texHeight = height;
            textureFormat = format;
            texels = new Color[width * height];
            for (int i = 0; i < texels.Length; i++) texels[i] = Store(new Color(0f, 0f, 0f, 0f));
        }

        // What the format can hold: 8 bits a channel, no alpha in RGB24.
        Color Store(Color c)
        {
            Color q = new Color(Quantize(c.r), Quantize(c.g), Quantize(c.b), Quantize(c.a));
            if (textureFormat == TextureFormat.RGB24) q.a = 1f;
            return q;
        }

        static float Quantize(float v) { return (float)Math.Round(Mathf.Clamp01(v) * 255f) / 255f; }

        public Color GetPixel(int x, int y)
        {
            if (texWidth <= 0 || texHeight <= 0) return new Color(0f, 0f, 0f, 0f);
            // Out-of-range coordinates always wrap here, as Unity does only under Repeat wrap
            // mode; with Clamp, Unity reads the edge pixel. For example, x = -1 on a width of 4
            // gives ((-1 % 4) + 4) % 4 = 3, so column 3 is read.
            x = ((x % texWidth) + texWidth) % texWidth;
            y = ((y % texHeight) + texHeight) % texHeight;
            return Texels[y * texWidth + x];
        }

        public void Apply() { }

        // Takes the image's size from its PNG or JPEG header; the pixels are not decoded.
        public bool LoadImage(byte[] data)
        {
            bool png = data.Length >= 24 && data[0] == 0x89 && data[1] == 'P';
            if (!png && !(data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)) return false;
            int w = texWidth, h = texHeight;
            WWW.ImageSize(data, ref w, ref h);
            texWidth = w;
            texHeight = h;
            // Dropping the pixels makes Texels hand out a fresh all-zero array of the new size, so
            // after a load every pixel reads as transparent black, where Unity would hold the
            // decoded picture.
            texels = null;
            return true;
        }

        // A real 8-bit RGBA PNG of the pixels, rows from the top as PNG stores them.
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = texHeight - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < texWidth; x++)
                {
                    Color32 c = GetPixel(x, y);
                    raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                }
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BigEndian(header, 0, (uint)texWidth);
            BigEndian(header, 4, (uint)texHeight);
            header[8] = 8;
            header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", packed.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, uint v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void Chunk(MemoryStream png, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            BigEndian(chunk, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
            Array.Copy(data, 0, chunk, 8, data.Length);
            byte[] covered = new byte[data.Length + 4];
            Array.Copy(chunk, 4, covered, 0, covered.Length);
            BigEndian(chunk, chunk.Length - 4, WWW.Crc32(covered));
            png.Write(chunk, 0, chunk.Length);
        }

        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

        // Copies from RenderTexture.active, or from the screen when none is active (nothing is drawn
        // there, so the screen reads opaque black).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture from = RenderTexture.active;
            int srcW = from != null ? from.width : Screen.width;
            int srcH = from != null ? from.height : Screen.height;
            Color[] src = from != null ? from.Texels : null;
            int x0 = (int)source.x, y0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            Color[] px = Texels;
            for (int y = 0; y < h; y++)
            {
                int sy = y0 + y, dy = destY + y;
                if (sy < 0 || sy >= srcH || dy < 0 || dy >= texHeight) continue;
                for (int x = 0; x < w; x++)
                {
                    int sx = x0 + x, dx = destX + x;
                    if (sx < 0 || sx >= srcW || dx < 0 || dx >= texWidth) continue;
                    px[dy * texWidth + dx] = Store(src != null ? src[sy * srcW + sx] : new Color(0f, 0f, 0f, 1f));
                }
            }
        }
    }

    public class RenderTexture : Texture
    {
        static RenderTexture activeTexture;
        RenderTextureFormat textureFormat;

        static RenderTexture() { Engine.ResetHooks.Add(() => activeTexture = null); }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            texWidth = width;
            texHeight = height;
            textureFormat = format;
        }

        public static RenderTexture active { get { return activeTexture; } set { activeTexture = value; } }

        public RenderTextureFormat format { get { return textureFormat; } }

        // The contents become undefined; here they are cleared.
        public void DiscardContents() { texels = null; }

        // Frees the texture's memory; here its contents are cleared.
        public void Release() { texels = null; }
    }
}
