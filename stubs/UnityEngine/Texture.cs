// Stand-in for UnityEngine.Texture / Texture2D / Sprite / SpriteRenderer / Renderer / Material / Shader (Unity engine): real pixels (row 0 = bottom), PNG/JPG through Stb.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, RGBA4444 = 13, BGRA32 = 14 }
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Texture : Object
    {
        public virtual int width { get { return 0; } }
        public virtual int height { get { return 0; } }
    }

    public sealed class Texture2D : Texture
    {
        int m_Width, m_Height;
        Color[] m_Pixels;
        TextureFormat m_Format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            m_Pixels = new Color[width * height];
        }

        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }
        public TextureFormat format { get { return m_Format; } }
        /// <summary>
        /// Always 1, even when a mip chain was asked for; Unity reports the real mip level count.
        /// </summary>
        public int mipmapCount { get { return 1; } }
        /// <summary>
        /// Always true, and makeNoLongerReadable is ignored; in Unity a texture can be unreadable.
        /// </summary>
        public bool isReadable { get { return true; } }
        internal int ByteSize { get { return m_Width * m_Height * 4; } }

        bool HasAlpha { get { return m_Format != TextureFormat.RGB24 && m_Format != TextureFormat.RGB565; } }
        void DropAlpha(int start, int count) { if (!HasAlpha) for (int i = start; i < start + count; i++) m_Pixels[i].a = 1f; }

        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] result = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(m_Pixels, (y + row) * m_Width + x, result, row * blockWidth, blockWidth);
            return result;
        }
        public void SetPixels(Color[] colors)
        {
            if (colors.Length < m_Pixels.Length) throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data provided");
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
            DropAlpha(0, m_Pixels.Length);
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(colors, row * blockWidth, m_Pixels, (y + row) * m_Width + x, blockWidth);
                DropAlpha((y + row) * m_Width + x, blockWidth);
            }
        }
        public Color32[] GetPixels32()
        {
            Color32[] result = new Color32[m_Pixels.Length];
            for (int i = 0; i < result.Length; i++) result[i] = m_Pixels[i];
            return result;
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped; Unity clamps or repeats them by the
        /// texture's wrap mode, which is Repeat by default.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)]; }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            if (!HasAlpha) color.a = 1f;
            m_Pixels[y * m_Width + x] = color;
        }

        /// <summary>
        /// Does nothing because there is no GPU copy, so pixel writes are seen at once; in Unity
        /// they reach rendering only after Apply.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        // The screen stand-in is blank: the region reads as opaque black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, Color.black);
        }

        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            // A failed decode leaves the texture as it was; Unity replaces it with a small
            // placeholder image.
            if (img == null) return false;
            m_Width = img.Width;
            m_Height = img.Height;
            m_Format = img.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha || img.SourceComp == StbImageSharp.ColorComponents.GreyAlpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            m_Pixels = new Color[m_Width * m_Height];
            byte[] d = img.Data;
            for (int y = 0; y < m_Height; y++)
            {
                int src = (m_Height - 1 - y) * m_Width * 4, dst = y * m_Width;
                for (int x = 0; x < m_Width; x++, src += 4)
                    m_Pixels[dst + x] = new Color(d[src] / 255f, d[src + 1] / 255f, d[src + 2] / 255f, d[src + 3] / 255f);
            }
            return true;
        }

        byte[] TopDownBytes(int comps)
        {
            byte[] d = new byte[m_Width * m_Height * comps];
            int i = 0;
            for (int y = m_Height - 1; y >= 0; y--)
            {
                int row = y * m_Width;
                for (int x = 0; x < m_Width; x++)
                {
                    Color c = m_Pixels[row + x];
                    d[i++] = Color32.ToByte(c.r);
                    d[i++] = Color32.ToByte(c.g);
                    d[i++] = Color32.ToByte(c.b);
                    if (comps == 4) d[i++] = Color32.ToByte(c.a);
                }
            }
            return d;
        }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(TopDownBytes(4), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        public byte[] EncodeToJPG(int quality)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownBytes(3), m_Width, m_Height, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, quality);
                return ms.ToArray();
            }
        }

        internal override void OnAssetDestroyed() { m_Pixels = new Color[0]; m_Width = m_Height = 0; }

        internal override Object CloneAsset()
        {
            Texture2D t = new Texture2D(m_Width, m_Height, m_Format, false);
            Array.Copy(m_Pixels, t.m_Pixels, m_Pixels.Length);
            t.name = name;
            return t;
        }
    }

    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;

        Sprite() { }

        // pivot is given normalized (0..1 of rect), as Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            // pixelsPerUnit, extrude and meshType are dropped; Unity uses pixelsPerUnit to size
            // the sprite in world units.
            return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot };
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
        // In pixels from the rect's bottom-left, as Unity.
        public Vector2 pivot { get { return Vector2.Scale(m_Pivot, m_Rect.size); } }
    }

    public sealed class Shader : Object
    {
        Shader() { }
        /// <summary>
        /// Any name gives a new shader; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public Color GetColor(string name) { return m_Colors.TryGetValue(name, out Color c) ? c : Color.white; }
        /// <summary>
        /// Always true; Unity answers by the shader's actual properties.
        /// </summary>
        public bool HasProperty(string name) { return true; }

        internal override Object CloneAsset() { return new Material(this); }
    }

    public class Renderer : Component
    {
        Material m_Material;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material material
        {
            get { return m_Material ?? (m_Material = new Material(Shader.Find("Sprites/Default"))); }
            set { m_Material = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
